// Replacement for NGUI: UIWidget and the widgets src/ uses (UILabel, UISprite, UITexture).
// Nothing is drawn; size, colour and depth are kept, corners come from the transform (pivot centre).
// Anchoring is NGUI's as the game's prefabs use it: a left edge kept at another widget's right edge.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public UIWidget target;
		public int absolute;
	}

	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	public Color color = Color.white;
	public int depth;
	public bool autoResizeBoxCollider;
	/// <summary>With a target, the left edge stands at the target's right edge plus absolute pixels, the width kept.</summary>
	public AnchorPoint leftAnchor = new AnchorPoint();
	int mAnchoredFrame = -1;

	public int width { get { return mWidth; } set { mWidth = value; ResizeCollider(); } }
	public int height { get { return mHeight; } set { mHeight = value; ResizeCollider(); } }
	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// Bottom-left, top-left, top-right, bottom-right in world space.
	public Vector3[] worldCorners
	{
		get
		{
			float x = mWidth * 0.5f, y = mHeight * 0.5f;
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(-x, -y, 0f)), transform.TransformPoint(new Vector3(-x, y, 0f)),
				transform.TransformPoint(new Vector3(x, y, 0f)), transform.TransformPoint(new Vector3(x, -y, 0f))
			};
		}
	}

	// Each frame, as NGUI updates anchors, the target's own anchor first.
	void Update()
	{
		if (leftAnchor.target == null || mAnchoredFrame == Time.frameCount) return;
		mAnchoredFrame = Time.frameCount;
		leftAnchor.target.Update();
		float edge = transform.parent.InverseTransformPoint(leftAnchor.target.worldCorners[2]).x + leftAnchor.absolute;
		transform.localPosition = new Vector3(edge + mWidth * 0.5f * transform.localScale.x, transform.localPosition.y, transform.localPosition.z);
	}

	void ResizeCollider()
	{
		BoxCollider box = autoResizeBoxCollider ? GetComponent<BoxCollider>() : null;
		if (box != null) box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}
