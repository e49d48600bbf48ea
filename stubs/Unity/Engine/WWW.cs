// Stand-in for Unity's WWW download: fetches a URL over HttpClient in the background; asset bundles are absent art (blank bundles
// holding the asset names their download lists).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : YieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private volatile bool done;
		private byte[] data;
		private string errorText;
		private readonly bool bundle;

		public WWW(string url) : this(url, false)
		{
		}

		private WWW(string url, bool bundle)
		{
			this.url = url;
			this.bundle = bundle;
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = await client.GetAsync(url);
					if (response.IsSuccessStatusCode)
					{
						this.data = await response.Content.ReadAsByteArrayAsync();
					}
					else
					{
						this.errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					this.errorText = e.Message;
				}
				this.done = true;
			});
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, true);
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url, true);
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return this.done; }
		}

		public float progress
		{
			get { return this.done ? 1f : 0f; }
		}

		public string error
		{
			get { return this.done ? this.errorText : null; }
		}

		public string text
		{
			get { return this.data == null ? "" : System.Text.Encoding.UTF8.GetString(this.data); }
		}

		public byte[] bytes
		{
			get { return this.data; }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D();
				t.name = this.url;
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!this.bundle || this.data == null)
				{
					return null;
				}
				AssetBundle b = new AssetBundle();
				b.name = this.url;
				b.assetNames = this.text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
				return b;
			}
		}

		public void Dispose()
		{
		}
	}

	// A blank bundle: the asset names its download listed, one a line; each asset a blank placeholder.
	public class AssetBundle : Object
	{
		internal string[] assetNames = new string[0];

		public string[] GetAllAssetNames()
		{
			return this.assetNames;
		}

		public Object LoadAsset(string name)
		{
			return Resources.Load<Object>(name);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return Resources.Load<T>(name);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			this.isDestroyed = true;
		}
	}

	public struct Hash128
	{
		private string value;

		public static Hash128 Parse(string hashString)
		{
			return new Hash128 { value = hashString };
		}

		public override string ToString()
		{
			return this.value;
		}
	}
}
