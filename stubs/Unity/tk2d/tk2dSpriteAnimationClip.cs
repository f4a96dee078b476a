// Stand-in for 2D Toolkit: an animation clip: its name, frames, frame rate and wrap mode.
[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once
	}

	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30.0f;
	public WrapMode wrapMode = WrapMode.Loop;
}
