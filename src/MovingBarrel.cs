/*
 * While Moving is set, slides the object along world x at 200 units per second, wrapping to the
 * opposite edge past ±2000.
 */
using UnityEngine;

/// <summary>
/// MovingBarrel.
/// </summary>
public class MovingBarrel : MonoBehaviour
{
	public bool Moving = false;
	public bool LeftDirection = false;
	
	void Update() {
		if (Moving)
		{
			Vector3 temp = transform.position;
			if (LeftDirection) 
			{
				temp.x -= Time.deltaTime * 200f;
				if (temp.x < -2000f)
					temp.x = 2000f;
			}
			else
			{
				temp.x += Time.deltaTime * 200f;
				if (temp.x > 2000f)
					temp.x = -2000f;
				
			}
			transform.position = temp;
		}
	}
}
