/*
 * Settings row with a localized title whose button, when touched, asks WindowsManager to show the
 * cancel-info popup.
 */
using UnityEngine;

public class ListItemCancelInfo : MonoBehaviour
{
	public UILabel				_title;
		
	public SettingsScreenListButton	_button;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("FortumoSettingsMenuItemCancelInfo");
		
		// GetComponent on the assigned reference looks up the SettingsScreenListButton on that
		// same GameObject before the handler is wired.
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	public void TouchNotificationHandler()
	{
			WindowsManager.Instance.ShowFortumoFrCancelInfoPopup();
	}
}
