/*
 * Redeem button row that relays its button's touch to its own public TouchNotification.
 * PromocodeScreen assigns that callback to its redeem handler.
 */
using UnityEngine;
using System;

public class ListItemRedeemCode : MonoBehaviour
{
	public UILabel					_buttonText;
	public PromocodeScreenListButton	_button;
	public Action					TouchNotification;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_buttonText.text = LocationProvider.Instance.GetString("PromocodeRedeemCode");

		_button = _button.GetComponent<PromocodeScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	private void TouchNotificationHandler()
	{
		// With no listener assigned, the touch does nothing here.
		if(TouchNotification != null)
			TouchNotification();
	}
}
