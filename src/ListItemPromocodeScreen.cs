/*
 * Settings row that logs a feature hit and opens the promo code screen through WindowsManager when
 * its button is touched.
 */
using UnityEngine;

public class ListItemPromocodeScreen : FeatureBase
{
	private const string name = "PromocodeItem";
	public UILabel				_title;
	public SettingsScreenListButton	_button;
	public SettingsScreenBackButton			_settingsBackButton;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("PromocodeMenuTitle");
		
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	public void TouchNotificationHandler()
	{
		LogFeatureHit(name, ContextState.Settings);
		WindowsManager.Instance.ShowPromocodeScreen();
	}

	private void CloseSettings()
	{
		// Invokes the settings back button's callback directly, bypassing its click sound.
		_settingsBackButton.TouchNotification();
	}
}
