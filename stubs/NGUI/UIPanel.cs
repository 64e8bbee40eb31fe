// Replacement for NGUI: UIPanel. A clip region (baseClipRegion: centre x,y, size z,w, moved by
// the scroll view's offset) in the panel's local space; without one the panel spans the screen.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 baseClipRegion;
	internal Vector2 clipOffset;

	bool Clipped { get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; } }

	public float width { get { return GetViewSize().x; } }

	public Vector2 GetViewSize()
	{
		return Clipped ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height);
	}

	// Local clip rectangle: centre and half size.
	internal Vector4 ClipRect()
	{
		Vector2 size = GetViewSize();
		Vector2 centre = Clipped ? new Vector2(baseClipRegion.x, baseClipRegion.y) + clipOffset : Vector2.zero;
		return new Vector4(centre.x, centre.y, size.x * 0.5f, size.y * 0.5f);
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector4 r = ClipRect();
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(r.x - r.z, r.y - r.w, 0f)), transform.TransformPoint(new Vector3(r.x - r.z, r.y + r.w, 0f)),
				transform.TransformPoint(new Vector3(r.x + r.z, r.y + r.w, 0f)), transform.TransformPoint(new Vector3(r.x + r.z, r.y - r.w, 0f))
			};
		}
	}

	// True when the quad given by four world points overlaps the clip region (always without clipping).
	public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		if (!Clipped) return true;
		Vector4 r = ClipRect();
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Vector3 w in new[] { a, b, c, d })
		{
			Vector3 p = transform.InverseTransformPoint(w);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return maxX >= r.x - r.z && minX <= r.x + r.z && maxY >= r.y - r.w && minY <= r.y + r.w;
	}

	// Nothing is drawn, so there is nothing to rebuild.
	public void Refresh() { }
}
