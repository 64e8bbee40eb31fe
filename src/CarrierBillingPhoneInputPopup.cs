using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the carrier billing phone entry popups; the flows drive them through these members.
/// </summary>
public abstract class CarrierBillingPhoneInputPopup : AbstractPopup
{
	protected abstract void Submit();

	public abstract void StartCountdown();

	public abstract string GetDDD();

	public abstract string GetPhone();

	protected abstract void OnInvalidPhone();

	public abstract void OnError(string errorMessage);

	/// <summary>
	/// With a nine-digit prefix list, needs a 2-character prefix and 8 or 9 digits; an 8-digit
	/// number under a listed prefix gets a leading "9" written into phoneInput (a UIInput or a
	/// UILabel). Without a list, prefix and number together must have 10 or 11 characters.
	/// </summary>
	protected bool IsValidMsisdn(string ddd, string phone, List<string> dddNineDigits, MonoBehaviour phoneInput)
	{
		ddd = ddd ?? string.Empty;
		phone = phone ?? string.Empty;
		bool valid = false;
		if (dddNineDigits != null && dddNineDigits.Count > 0)
		{
			if (ddd.Length == 2 && (phone.Length == 8 || phone.Length == 9))
			{
				if (phone.Length == 8 && dddNineDigits.Contains(ddd))
				{
					valid = true;
					UIInput input = phoneInput as UIInput;
					UILabel label = phoneInput as UILabel;
					if (input != null)
					{
						input.value = "9" + input.value;
					}
					else if (label != null)
					{
						label.text = "9" + label.text;
					}
				}
				else
				{
					valid = phone.Length == 8 || dddNineDigits.Contains(ddd);
				}
			}
		}
		else
		{
			int length = ddd.Length + phone.Length;
			valid = phone.Length > 0 && (length == 10 || length == 11);
		}
		Debug.Log("isValidMsisdn: " + valid);
		if (!valid)
		{
			AnalyticsManager.Instance.LogEvent("CF2_PHONE_INVALID_MSISDN", AnalyticsManager.TYPE_FLURRY);
		}
		return valid;
	}
}
