using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class VFX_ZoomIn : MonoBehaviour {	
	
	public EaseType EaseType = EaseType.EaseOutCubic;
	
	public bool ReplayOnActivate = true;
	
	public float Delay;
	
	public float Duration = 1f;
	
	
	private Vector3 OriginalScale;
	
	private Tweener myTween;
	
	
	void Awake()
	{
		//set up target scale
		//then set our scale to 0
		OriginalScale = transform.localScale;
		// The authored scale must be captured before zeroing; DoZoom tweens back to it.
		transform.localScale = Vector3.zero;
	}
	
	
	void Start () {
		
		DoZoom();
		
	}
	
	void OnEnable () {
		
		if(ReplayOnActivate) {
			
			DoZoom();
			
		}
		
	}
		
	void OnDisable () {
		
		if(myTween != null){
			myTween.Kill();	
		}
		
		//Reset the transform scale so after next zoom, starts in sync
		if(ReplayOnActivate){
			transform.localScale = new Vector3(0,0,0);
		}
				
	}
	
	/// <summary>
	/// Tweens from the current scale to the captured scale after Delay seconds.
	/// </summary>
	void DoZoom(){
		
		myTween = HOTween.To (transform, Duration, new TweenParms ()
			.Prop ("localScale", OriginalScale)
			.Delay (Delay)
			.Ease (EaseType));
		
	}
	
}
