/*
 * Stretches sliced sprites to span the gap between an anchor and a target transform, in the editor
 * as well as in play. Each LateUpdate returns at once unless the target has moved since the last
 * pass. Otherwise it resizes every slice along the enabled axes and moves the centred objects to
 * the horizontal midpoint. It then raises OnExpanded and records the target's position.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]

public class ExpandToArea : MonoBehaviour {
  [System.Serializable]
  public class Entry {
    public tk2dSlicedSprite Slice     = null;
    public Vector2 InsetPixels        = Vector2.zero;
  }

  public Entry[]        SlicesToExpand  = null;
  public Transform      AnchorPosition  = null;
  public Transform      TargetPosition  = null;
  public Transform[]    ObjectsToCenter = null;
  public bool ExpandX = false;
  public bool ExpandY = false;

  public Action         OnExpanded   { get; set; }
  
  private Vector3  CurrentPosition   { get; set; }
  private float PixelsPerUnit {
      get
      {
        tk2dCamera activeCamera = Camera.main.GetComponent<tk2dCamera>();
        return activeCamera.TargetResolution.y / activeCamera.CameraSettings.orthographicSize;
      }
  }

	// Use this for initialization
	void Start () {
	}
  
  void LateUpdate() {
    if ( TargetPosition == null ) {
      return;
    }
    
    // Only the target's position is compared, so moving the anchor alone does not trigger a
    // resize.
    if ( CurrentPosition == TargetPosition.position ) {
      return;
    }
    
    Vector3 distance = TargetPosition.position - AnchorPosition.position;
    Vector2 absDist = new Vector2( Mathf.Abs( distance.x),Mathf.Abs( distance.y ) );
    
    float pixelsPerUnit = 36f;
    
    for ( int i = 0; i < SlicesToExpand.Length; ++i ) {
      tk2dSlicedSprite thisSlice = SlicesToExpand[i].Slice;
      if ( thisSlice == null ) {
        continue;
      }
      
      Vector2 expandedDimensions = thisSlice.dimensions;
      if ( ExpandX )
      {
        // Converts world distance to pixels at 36 per unit, divides out the slice's scale and
        // subtracts the inset from both sides. For example, 10 units at scale 1 with a 4 pixel
        // inset gives 360 - 8 = 352.
        expandedDimensions.x = absDist.x*pixelsPerUnit * ( 1f / thisSlice.scale.x );
        expandedDimensions.x -= SlicesToExpand[i].InsetPixels.x * 2f;
      }
      
      if ( this.ExpandY )
      {
        expandedDimensions.y = absDist.y*pixelsPerUnit *( 1f / thisSlice.scale.y );
        expandedDimensions.y -= SlicesToExpand[i].InsetPixels.y * 2f;
      }
      
      
      thisSlice.dimensions = expandedDimensions;
    }

    for ( int i = 0; i < ObjectsToCenter.Length; ++i ) {
      Vector3 centerPosition = ObjectsToCenter[i].transform.position;
      if ( ExpandX )
      {
        // Only x is centred; y and z keep their current values, even when ExpandY is set.
        centerPosition.x = AnchorPosition.position.x + distance.x / 2f;
      }
      ObjectsToCenter[i].transform.position = centerPosition;
    }
    
    if ( OnExpanded != null ) {
      OnExpanded();
    }
  
    CurrentPosition = TargetPosition.position;
  }
}
