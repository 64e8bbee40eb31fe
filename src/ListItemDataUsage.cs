/*
 * Settings row titled with the data policy string; touching its button opens the data-use text
 * popup with no callbacks and DataUseLocation.None.
 */
using UnityEngine;

public class ListItemDataUsage : MonoBehaviour
{
	public UILabel				_title;
		
	public SettingsScreenListButton	_button;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("SettingsMenuItemDataPolicy");
		
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	public void TouchNotificationHandler()
	{
			WindowsManager.Instance.ShowDataUseTextPopup(null, null, DataUseHelper.DataUseLocation.None);
	}
}
