// Stand-in for Unity's SceneManagement: loads a scene of the host's table at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.RequestSceneLoad(sceneBuildIndex);
		}

		public static void LoadScene(string sceneName)
		{
			Engine.RequestSceneLoad(Engine.SceneIndex(sceneName));
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return Engine.RequestSceneLoad(sceneBuildIndex);
		}

		public static Scene GetActiveScene()
		{
			return new Scene { buildIndex = Engine.LoadedScene, name = Engine.SceneName(Engine.LoadedScene) };
		}
	}
}
