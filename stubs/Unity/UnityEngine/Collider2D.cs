// Stand-in for UnityEngine: Collider2D and Collision2D; there is no 2D physics step, so no contact is ever reported.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}
	}
}
