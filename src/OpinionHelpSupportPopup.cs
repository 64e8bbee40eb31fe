/*
 * Shows a panel with an opinion option and a help option. A small state machine stepped in
 * LateUpdate runs it: FadeIn raises the panel alpha along a curve, WaitInput passes the escape
 * button to CloseFadingOut, and FadeOut lowers the alpha and then closes. Awake makes the panel
 * invisible, so a caller must switch the state to FadeIn for it to appear. The close button fades
 * out; the opinion option opens the feedback screen, fires the close callback and closes without
 * fading; the help option opens a web page and leaves the popup open.
 */
using static Syvelix.BravaVo.SubscriptionAction;
using System;
using System.Collections;
using UnityEngine;

public class OpinionHelpSupportPopup : AbstractPopup
{
	public enum ScreenState
	{
		FadeIn,
		FadeOut,
		WaitInput,
		None
	}

	public Clickable _opinionButton;

	public Clickable _helpSupportButton;

	public Clickable _closeButton;

	public UILabel _buttonOpinionText;

	public UILabel _opinionDescriptionText;

	public UILabel _buttonHelpSupportText;

	public UILabel _helpSupportDescriptionText;

	private ScreenState _state = ScreenState.None;

	private Action _closeCallback;

	public UIPanel _panel;

	private float _currentTime;

	public float _fadeInTime;

	public AnimationCurve _fadeInCurve;

	public float _fadeOutTime;

	public AnimationCurve _fadeOutCurve;

	private void Awake()
	{
		_panel.alpha = 0f;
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
	/// Switching is accepted only from None or WaitInput, so a running fade cannot be cut short or
	/// restarted; the return value reports whether the switch happened.
	/// </summary>
	public bool ChangeState(ScreenState state)
	{
		if (_state == ScreenState.None || _state == ScreenState.WaitInput)
		{
			_state = state;
			_currentTime = 0f;
			return true;
		}
		return false;
	}

	private void LateUpdate()
	{
		switch (_state)
		{
		case ScreenState.FadeIn:
			FadeIn();
			break;
		case ScreenState.FadeOut:
			FadeOut();
			break;
		case ScreenState.WaitInput:
			UpdateEscapeButton(CloseFadingOut);
			break;
		}
	}

	private void FadeIn()
	{
		// The time check comes before the division below, so a fade time of zero finishes on the
		// first frame instead of dividing by zero. Example: with a 0.5 s fade, after 0.25 s the
		// alpha is the curve's value at 0.5.
		if (_currentTime >= _fadeInTime)
		{
			_panel.alpha = 1f;
			_state = ScreenState.WaitInput;
			return;
		}
		_currentTime += Time.deltaTime;
		float t = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
		_panel.alpha = Mathf.Lerp(0f, 1f, t);
	}

	private void FadeOut()
	{
		if (_currentTime >= _fadeOutTime)
		{
			// The state becomes None before closing, so LateUpdate stops stepping the fade.
			_state = ScreenState.None;
			Close();
			return;
		}
		_currentTime += Time.deltaTime;
		float t = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
		_panel.alpha = Mathf.Lerp(1f, 0f, t);
	}

	private void CloseSuccessPopup()
	{
		_closeCallback.Fire();
		Close();
	}

	private void CloseFadingOut()
	{
		ChangeState(ScreenState.FadeOut);
	}

	private void CloseButtonClick()
	{
		LogFeatureHit("CloseButton", FeatureBase.ContextState.Support);
		CloseFadingOut();
	}

	public void SetupPopup(Action closeCallback = null)
	{
		_closeButton.AddMethodToCallOnClick(CloseButtonClick);
		_buttonOpinionText.text = LocationProvider.Instance.GetString("OpinionButton");
		_buttonHelpSupportText.text = LocationProvider.Instance.GetString("HelpSupportButton");
		_opinionDescriptionText.text = LocationProvider.Instance.GetString("OpinionDescription");
		_helpSupportDescriptionText.text = LocationProvider.Instance.GetString("HelpSuportDescription");
		_closeCallback = closeCallback;
		_opinionButton.AddMethodToCallOnClick(OpenOpinionScreen);
		_helpSupportButton.AddMethodToCallOnClick(OpenHelpSupportScreen);
	}

	private void OpenOpinionScreen()
	{
		LogFeatureHit("OpinionScreenButton", FeatureBase.ContextState.Support);
		WindowsManager.Instance.ShowFeedbackScreen();
		CloseSuccessPopup();
	}

	private void OpenHelpSupportScreen()
	{
		LogFeatureHit("HelpSupportButton", FeatureBase.ContextState.Support);
		// The page depends on the content location code: one page for "BR", a general one
		// otherwise.
		if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("BR"))
		{
			Application.OpenURL("http://support.vendor.example/hc/pt-br");
		}
		else
		{
			Application.OpenURL("http://support.vendor.example/hc/");
		}
	}
}
