// Stand-in for Unity's Resources: text assets read from the game's Resources folder; every other asset is absent art,
// a blank placeholder of the asked type named after its path, a prefab with what Prefabs.json says it holds.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// The folder that holds the game's Resources; by default the one copied next to the built game.
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(GameObject));
		}

		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset)
			{
				return asset;
			}
			if (type == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file == null)
				{
					return null;
				}
				asset = new TextAsset(File.ReadAllText(file));
			}
			else if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Engine.CreatePlaceholder(Path.GetFileName(path), true, null, 0);
				PrefabData.ApplyPrefab(prefab, path);
				asset = typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
			}
			else
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			asset.name = Path.GetFileName(path);
			loaded[key] = asset;
			return asset;
		}

		private static string FindFile(string path)
		{
			string directory = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(directory))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
			{
				return file;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}

		internal static void Clear()
		{
			loaded.Clear();
		}
	}

	public class TextAsset : Object
	{
		private readonly string content;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			this.content = text;
		}

		public string text
		{
			get { return this.content; }
		}

		public byte[] bytes
		{
			get { return System.Text.Encoding.UTF8.GetBytes(this.content); }
		}
	}
}
