// Stand-in for 2D Toolkit: a camera's projection settings.
[System.Serializable]
public class tk2dCameraSettings
{
	public float orthographicSize = 10f;
}
