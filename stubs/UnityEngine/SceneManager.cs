// Stands in for UnityEngine.SceneManagement: scenes are the ones the start registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal string sceneName;

		public string name { get { return sceneName; } }
		public int buildIndex { get { return EngineHost.sceneNames.IndexOf(sceneName); } }
		/// <summary>
		/// Always true, even for a default Scene, which Unity reports as not loaded.
		/// </summary>
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return true; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return EngineHost.sceneNames.Count; } }
		public static Scene GetActiveScene() { return new Scene { sceneName = EngineHost.loadedScene }; }
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Application.LoadLevel(sceneBuildIndex); }
	}
}
