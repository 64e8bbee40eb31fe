// Replacement for NGUI: UIScrollView and UIDragScrollView. Scrolling moves the view's transform
// and shifts its panel's clip region back by the same amount, so the content slides under it.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	UIPanel mPanel;
	bool mMoved;
	Vector3 mStartPosition;
	Vector2 mStartOffset;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	internal void MoveRelative(Vector3 relative)
	{
		if (!mMoved)
		{
			mMoved = true;
			mStartPosition = transform.localPosition;
			mStartOffset = panel.clipOffset;
		}
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	// Back to where the view stood before it was first scrolled.
	public void ResetPosition()
	{
		if (!mMoved) return;
		transform.localPosition = mStartPosition;
		panel.clipOffset = mStartOffset;
	}

	// On each axis where the content (the widgets below) is larger than the view, scrolls back so
	// that no gap shows at either edge. True when it moved.
	public bool RestrictWithinBounds(bool instant)
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return false;
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = transform.InverseTransformPoint(corner);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		Vector4 r = panel.ClipRect();
		Vector3 offset = new Vector3(Push(min.x, max.x, r.x - r.z, r.x + r.z), Push(min.y, max.y, r.y - r.w, r.y + r.w), 0f);
		if (offset == Vector3.zero) return false;
		MoveRelative(offset);
		return true;
	}

	static float Push(float min, float max, float viewMin, float viewMax)
	{
		if (max - min <= viewMax - viewMin) return 0f;
		if (min > viewMin) return viewMin - min;
		if (max < viewMax) return viewMax - max;
		return 0f;
	}

	internal void Drag(Vector2 delta)
	{
		MoveRelative(transform.InverseTransformDirection(new Vector3(delta.x, delta.y, 0f)));
		RestrictWithinBounds(true);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	void OnDrag(Vector2 delta)
	{
		UIScrollView view = GetComponentInParent<UIScrollView>();
		if (view != null) view.Drag(delta);
	}
}
