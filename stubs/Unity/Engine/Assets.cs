// Stand-ins for Unity's asset types; the game's art is absent, so each is a blank placeholder holding the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Vector2 pivot { get; set; }
		public Bounds bounds { get; set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = pivot;
			sprite.name = texture != null ? texture.name : "";
			return sprite;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			if (source != null)
			{
				this.shader = source.shader;
				this.name = source.name;
				foreach (KeyValuePair<string, object> p in source.properties)
				{
					this.properties[p.Key] = p.Value;
				}
			}
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return this.GetColor("_Color"); }
			set { this.SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return this.GetTexture("_MainTex"); }
			set { this.SetTexture("_MainTex", value); }
		}

		public void SetColor(string name, Color value) { this.properties[name] = value; }
		public Color GetColor(string name) { object v; return this.properties.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetFloat(string name, float value) { this.properties[name] = value; }
		public float GetFloat(string name) { object v; return this.properties.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetTexture(string name, Texture value) { this.properties[name] = value; }
		public Texture GetTexture(string name) { object v; return this.properties.TryGetValue(name, out v) ? (Texture)v : null; }
		public bool HasProperty(string name) { return this.properties.ContainsKey(name); }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Font : Object
	{
	}

	public class Mesh : Object
	{
	}
}
