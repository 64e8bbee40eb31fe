// Stand-in for Unity (UnityEngine): cameras and renderers. Nothing is drawn. A camera is
// orthographic (the game's all are): it maps screen points to the world and back, looking along
// its local +z, within its viewport rect of the screen or of its target texture. A renderer's
// bounds come from its sprite or mesh; it is visible while enabled on an active object and its
// bounds overlap the view of an enabled camera. Renderer.material gives each renderer its own copy
// of the material it shares (as Unity does), so clones do not share it.

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float Near = 0.3f;

		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		Rect PixelRect()
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
		}

		public float aspect { get { Rect p = PixelRect(); return p.height == 0 ? 1f : p.width / p.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = PixelRect();
			float h = orthographicSize;
			Vector3 local = new Vector3(((p.x - r.x) / r.width * 2f - 1f) * h * aspect, ((p.y - r.y) / r.height * 2f - 1f) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Rect r = PixelRect();
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize;
			return new Vector3(r.x + (local.x / (h * aspect) + 1f) * 0.5f * r.width, r.y + (local.y / h + 1f) * 0.5f * r.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, Near)), transform.forward);
		}

		internal bool Sees(Bounds b)
		{
			Rect r = PixelRect();
			Bounds s = new Bounds(WorldToScreenPoint(b.center), Vector3.zero);
			foreach (Vector3 c in WorldMath.Corners(b))
				s.Encapsulate(WorldToScreenPoint(c));
			Vector3 lo = s.min, hi = s.max;
			return lo.x <= r.xMax && hi.x >= r.x && lo.y <= r.yMax && hi.y >= r.y && hi.z >= Near;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool _enabled = true;
		[SerializeField] Material _material;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material material
		{
			get
			{
				if (_material == null || _material._owner != this)
				{
					_material = _material == null ? new Material((Shader)null) : new Material(_material);
					_material._owner = this;
				}
				return _material;
			}
			set
			{
				_material = value;
				if (value != null && value._owner == null)
					value._owner = this;
			}
		}

		public Bounds bounds { get { return WorldMath.ToWorld(transform, LocalBounds()); } }

		internal virtual Bounds LocalBounds()
		{
			return new Bounds();
		}

		public bool isVisible
		{
			get
			{
				if (!_enabled || !gameObject.activeInHierarchy)
					return false;
				Bounds b = bounds;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.Sees(b))
						return true;
				return false;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override Bounds LocalBounds()
		{
			return sprite == null ? new Bounds() : sprite.bounds;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f == null || f.mesh == null ? new Bounds() : f.mesh.bounds;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}

	// GUIText is gone from current Unity; the game still asks for it.
	public class GUIText : Behaviour
	{
		[SerializeField] Material _material;

		public string text;

		public Material material
		{
			get { return _material ?? (_material = new Material((Shader)null)); }
			set { _material = value; }
		}
	}
}
