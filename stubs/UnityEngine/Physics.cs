// Stand-in for Unity (UnityEngine): colliders, rays and Physics.Raycast. A raycast tests the
// world-space bounds (axis-aligned) of the enabled colliders on active objects and reports the
// nearest hit in front of the ray origin; a ray starting inside a collider does not hit it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Component
	{
		[SerializeField] bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Bounds bounds { get { return WorldMath.ToWorld(transform, LocalBounds()); } }

		internal virtual Bounds LocalBounds()
		{
			return new Bounds();
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBounds()
		{
			return new Bounds(center, size);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds LocalBounds()
		{
			return sharedMesh == null ? new Bounds() : sharedMesh.bounds;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float t;
				if (c.enabled && Hit(ray, c.bounds, out t) && t < best)
				{
					best = t;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}

		static bool Hit(Ray ray, Bounds b, out float t)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 lo = b.min, hi = b.max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo[i] || o > hi[i])
					{
						t = 0;
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			return near <= far && near >= 0;
		}
	}

	internal static class WorldMath
	{
		// The world-space box around a local box's eight corners.
		internal static Bounds ToWorld(Transform t, Bounds local)
		{
			Bounds w = new Bounds(t.TransformPoint(local.center), Vector3.zero);
			foreach (Vector3 c in Corners(local))
				w.Encapsulate(t.TransformPoint(c));
			return w;
		}

		internal static IEnumerable<Vector3> Corners(Bounds b)
		{
			Vector3 e = b.extents;
			for (int i = 0; i < 8; i++)
				yield return b.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
		}
	}
}
