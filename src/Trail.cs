using UnityEngine;

public class Trail : MonoBehaviour
{
	public class Point
	{
	}
}
