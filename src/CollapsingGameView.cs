/*
 * Abstract base for Unity views holding optional intro and outro objects, their durations and a
 * root view reference; both objects start hidden.
 */
using UnityEngine;

public abstract class CollapsingGameView:MonoBehaviour
{

	public  GameObject Intro , Outro;

    public float IntroDuration;
    public float OutroDuration;

    protected CollapsingGameView()
	{
        
    }
   
    //Component reference
    public CollapsingRootView Root{ get; set; }

	#region Unity's method
    /// <summary>
    /// Unity calls Awake before Start, so both objects are inactive by then; an unassigned Intro or
    /// Outro is skipped.
    /// </summary>
    void Awake()
    {
        if (Intro != null)
        {
            Intro.SetActive(false);
        }


        if(Outro != null)
        {
            Outro.SetActive(false);
        }
    }
	#endregion
}
