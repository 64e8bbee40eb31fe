/*
 * Offers two choices when a PIN did not arrive: resend it or correct the number. Each button
 * passes the prefix and phone stored by SetupPopup to the matching callback. SetupPopup must run
 * before either button is tapped, since it stores the values and wires the buttons; hideBanners
 * hides the band and the free-days label.
 */
using System;
using System.Collections;
using UnityEngine;

public class CarrierBillingPinNotReceivedOrangePopup : AbstractPopup
{
	public Clickable _closeButton;

	public Clickable _resendPinCode;

	public Clickable _correctPhone;

	public UILabel _freeDaysLabel;

	public UILabel _message;

	public UILabel _resendPinCodeLabel;

	public UILabel _correctPhoneLabel;

	public GameObject _band;

	private string _ddd;

	private string _phone;

	private Action<string, string> OnResendPinCode;

	private Action<string, string> OnCorrectPhone;

	public void SetupPopup(string ddd, string phone, Action<string, string> resendPinCodeCallback, Action<string, string> correctPhoneCallback, Action closeCallback, bool hideBanners)
	{
		_ddd = ddd;
		_phone = phone;
		OnResendPinCode = resendPinCodeCallback;
		OnCorrectPhone = correctPhoneCallback;
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_resendPinCode.AddMethodToCallOnClick(ResendPinCode);
		_correctPhone.AddMethodToCallOnClick(CorrectPhone);
		_freeDaysLabel.text = LocationProvider.Instance.GetString("CarrierBillingFreeDaysOrange");
		_message.text = LocationProvider.Instance.GetString("PinNotReceivedMessage");
		_resendPinCodeLabel.text = LocationProvider.Instance.GetString("ResendPinCode").ToUpper();
		_correctPhoneLabel.text = LocationProvider.Instance.GetString("CorrectPhoneNumber").ToUpper();
		if (hideBanners)
		{
			_band.SetActive(false);
			_freeDaysLabel.gameObject.SetActive(false);
		}
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}

	/// <summary>
	/// Forwards the stored number unchanged; this popup does not close itself here.
	/// </summary>
	private void ResendPinCode()
	{
		OnResendPinCode(_ddd, _phone);
	}

	private void CorrectPhone()
	{
		OnCorrectPhone(_ddd, _phone);
	}
}
