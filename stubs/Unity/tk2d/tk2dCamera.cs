// Stand-in for 2D Toolkit: the 2D camera, keeping its settings and native resolution; the first one awake is the Instance.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera inst;

	public int nativeResolutionWidth = 960;
	[SerializeField]
	private tk2dCameraSettings cameraSettings = new tk2dCameraSettings();

	public static tk2dCamera Instance
	{
		get { return inst; }
	}

	public tk2dCameraSettings CameraSettings
	{
		get { return cameraSettings; }
	}

	public Vector2 TargetResolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	void Awake()
	{
		if (inst == null)
		{
			inst = this;
		}
	}

	void OnDestroy()
	{
		if (inst == this)
		{
			inst = null;
		}
	}
}
