/*
 * Shifts Holder sideways by half the change in combined text width since Start, so text that grows
 * or shrinks stays centred.
 */
using UnityEngine;

public class CenteredText : MonoBehaviour
{
  public Transform       Holder              = null;
  public tk2dTextMesh[]  TextFields          = null;
  
  public float Width                  { get; set; }
  private float DefaultWidth          { get; set; }
  
  void Start()
  {
    DefaultWidth = CalculateWidth();
  }
  
  public void Recenter() {
    // If Start has not run or measured zero, the current width becomes the baseline and the offset
    // is 0.
    if ( DefaultWidth == 0.0f )
    {
      DefaultWidth = CalculateWidth();
    }
    Width = CalculateWidth();
    
    // For example, a default width of 100 and a new width of 140 move Holder 20 to the right.
    float xOffset = ( Width - DefaultWidth ) / 2;
    
    if ( Holder != null )
    {
      Holder.localPosition = new Vector3( xOffset, Holder.localPosition.y, Holder.localPosition.z );
    }
    
  }
  
  float CalculateWidth() {
    // Starts as a zero-size box at the origin, so the measured span always includes x = 0.
    Bounds bounds = new Bounds();
    foreach(tk2dTextMesh text in TextFields) {
      Bounds thisBounds = text.GetEstimatedMeshBoundsForString( text.text );
      if ( thisBounds.min.x < bounds.min.x )
      {
        bounds.min = new Vector3( thisBounds.min.x, 0.0f );
      }
      if ( thisBounds.max.x > bounds.max.x )
      {
        bounds.max = new Vector3( thisBounds.max.x, 0.0f );
      }
    }
    
    return bounds.max.x - bounds.min.x;
    
  }
}
