/*
 * Picks a language-specific popup and records in PlayerPrefs that it was shown. Update waits until
 * both the pending flag is set and the world has started. It then clears the flag so the popup
 * opens only once. Show activates the English or Portuguese popup controller.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class PopupManager : MonoBehaviour {

	public PopupController _popupcontrollerBR;
	public PopupController _popupcontrollerEN;
	public GameObject termsDialog;
	public int maxTermsOfService = 3;
	private bool _showPopup;

	void Awake() {
		_showPopup = PlayerPrefs.GetInt("PopupShown", 0) == 0;
		_showPopup = false;
	}

	IEnumerator Start () {
		yield return new WaitForSeconds(6.0f);

		int timesShown = PlayerPrefs.GetInt("TermsOfServiceOK", 0);
		if (timesShown < maxTermsOfService) {
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (_showPopup && WorldManager.WorldStarted()){
			_showPopup = false;
			
			string systemLanguage = Application.systemLanguage.ToString();
			
			if(!string.IsNullOrEmpty(systemLanguage)){
				// Any system language whose name contains "Portuguese" gets the BR popup; every
				// other language gets the EN one.
				if(systemLanguage.Contains("Portuguese")){
					Show(false);
				}
				else{
					Show(true);
				}
			}
		}
	}
	
	public void Show(bool en){
		if(en){
			_popupcontrollerEN.gameObject.SetActive(true);
		}
		else{
			_popupcontrollerBR.gameObject.SetActive(true);
		}
		// Saved right away so the flag persists even if the app closes before prefs would
		// otherwise be written.
		PlayerPrefs.SetInt("PopupShown", 1);
		PlayerPrefs.Save();
	}
}
