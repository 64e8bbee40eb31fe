// Stand-in for Unity (UnityEngine): textures, sprites, materials, shaders and meshes. No pixels
// are kept: a texture is its size and settings. Texture2D.LoadImage reads the width and height
// from a PNG or JPEG header and leaves the texture unchanged (returning false) for other data.
// Missing art is a blank texture or sprite of the size it is given.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public class Texture : Object
	{
		internal int _width, _height;

		public int width { get { return _width; } }
		public int height { get { return _height; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = width;
			_height = height;
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
				return false;
			_width = w;
			_height = h;
			return true;
		}

		static int Be16(byte[] d, int i)
		{
			return d[i] << 8 | d[i + 1];
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24)
				return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = Be16(d, 16) << 16 | Be16(d, 18);
				h = Be16(d, 20) << 16 | Be16(d, 22);
				return w > 0 && h > 0;
			}
			if (d[0] != 0xFF || d[1] != 0xD8)
				return false;
			// JPEG: walk the segments to the first start-of-frame marker.
			for (int i = 2; i + 9 < d.Length; )
			{
				if (d[i] != 0xFF)
					return false;
				int m = d[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					h = Be16(d, i + 5);
					w = Be16(d, i + 7);
					return w > 0 && h > 0;
				}
				i += 2 + Be16(d, i + 2);
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
		}
	}

	public class Sprite : Object
	{
		public Bounds bounds { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
			Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
			return new Sprite { bounds = new Bounds(center, size) };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, float> _globalFloats = new Dictionary<string, float>();

		// Every shader is there: Find gives a shader of that name.
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}

		public static void SetGlobalFloat(string name, float value)
		{
			_globalFloats[name] = value;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		internal Renderer _owner;

		public Color color = Color.white;

		public Material(Shader shader)
		{
		}

		public Material(string contents)
		{
		}

		public Material(Material source)
		{
			color = source.color;
			name = source.name;
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetTexture(string name, Texture value)
		{
			_textures[name] = value;
		}

		Texture GetTexture(string name)
		{
			Texture t;
			return _textures.TryGetValue(name, out t) ? t : null;
		}
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];

		public Color[] colors;
		public int[] triangles;
		public Bounds bounds;

		// Assigning vertices recomputes the bounds, as Unity does.
		public Vector3[] vertices
		{
			get { return _vertices; }
			set
			{
				_vertices = value ?? new Vector3[0];
				bounds = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in _vertices)
					bounds.Encapsulate(v);
			}
		}
	}
}
