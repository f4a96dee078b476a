using UnityEngine;

public class ScreenBehavior : MonoBehaviour
{
	public virtual void ChangeSnapshot()
	{
	}
}
