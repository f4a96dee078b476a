// Stand-in for 2D Toolkit: one frame of an animation clip: a sprite of a collection.
[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}
