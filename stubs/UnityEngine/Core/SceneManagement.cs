// Stand-in for UnityEngine.SceneManagement: scenes are the builders registered with
// UnityEngine.StandIn.Engine.RegisterScene; a load happens at the start of the next frame.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal Scene(string name)
		{
			this.name = name;
		}

		public string name { get; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return Engine.activeScene;
		}

		public static void LoadScene(string sceneName)
		{
			Engine.RequestScene(sceneName);
		}

		internal static void RaiseLoaded(Scene scene)
		{
			sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
		}

		internal static void Clear()
		{
			sceneLoaded = null;
		}
	}
}
