/*
 * Settings row with a localized title whose button, when touched, asks WindowsManager to show the
 * info-service popup.
 */
using UnityEngine;

public class ListItemInfoService : MonoBehaviour
{
	public UILabel				_title;
		
	public SettingsScreenListButton	_button;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("FortumoSettingsMenuItemInfoService");
		
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	public void TouchNotificationHandler()
	{
		WindowsManager.Instance.ShowFortumoFRInfoServicePopup();
	}
}
