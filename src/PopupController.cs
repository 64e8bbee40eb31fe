/*
 * Hides its own game object when clicked, closing the popup.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {

	void OnClick() {
		this.gameObject.SetActive(false);
	}
}
