// Stand-in for UnityEngine.SceneManagement: SceneManager, loads scenes through the builders the host registered with EngineLoop.

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static Scene s_ActiveScene;

		public static event System.Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return s_ActiveScene; }

		public static void LoadScene(string sceneName) { EngineLoop.QueueScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.QueueScene(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex) { EngineLoop.QueueScene(EngineLoop.SceneName(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { EngineLoop.QueueScene(EngineLoop.SceneName(sceneBuildIndex), mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.QueueScene(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return EngineLoop.QueueScene(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return EngineLoop.QueueScene(EngineLoop.SceneName(sceneBuildIndex), LoadSceneMode.Single); }

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded != null) sceneLoaded(scene, mode);
		}
	}
}
