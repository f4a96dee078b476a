/*
 * Progress bar whose Value is clamped to 0..1 and sets the highlight width to that fraction times
 * 100, keeping its height. Text reads and writes the progress text mesh.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour {

	public tk2dSlicedSprite HighlightSprite;
	public tk2dTextMesh ProgressText;

	private float Percent { get; set; }

	// Use this for initialization
	void Start ()
	{
	}

  public float Value
  {
    get
    {
      return this.Percent;
    }
    set
    {
      // For example, 1.3 becomes 1 and gives a width of 100, while 0.42 gives a width of 42.
      if (value > 1.0f)
      {
        value = 1.0f;
      }
      else if (value < 0.0f)
      {
        value = 0.0f;
      }

      this.Percent = value;

      var originalDimensions = this.HighlightSprite.dimensions;
      this.HighlightSprite.dimensions = new Vector2(this.Percent * 100.0f, originalDimensions.y);
    }
  }

  public string Text
  {
    get
    {
      if (this.ProgressText.text != null)
      {
        return this.ProgressText.text;
      }

      return string.Empty;
    }
    set
    {
      // Text is only written when the mesh already holds non-null text.
      if (this.ProgressText.text != null)
      {
        this.ProgressText.text = value;
      }
    }
  }
}
