/*
 * Settings panel that shows either a subscription status text or a Subscribe button, depending on
 * SubscriptionManager's state. Awake calls UpdateContent once, and UpdateContent is public so the
 * panel can be redrawn later. ActivateButton and DeactivateButton swap which of the two containers
 * is visible. Touching the button closes settings through the back button's callback, records
 * Settings as the subscription origin, then hands off to ScenarioManager.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class ListItemIsSubscribedPanel : MonoBehaviour
{
	public SettingsScreenBackButton	_settingsBackButton;
	
	public GameObject				_buttonContainer;
	public UILabel					_buttonText;
	public SettingsScreenListButton	_button;
	
	public GameObject				_statusContainer;
	public UILabel					_statusLabel;
	public UILabel					_statusContent;

	private void Awake()
	{
		UpdateContent();
	}
	
	public void TouchNotificationHandler()
	{
			// Calls the back button's callback directly, without the select sound that a real
			// click on that button plays.
			_settingsBackButton.TouchNotification();
			SubscriptionUtils.SetOrigin(SubscriptionUtils.OriginType.Settings, string.Empty);
			ScenarioManager.Instance.HandleOnClickSettingsSubscription();
	}
	
	private void ActivateButton()
	{
		_statusContainer.SetActive(false);
		_buttonContainer.SetActive(true);
		_buttonText.text = LocationProvider.Instance.GetString("SettingsMenuItemSubscribe");

		// The touch handler is wired only here, so the button responds only after ActivateButton
		// has run at least once.
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}
	
	private void DeactivateButton()
	{
		_statusContainer.SetActive(true);
		_buttonContainer.SetActive(false);
	}
	
	public void UpdateContent()
	{
		// Without a LocationProvider nothing is changed, and both containers keep the visibility
		// they had in the scene.
		if(LocationProvider.Instance != null)
		{
			_statusLabel.text = LocationProvider.Instance.GetString("SettingsMenuItemSubscription");

			if(SubscriptionManager.Instance.Subscribed)
			{
				SubscriptionManager.SubscriptionType subscriptionType = SubscriptionManager.Instance.CurrentSubscriptionType;
				
				// A subscription type not listed here leaves the texts and containers as they
				// were.
				switch (subscriptionType)
				{
				case SubscriptionManager.SubscriptionType.Carrier:
					_statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsSubscribedCarrier");
					DeactivateButton();
					break;
				case SubscriptionManager.SubscriptionType.GooglePlay:
					_statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsSubscribed");
					DeactivateButton();
					break;
				case SubscriptionManager.SubscriptionType.FreeDays:
					// The localized string is used as a format template, with FreeDaysLeft()
					// passed as its first argument.
					_statusContent.text = String.Format(LocationProvider.Instance.GetString("SettingsMenuItemIsSubscribedWithFreeDays"), SubscriptionManager.FreeDaysLeft());
					DeactivateButton();
					break;
				// FreeMinutes counts as subscribed but still shows the Subscribe button; the
				// status content text is left unchanged.
				case SubscriptionManager.SubscriptionType.FreeMinutes:
					ActivateButton();
					break;
				case SubscriptionManager.SubscriptionType.FreeChinaStores:
					// Both status texts are blanked and the button is hidden, so this panel shows
					// nothing for this type.
					_statusLabel.text = string.Empty;
					_statusContent.text = string.Empty;
					DeactivateButton();
					break;
				}
			}
			else
			{
				_statusContent.text = LocationProvider.Instance.GetString("SettingsMenuItemIsNotSubscribed");
				ActivateButton();
			}
		}
	}
}
