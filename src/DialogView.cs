using UnityEngine;

public class DialogView : MonoBehaviour
{
	public virtual void Open()
	{
	}

	public virtual void Close()
	{
	}
}
