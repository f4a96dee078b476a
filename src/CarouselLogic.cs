using UnityEngine;

public class CarouselLogic : MonoBehaviour
{
	public virtual void Click()
	{
	}
}
