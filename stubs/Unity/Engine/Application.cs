// Stand-in for Unity's Application: the persistent data folder the host sets, a desktop platform, quit and level loading.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		private static string dataPath;

		/// The folder that holds PlayerPrefs and other saved files; the host (or a test) sets it.
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Path.Combine(Path.GetTempPath(), "game-persistent");
				}
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set
			{
				dataPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static int loadedLevel
		{
			get { return Engine.LoadedScene; }
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		public static void LoadLevel(int index)
		{
			Engine.RequestSceneLoad(index);
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestSceneLoad(Engine.SceneIndex(name));
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}
}
