/*
 * Shows the PIN entry step of a carrier billing flow. SetupPopup must run first: it stores the
 * prefix and number and the flow's callbacks, wires the buttons and fills in the localized texts.
 * Submit takes a four-character PIN from the input, locks the input, hides the close button and
 * shows the waiting sprite, then hands the PIN to the submit callback. The flow reports a failure
 * through OnError, which unlocks the popup and shows the message. Correct-phone and resend hand
 * the stored prefix and number back to their callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Blue PIN entry: the PIN is typed into a UIInput; resend and correct-phone hand the number back.
/// </summary>
public class CarrierBillingPinInputBluePopup : CarrierBillingPinInputPopup
{
	public Clickable _closeButton;

	public Clickable _submitButton;

	public Clickable _correctPhoneButton;

	public Clickable _resendPinButton;

	public UIInput _pinInput;

	public UILabel _title;

	public UILabel _phone;

	public UILabel _submitButtonLabel;

	public UILabel _correctPhoneLabel;

	public UILabel _resendPinLabel;

	public UILabel _errorMessage;

	public GameObject _waitingSprite;

	private string _ddd;

	private string _phoneNumber;

	private Action<string> OnSubmit;

	private Action<string, string> OnCorrectPhone;

	private Action<string, string> OnResendPin;

	private Action OnCloseCallback;

	/// <summary>
	/// Must run before the popup is shown, because the button handlers and LateUpdate call the
	/// callbacks stored here. The close button calls closeCallback directly, and OnCloseCallback
	/// keeps it for the escape key.
	/// </summary>
	public void SetupPopup(string ddd, string phone, Action<string> submitCallback, Action<string, string> correctPhoneCallback, Action<string, string> resendPinCallback, Action closeCallback)
	{
		_ddd = ddd;
		_phoneNumber = phone;
		OnSubmit = submitCallback;
		OnCorrectPhone = correctPhoneCallback;
		OnResendPin = resendPinCallback;
		OnCloseCallback = closeCallback;
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_submitButton.AddMethodToCallOnClick(Submit);
		_correctPhoneButton.AddMethodToCallOnClick(CorrectPhone);
		_resendPinButton.AddMethodToCallOnClick(ResendPin);
		_title.text = LocationProvider.Instance.GetString("TypePinCode");
		_phone.text = ddd + phone;
		_submitButtonLabel.text = LocationProvider.Instance.GetString("Subscribe");
		_correctPhoneLabel.text = LocationProvider.Instance.GetString("CorrectPhoneNumber");
		_resendPinLabel.text = LocationProvider.Instance.GetString("ResendPinCode");
		_errorMessage.gameObject.SetActive(false);
		_waitingSprite.SetActive(false);
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}

	public void LateUpdate()
	{
		// The close button is hidden while a submitted PIN is waiting, so escape does nothing
		// until OnError shows the button again.
		if (_closeButton.gameObject.activeSelf)
		{
			UpdateEscapeButton(OnCloseCallback);
		}
	}

	protected override void Submit()
	{
		// Disabled first so that a second tap cannot submit again; InvalidPinCode or OnError
		// enable it again. A PIN of 3 or 5 characters stops here.
		_submitButton.GetComponent<Collider>().enabled = false;
		string pinCode = _pinInput.value;
		if (pinCode.Length != 4)
		{
			InvalidPinCode();
			return;
		}
		_pinInput.enabled = false;
		_closeButton.gameObject.SetActive(false);
		_errorMessage.gameObject.SetActive(false);
		_waitingSprite.SetActive(true);
		OnSubmit(pinCode);
	}

	protected override void InvalidPinCode()
	{
		_errorMessage.text = LocationProvider.Instance.GetString("PinCodeMinLength");
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.gameObject.SetActive(true);
	}

	public override void OnError(string errorMessage)
	{
		_errorMessage.text = errorMessage;
		_waitingSprite.SetActive(false);
		_pinInput.enabled = true;
		_closeButton.gameObject.SetActive(true);
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.gameObject.SetActive(true);
	}

	private void CorrectPhone()
	{
		OnCorrectPhone(_ddd, _phoneNumber);
	}

	private void ResendPin()
	{
		OnResendPin(_ddd, _phoneNumber);
	}
}
