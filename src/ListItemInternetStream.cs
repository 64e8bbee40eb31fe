/*
 * Settings row whose toggle is the inverse of VideoManager.StreamVideos: the toggle on means
 * videos are not streamed. Each toggle writes the flag, refreshes dependent buttons and resends
 * analytics super properties.
 */
using UnityEngine;

public class ListItemInternetStream : FeatureBase
{
	private const string name = "InternetStreamItem";

	public UILabel				_title;

	public ToggleButton			_toggleButton;

	void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("SettingsMenuItemInternetStream");

		// Inverted mapping: StreamVideos true shows the toggle off.
		_toggleButton.CurrentState = !VideoManager.Instance.StreamVideos;
		_toggleButton._touchNotification = ToggleInternetStream;
	}

	private void ToggleInternetStream()
	{
		LogFeatureHit(name, ContextState.Settings);
		if(AudioManager.Instance != null)
			AudioManager.Instance.Play("Select");
		VideoManager.Instance.StreamVideos = !_toggleButton.CurrentState;
		// These three singleton buttons refresh after the flag changes, so they read the new
		// streaming state. The super-property update then runs as a coroutine on this component.
		RandomTvButton.Instance.Refresh();
		SwitchSkinButton.Instance.Refresh();
		ShopCartButton.Instance.Refresh();
		StartCoroutine(AnalyticsManager.Instance.SetSuperProperties());
	}
}
