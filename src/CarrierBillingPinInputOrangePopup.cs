/*
 * Collects a four-digit PIN and passes it to the submit callback. A second button passes the
 * stored prefix and phone to a callback for when no PIN arrived. SetupPopup must run first, since
 * it stores the number and callbacks and wires the buttons. While the PIN is being checked, the
 * close button and keypad are hidden and a waiting sprite shows; OnError brings input back with
 * the given message. With hideBanners, the band, foot note and free-days text are hidden and the
 * submit button gets a different label.
 */
using System;
using UnityEngine;

public class CarrierBillingPinInputOrangePopup : CarrierBillingPinInputPopup
{
	public Clickable _closeButton;

	public Clickable _submitButton;

	public Clickable _pinCodeNotReceivedButton;

	public UILabel _freeDaysLabel;

	public UILabel _title;

	public UILabel _hint;

	public UILabel _pinCode;

	public UILabel _submitButtonLabel;

	public UILabel _pinCodeNotReceivedLabel;

	public UILabel _errorMessage;

	public UILabel _bottomText;

	public GameObject _keyboard;

	public GameObject _waitingSprite;

	public GameObject _band;

	/// <summary>
	/// Prefix and phone from the earlier step, kept only to pass to the not-received callback.
	/// </summary>
	private string _ddd;

	private string _phone;

	private Action<string> OnSubmit;

	private Action<string, string> OnPinCodeNotReceived;

	public void SetupPopup(string ddd, string phone, Action<string> submitCallback, Action<string, string> pinCodeNotReceivedCallback, Action closeCallback, bool hideBanners)
	{
		_ddd = ddd;
		_phone = phone;
		OnSubmit = submitCallback;
		OnPinCodeNotReceived = pinCodeNotReceivedCallback;
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_submitButton.AddMethodToCallOnClick(Submit);
		_pinCodeNotReceivedButton.AddMethodToCallOnClick(PinCodeNotReceived);
		_freeDaysLabel.text = LocationProvider.Instance.GetString("CarrierBillingFreeDaysOrange");
		_title.text = LocationProvider.Instance.GetString("TypePinCode");
		_hint.text = LocationProvider.Instance.GetString("PinKey");
		_submitButtonLabel.text = LocationProvider.Instance.GetString("Subscribe").ToUpper();
		_pinCodeNotReceivedLabel.text = LocationProvider.Instance.GetString("DidNotReceivedPinCode");
		_bottomText.text = LocationProvider.Instance.GetString("BravaVoCarrierSubscriptionFootNote");
		_errorMessage.gameObject.SetActive(false);
		_waitingSprite.gameObject.SetActive(false);
		if (hideBanners)
		{
			_band.SetActive(false);
			_bottomText.gameObject.SetActive(false);
			_freeDaysLabel.gameObject.SetActive(false);
			_submitButtonLabel.text = LocationProvider.Instance.GetString("PartnerRestorePinSubmitButton").ToUpper();
		}
	}

	public override System.Collections.IEnumerator Init()
	{
		yield return null;
	}

	public override System.Collections.IEnumerator Exit()
	{
		yield return null;
	}

	protected override void Submit()
	{
		// Disabled before the length check so a double tap cannot submit twice; InvalidPinCode and
		// OnError enable it again.
		_submitButton.GetComponent<Collider>().enabled = false;
		string pinCode = _pinCode.text;
		// Exactly four characters are accepted, matching the four-character cap in the keypad's
		// PIN mode; "123" fails and shows the minimum-length message.
		if (pinCode.Length != 4)
		{
			InvalidPinCode();
			return;
		}
		_closeButton.gameObject.SetActive(false);
		_errorMessage.gameObject.SetActive(false);
		_keyboard.SetActive(false);
		_waitingSprite.gameObject.SetActive(true);
		OnSubmit(pinCode);
	}

	protected override void InvalidPinCode()
	{
		_errorMessage.text = LocationProvider.Instance.GetString("PinCodeMinLength");
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.gameObject.SetActive(true);
	}

	private void PinCodeNotReceived()
	{
		OnPinCodeNotReceived(_ddd, _phone);
	}

	public override void OnError(string errorMessage)
	{
		_errorMessage.text = errorMessage;
		_waitingSprite.gameObject.SetActive(false);
		_closeButton.gameObject.SetActive(true);
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.gameObject.SetActive(true);
		_keyboard.SetActive(true);
	}
}
