using UnityEngine;

// Names how the camera moves to the object it sits on ("FlyUp").
public class CameraTransitionType : MonoBehaviour
{
	/// <summary>
	/// A free string: nothing here checks it against a fixed set of names.
	/// </summary>
	public string TransitionType;
}
