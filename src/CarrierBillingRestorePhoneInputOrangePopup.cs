/*
 * Phone input variant where the caller sets the prefix and number lengths. SetupPopup resizes the
 * field, which passes the lengths to the keypad keys, and then stores the lengths for its own
 * IsValidMsisdn. On success, Submit hides the close button and keypad, shows a waiting sprite and
 * passes prefix and phone to the callback. StartCountdown and OnError restore or advance the same
 * on-screen states as the other phone popup. An optional link shows only when both its text and
 * URL are given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarrierBillingRestorePhoneInputOrangePopup : CarrierBillingPhoneInputPopup
{
	public Clickable _closeButton;

	public UILabel _title;

	public UILabel _hint;

	public UILabel _ddd;

	public UILabel _phone;

	public UILabel _submitButtonLabel;

	public Clickable _submitButton;

	public UILabel _errorMessage;

	public UILabel _linkText;

	public Link _link;

	public GameObject _keyboard;

	public GameObject _waitingSprite;

	public UILabel _countdown;

	public PhoneInputResizer _resizer;

	private Action<string, string> OnSubmit;

	private List<string> _dddNineDigits;

	/// <summary>
	/// Expected lengths, used by IsValidMsisdn only when no prefix list is given.
	/// </summary>
	private int _dddLength;

	private int _phoneLength;

	public void SetupPopup(int dddLength, string ddd, int phoneLength, string phone, List<string> dddNineDigits, string linkText, string linkUrl, Action<string, string> submitCallback, Action closeCallback)
	{
		// Resize must run before any typing, since it sets the length limits the keypad keys
		// enforce.
		_resizer.Resize(dddLength, phoneLength);
		_closeButton.AddMethodToCallOnClick(closeCallback);
		_submitButton.AddMethodToCallOnClick(Submit);
		OnSubmit = submitCallback;
		_dddNineDigits = dddNineDigits;
		_title.text = LocationProvider.Instance.GetString("TypePhoneNumber");
		_hint.text = LocationProvider.Instance.GetString("Phone").ToUpper();
		_submitButtonLabel.text = LocationProvider.Instance.GetString("Submit").ToUpper();
		_errorMessage.gameObject.SetActive(false);
		_waitingSprite.gameObject.SetActive(false);
		_countdown.gameObject.SetActive(false);
		if (!string.IsNullOrEmpty(ddd) || !string.IsNullOrEmpty(phone))
		{
			_hint.gameObject.SetActive(false);
		}
		_ddd.text = ddd;
		_phone.text = phone;
		_dddLength = dddLength;
		_phoneLength = phoneLength;
		// If either value is missing, the link is hidden and the remaining assignments are
		// skipped.
		if (string.IsNullOrEmpty(linkText) || string.IsNullOrEmpty(linkUrl))
		{
			_link.gameObject.SetActive(false);
			return;
		}
		_linkText.text = linkText;
		_link.Url = linkUrl;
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
		_submitButton.GetComponent<Collider>().enabled = false;
		bool isValidMsisdn = IsValidMsisdn(_dddLength, ddd, _phoneLength, phone, _dddNineDigits, _phone);
		if (isValidMsisdn)
		{
			// IsValidMsisdn can prepend a digit to this label, so the text is read again to send
			// the longer number.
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
		StopAllCoroutines();
		_submitButton.GetComponent<Collider>().enabled = true;
		_errorMessage.text = errorMessage;
		_errorMessage.gameObject.SetActive(true);
		_closeButton.gameObject.SetActive(true);
		_waitingSprite.gameObject.SetActive(false);
		_countdown.gameObject.SetActive(false);
		_keyboard.SetActive(true);
	}

	/// <summary>
	/// With a non-empty prefix list, the prefix must have two characters and the number eight or
	/// nine. Eight digits pass, and if the prefix is listed, a 9 is prepended to the phone field.
	/// Nine digits pass only with a listed prefix. Without a list, the prefix length must equal
	/// dddLength and the number may be up to phoneLength long. Example: list holds "11", prefix
	/// "11", phone "12345678" gives valid and the label becomes "912345678"; prefix "21" with nine
	/// digits is invalid.
	/// </summary>
	private bool IsValidMsisdn(int dddLength, string ddd, int phoneLength, string phone, List<string> dddNineDigits, MonoBehaviour phoneInput)
	{
		bool valid = false;
		if (dddNineDigits != null && dddNineDigits.Count > 0)
		{
			if (!string.IsNullOrEmpty(ddd) && !string.IsNullOrEmpty(phone) && ddd.Length == 2 && (phone.Length == 8 || phone.Length == 9))
			{
				if (phone.Length == 8 && dddNineDigits.Contains(ddd))
				{
					valid = true;
					// The type comparison is exact, so a subclass of either type matches neither
					// branch and its text is left as it is.
					if (phoneInput.GetType() == typeof(UIInput))
					{
						UIInput input = (UIInput)phoneInput;
						input.value = "9" + input.value;
					}
					else if (phoneInput.GetType() == typeof(UILabel))
					{
						UILabel label = (UILabel)phoneInput;
						label.text = "9" + label.text;
					}
				}
				else if (phone.Length == 8 || (phone.Length == 9 && dddNineDigits.Contains(ddd)))
				{
					valid = true;
				}
			}
		}
		else if (ddd.Length == dddLength && phone.Length <= phoneLength)
		{
			valid = true;
		}
		Debug.Log("phone_digits: " + valid);
		if (!valid)
		{
			// Each failed check is reported to analytics before returning.
			AnalyticsManager.Instance.LogEvent("CF2_PHONE_INVALID_MSISDN", AnalyticsManager.TYPE_FLURRY);
		}
		Debug.Log("isValidMsisdn: " + valid);
		return valid;
	}
}
