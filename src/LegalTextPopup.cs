using System;
using System.Collections;

/// <summary>
/// Long text popup; each prefab (terms, Fortumo FR info service and cancel info, data use) names
/// its own text keys. Information mode closes by button, Escape or a tap outside; confirmation
/// mode closes by agree or disagree (Escape counts as disagree), then runs that callback.
/// </summary>
public class LegalTextPopup : AbstractPopup
{
	public string _titleKey = "SettingsMenuItemTermsAndConditions";

	public string _textKey = "TermsAndConditionsText";

	public UILabel _title;

	public UILabel _text;

	public Clickable _closeButton;

	public Clickable _agreeButton;

	public Clickable _disagreeButton;

	public UILabel _agreeLabel;

	public UILabel _disagreeLabel;

	private Action _agreeAction;

	private Action _disagreeAction;

	private bool _confirmation;

	public void SetupPopup()
	{
		SetupTexts();
		_agreeButton.gameObject.SetActive(false);
		_disagreeButton.gameObject.SetActive(false);
		_closeButton.gameObject.SetActive(true);
		_closeButton.AddMethodToCallOnClick(Close);
		_wrapper.CloseWhenClickOutside = Close;
	}

	public void SetupPopup(Action agreeCallback, Action disagreeCallback)
	{
		SetupTexts();
		_confirmation = true;
		_agreeAction = agreeCallback;
		_disagreeAction = disagreeCallback;
		_closeButton.gameObject.SetActive(false);
		_agreeButton.gameObject.SetActive(true);
		_disagreeButton.gameObject.SetActive(true);
		_agreeLabel.text = LocationProvider.Instance.GetString("Agree");
		_disagreeLabel.text = LocationProvider.Instance.GetString("Disagree");
		_agreeButton.AddMethodToCallOnClick(Agree);
		_disagreeButton.AddMethodToCallOnClick(Disagree);
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	/// <summary>
	/// Removes the handlers, so a second tap while closing does nothing.
	/// </summary>
	public override IEnumerator Exit()
	{
		_closeButton.RemoveMethodToCallOnClick(Close);
		_agreeButton.RemoveMethodToCallOnClick(Agree);
		_disagreeButton.RemoveMethodToCallOnClick(Disagree);
		yield return null;
	}

	private void LateUpdate()
	{
		UpdateEscapeButton(_confirmation ? (Action)Disagree : Close);
	}

	private void SetupTexts()
	{
		_title.text = LocationProvider.Instance.GetString(_titleKey);
		_text.text = LocationProvider.Instance.GetString(_textKey);
	}

	protected virtual void Agree()
	{
		Close();
		_agreeAction.Fire();
	}

	private void Disagree()
	{
		Close();
		_disagreeAction.Fire();
	}
}
