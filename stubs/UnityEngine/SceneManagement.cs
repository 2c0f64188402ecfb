// Plain stand-in for the Unity engine's scene manager: a load takes effect at the end of the
// frame, and sceneLoaded is where the host builds the new scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static Scene active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static Scene GetActiveScene() => active;

		internal static void Loaded(string sceneName)
		{
			active = new Scene { name = sceneName };
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			active = new Scene { name = "" };
			sceneLoaded = null;
		}
	}
}
