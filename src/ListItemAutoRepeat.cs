/*
 * Settings row that shows a localized title and binds a toggle to the PlayerPrefs key
 * "auto_repeat". The value is stored as 1 for on and 0 for off, and each toggle is logged as a
 * feature hit.
 */
using UnityEngine;

public class ListItemAutoRepeat : FeatureBase
{
	private const string name = "AutoRepeatItem";

	public UILabel				_title;

	public ToggleButton			_toggleButton;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("SettingsMenuItemAutoRepeat");

		// A missing key reads as 0, so the toggle starts off until the user first turns it on.
		_toggleButton.CurrentState = PlayerPrefs.GetInt("auto_repeat", 0) == 1 ? true : false;
		_toggleButton._touchNotification = ToggleAutoRepeat;
	}

	private void ToggleAutoRepeat()
	{
		LogFeatureHit(name, ContextState.Settings);
		if(AudioManager.Instance != null)
			AudioManager.Instance.Play("Select");
		PlayerPrefs.SetInt("auto_repeat", _toggleButton.CurrentState == true ? 1 : 0);
	}
}
