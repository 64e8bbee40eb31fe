/*
 * Collects a phone number as a prefix and a number in two labels, fills every text from localized
 * strings in SetupPopup, and passes the pair to the submit callback once it passes the inherited
 * number check. SetupPopup must run first, because it stores the callbacks and the prefix list
 * that Submit uses. While a request is in flight, the submit collider, close button and keypad are
 * off and a waiting sprite shows. The owner then calls StartCountdown to show a 45-second count,
 * or OnError to bring back input with a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarrierBillingPhoneInputOrangePopup : CarrierBillingPhoneInputPopup
{
	public Clickable _closeButton;

	public UILabel _freeDaysLabel;

	public UILabel _title;

	public UILabel _hint;

	public UILabel _ddd;

	public UILabel _phone;

	public UILabel _submitButtonLabel;

	public Clickable _submitButton;

	public UILabel _errorMessage;

	public UILabel _bottomText;

	public GameObject _keyboard;

	public GameObject _waitingSprite;

	public UILabel _countdown;

	private Action<string, string> OnSubmit;

	/// <summary>
	/// Prefix list passed to the inherited number check on each Submit; it is stored by SetupPopup.
	/// </summary>
	private List<string> _dddNineDigits;

	public void SetupPopup(string ddd, string phone, List<string> dddNineDigits, bool submitImmediately, Action<string, string> submitCallback, Action closeCallback)
	{
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_submitButton.AddMethodToCallOnClick(Submit);
		OnSubmit = submitCallback;
		_dddNineDigits = dddNineDigits;
		_freeDaysLabel.text = LocationProvider.Instance.GetString("CarrierBillingFreeDaysOrange");
		_title.text = LocationProvider.Instance.GetString("TypePhoneNumber");
		_hint.text = LocationProvider.Instance.GetString("Phone").ToUpper();
		_submitButtonLabel.text = LocationProvider.Instance.GetString("Submit").ToUpper();
		_bottomText.text = LocationProvider.Instance.GetString("BravaVoCarrierSubscriptionFootNote");
		_errorMessage.gameObject.SetActive(false);
		_waitingSprite.gameObject.SetActive(false);
		_countdown.gameObject.SetActive(false);
		// The placeholder hint is hidden when either field arrives prefilled, so it does not
		// overlap the text.
		if (!string.IsNullOrEmpty(ddd) || !string.IsNullOrEmpty(phone))
		{
			_hint.gameObject.SetActive(false);
		}
		_ddd.text = ddd;
		_phone.text = phone;
		// With submitImmediately, the prefilled values are validated and sent at once, without a
		// tap.
		if (submitImmediately)
		{
			Submit();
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

	protected override void Submit()
	{
		string ddd = _ddd.text;
		string phone = _phone.text;
		// The collider is disabled before validation, so further taps do nothing while the request
		// runs; OnInvalidPhone and OnError turn it back on.
		_submitButton.GetComponent<Collider>().enabled = false;
		bool isValidMsisdn = IsValidMsisdn(ddd, phone, _dddNineDigits, _phone);
		if (isValidMsisdn)
		{
			// The phone label itself is passed to the check, so its text is read again here to
			// send any change made to it there.
			phone = _phone.text;
			_errorMessage.gameObject.SetActive(false);
			_closeButton.gameObject.SetActive(false);
			_keyboard.SetActive(false);
			_waitingSprite.gameObject.SetActive(true);
			OnSubmit(ddd, phone);
		}
		else
		{
			OnInvalidPhone();
		}
	}

	public override void StartCountdown()
	{
		_waitingSprite.gameObject.SetActive(false);
		_countdown.gameObject.SetActive(true);
		_countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), "45");
		StartCoroutine(Countdown(45));
	}

	/// <summary>
	/// Each pass waits about one second by summing frame times, then writes the current number.
	/// With 45, the loop writes 45 down to 0 after the label has already shown 45.
	/// </summary>
	private IEnumerator Countdown(int maxSeconds)
	{
		int seconds = maxSeconds;
		while (seconds >= 0)
		{
			float currentTime = 0f;
			while (currentTime < 1f)
			{
				currentTime += Time.deltaTime;
				yield return null;
			}
			_countdown.text = string.Format(LocationProvider.Instance.GetString("WaitingPopupPhoneInput"), seconds.ToString());
			seconds--;
		}
	}

	public override string GetDDD()
	{
		return _ddd.text;
	}

	public override string GetPhone()
	{
		return _phone.text;
	}

	protected override void OnInvalidPhone()
	{
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.text = LocationProvider.Instance.GetString("TelephoneMinLength");
		_errorMessage.gameObject.SetActive(true);
	}

	public override void OnError(string errorMessage)
	{
		// Stops the countdown so it cannot overwrite the error state shown below.
		StopAllCoroutines();
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.text = errorMessage;
		_waitingSprite.gameObject.SetActive(false);
		_countdown.gameObject.SetActive(false);
		_errorMessage.gameObject.SetActive(true);
		_closeButton.gameObject.SetActive(true);
		_keyboard.SetActive(true);
	}
}
