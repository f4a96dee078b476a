using UnityEngine;

public class StagePathData
{
	public StagePathData(Vector2 coords, bool isCard)
	{
		Coords = coords;
		IsCard = isCard;
	}

	public Vector2 Coords { get; private set; }
	public bool IsCard { get; private set; }
}
