// Stand-in for 2D Toolkit: the UI manager, keeping the camera that UI touches go through.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	private static tk2dUIManager instance;

	public Camera UICamera;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<tk2dUIManager>();
				if (instance == null)
				{
					instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
				}
			}
			return instance;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
