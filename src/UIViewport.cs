/*
 * Each frame, projects two marker transforms through the source camera to screen space. It then
 * fits this camera's normalized viewport to the box between them and scales the orthographic size
 * by that box's height share.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private Camera mCam;

	void Start()
	{
		mCam = GetComponent<Camera>();
		if ( sourceCamera == null )
			sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if ( topLeft != null && bottomRight != null )
		{
			// Calculate the checkbounds for this viewport and adjust the camera accordingly
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// With a 1000x500 screen, tl (100,400) and br (300,100) give a rect of (0.1, 0.2, 0.2,
			// 0.6), so size is fullSize times 0.6.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			float size = fullSize * rect.height;

			if ( rect != mCam.rect )
				mCam.rect = rect;

			if ( mCam.orthographicSize != size )
				mCam.orthographicSize = size;
		}
	}
}
