using System;
using UnityEngine;

/// <summary>
/// Data-use text. With callbacks it asks for consent, and agreeing stores it for the location
/// (the keys DataUseHelper reads); without callbacks it is read-only.
/// </summary>
public class DataUseTextPopup : LegalTextPopup
{
	private DataUseHelper.DataUseLocation _location;

	public void SetupPopup(Action agreeCallback, Action disagreeCallback, DataUseHelper.DataUseLocation location)
	{
		_location = location;
		if (agreeCallback == null && disagreeCallback == null)
		{
			SetupPopup();
		}
		else
		{
			SetupPopup(agreeCallback, disagreeCallback);
		}
	}

	protected override void Agree()
	{
		PlayerPrefs.SetInt(_location == DataUseHelper.DataUseLocation.Intro ? "DataUseTextAgreedIntro" : "DataUseTextAgreed", 1);
		PlayerPrefs.Save();
		base.Agree();
	}
}
