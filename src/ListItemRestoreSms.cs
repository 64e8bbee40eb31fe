/*
 * Settings row for restoring a subscription, shown only when the content location code is exactly
 * "BR" or "FR"; elsewhere Awake deactivates its GameObject. A touch logs the hit, closes settings
 * through the back button's callback, and asks RestoreFactory for a controller. Restore runs only
 * if a controller is returned.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class ListItemRestoreSms : FeatureBase
{
	private const string name = "RestoreSMSItem";

	public UILabel							_title;
		
	public SettingsScreenListButton			_button;
	public SettingsScreenBackButton			_settingsBackButton;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("SettingsMenuItemRestoreSms");
		
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
		
		// The handler is wired before this check, so hidden rows still hold it but cannot be
		// touched while inactive.
		if(!ShowRestoreItem())
		{
			gameObject.SetActive(false);
		}
	}

	public void TouchNotificationHandler()
	{
		LogFeatureHit(name, ContextState.Settings);
		_settingsBackButton.TouchNotification();
		// An empty origin string, no callback and the Blue popup template are passed to the
		// factory.
		RestoreController controller = RestoreFactory.CreateRestoreController(String.Empty, null, SubscriptionAction.SubscriptionPopupFlowTemplate.Blue);

		if(controller != null)
			controller.Restore();
	}
	
	private bool ShowRestoreItem()
	{
		// Case-sensitive exact comparison on the current content location code.
		return LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("BR") || LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR");
	}
}
