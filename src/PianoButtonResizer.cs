using UnityEngine;
using System.Collections;

public class PianoButtonResizer : MonoBehaviour 
{
	public UIPanel _panel;

	// Use this for initialization
	void Start () 
	{
		UISprite butt = GetComponent<UISprite>();
		
		// Seven keys fill 98% of the panel width, e.g. 700 gives 98.
		butt.width = (int)(_panel.width / 7 * 0.98f);

		//Disable auto resize collider when width change
		StartCoroutine(SetColliderOffset());
	}

	private IEnumerator SetColliderOffset()
	{
		// Two frames give NGUI time to resize the collider to the new width before auto-resize is
		// turned off.
		yield return null;
		yield return null;
		gameObject.GetComponent<UISprite>().autoResizeBoxCollider = false;

		BoxCollider col = gameObject.GetComponent<BoxCollider>();

		// Moves the collider to z = -10 so it is in front of other colliders for hits.
		col.center = new Vector3(col.center.x, col.center.y, -10);

	}
	
	// Update is called once per frame
	void Update () 
	{}
}
