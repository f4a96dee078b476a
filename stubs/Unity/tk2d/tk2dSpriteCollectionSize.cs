// Stand-in for 2D Toolkit: the size a collection is built for, as pixels per unit.
[System.Serializable]
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100f;

	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
	{
		return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter };
	}

	public static tk2dSpriteCollectionSize ForResolution(float orthoSize, float width, float height)
	{
		return new tk2dSpriteCollectionSize { pixelsPerMeter = height / (2f * orthoSize) };
	}
}
