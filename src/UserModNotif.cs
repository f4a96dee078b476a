/*
 * A dialog that closes itself on the next scene load while it is active, when CloseOnReload is
 * set.
 */
using UnityEngine.SceneManagement;

public class UserModNotif : DialogView
{
	public tk2dTextMesh Text;
	public bool CloseOnReload;

	void Awake()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (CloseOnReload && this != null && gameObject.activeSelf)
		{
			Close();
		}
	}
}
