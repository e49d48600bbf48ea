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
		private Color[] pixels;

		public Texture2D() : this(64, 64)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			this.pixels = new Color[width * height];
		}

		public TextureFormat format { get; private set; }

		public Color[] GetPixels()
		{
			return (Color[])this.pixels.Clone();
		}

		/// <summary>
		/// The mip level is ignored and the full-size pixels come back, where Unity returns that
		/// level's smaller image.
		/// </summary>
		public Color[] GetPixels(int miplevel)
		{
			return this.GetPixels();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					block[j * blockWidth + i] = this.GetPixel(x + i, y + j);
				}
			}
			return block;
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates always clamp, whatever wrapMode is. Under Repeat, Unity gives the row's
			// last pixel for GetPixel(-1, 0); this gives the first.
			x = Mathf.Clamp(x, 0, this.width - 1);
			y = Mathf.Clamp(y, 0, this.height - 1);
			return this.pixels.Length == 0 ? Color.clear : this.pixels[y * this.width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * this.width - 0.5f;
			float y = v * this.height - 0.5f;
			int x0 = Mathf.FloorToInt(x);
			int y0 = Mathf.FloorToInt(y);
			float fx = x - x0;
			float fy = y - y0;
			Color bottom = Color.Lerp(this.GetPixel(x0, y0), this.GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(this.GetPixel(x0, y0 + 1), this.GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public void SetPixels(Color[] colors)
		{
			// A short array fills only its own length and leaves the remaining pixels as they
			// were. Unity rejects an array with too few colors.
			System.Array.Copy(colors, this.pixels, System.Math.Min(colors.Length, this.pixels.Length));
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			this.SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					int px = x + i;
					int py = y + j;
					if (px >= 0 && px < this.width && py >= 0 && py < this.height)
					{
						this.pixels[py * this.width + px] = colors[j * blockWidth + i];
					}
				}
			}
		}

		/// <summary>
		/// Does nothing, as there is no GPU copy. Unity draws new pixels only after Apply.
		/// </summary>
		public void Apply()
		{
		}

		/// Encodes the pixels as an RGBA PNG image.
		public byte[] EncodeToPNG()
		{
			System.IO.MemoryStream raw = new System.IO.MemoryStream();
			for (int y = this.height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < this.width; x++)
				{
					Color32 c = this.pixels[y * this.width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			System.IO.MemoryStream compressed = new System.IO.MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(compressed, System.IO.Compression.CompressionLevel.Optimal, true))
			{
				raw.WriteTo(z);
			}
			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(new System.Span<byte>(header, 0, 4), this.width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(new System.Span<byte>(header, 4, 4), this.height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(System.IO.Stream stream, string type, byte[] data)
		{
			byte[] length = new byte[4];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(length, data.Length);
			stream.Write(length, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
			System.Array.Copy(data, 0, typeAndData, 4, data.Length);
			stream.Write(typeAndData, 0, typeAndData.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typeAndData)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			byte[] crcBytes = new byte[4];
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(crcBytes, crc ^ 0xFFFFFFFF);
			stream.Write(crcBytes, 0, 4);
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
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
		public float pixelsPerUnit { get; set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = Create(texture, rect, pivot);
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}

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
		/// <summary>
		/// Always returns a new shader with the asked name, where Unity returns null for a shader
		/// it cannot find.
		/// </summary>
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

		public Vector2 mainTextureOffset
		{
			get { return this.GetTextureOffset("_MainTex"); }
			set { this.SetTextureOffset("_MainTex", value); }
		}

		public void SetTextureOffset(string name, Vector2 value) { this.properties[name + "_ST_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { object v; return this.properties.TryGetValue(name + "_ST_Offset", out v) ? (Vector2)v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { this.properties[name + "_ST_Scale"] = value; }
		public void SetColor(string name, Color value) { this.properties[name] = value; }
		public Color GetColor(string name) { object v; return this.properties.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetFloat(string name, float value) { this.properties[name] = value; }
		public float GetFloat(string name) { object v; return this.properties.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetTexture(string name, Texture value) { this.properties[name] = value; }
		public Texture GetTexture(string name) { object v; return this.properties.TryGetValue(name, out v) ? (Texture)v : null; }
		/// <summary>
		/// True only for properties set on this material or copied into it. Unity answers from the
		/// shader, whether or not a value was set.
		/// </summary>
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
		public Vector3[] vertices { get; set; } = new Vector3[0];
	}
}
