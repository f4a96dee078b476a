// Stand-in for UnityEngine: Camera, which keeps its settings and renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;
		public TransparencySortMode transparencySortMode;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in allCameras)
				{
					if (camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.isActiveAndEnabled)
					{
						cameras.Add(camera);
					}
				}
				return cameras.ToArray();
			}
		}

		/// <summary>
		/// Empty here, so nothing is drawn and targetTexture stays untouched; Unity renders the
		/// camera's view.
		/// </summary>
		public void Render()
		{
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width) * 2f - 1f;
			float y = (position.y / Screen.height) * 2f - 1f;
			if (orthographic)
			{
				Vector3 origin = transform.position + transform.rotation * new Vector3(x * orthographicSize * aspect, y * orthographicSize, 0f);
				return new Ray(origin, transform.forward);
			}
			float height = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 direction = transform.rotation * new Vector3(x * height * aspect, y * height, 1f);
			return new Ray(transform.position, direction);
		}
	}
}
