using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Opinion screen: asks the parent to rate the app in the store. Fades in, waits for input, fades
/// out and closes; close button, Escape or a tap outside close it.
/// </summary>
public class FeedbackScreen : AbstractPopup
{
	public enum ScreenState
	{
		FadeIn,
		FadeOut,
		WaitInput,
		None
	}

	public Clickable _rateButton;

	public Clickable _closeButton;

	public UILabel _title;

	public UILabel _message;

	public UILabel _rateButtonLabel;

	public UIPanel _panel;

	public float _fadeInTime;

	public AnimationCurve _fadeInCurve;

	public float _fadeOutTime;

	public AnimationCurve _fadeOutCurve;

	private ScreenState _state = ScreenState.None;

	private float _currentTime;

	private void Awake()
	{
		_panel.alpha = 0f;
		_title.text = LocationProvider.Instance.GetString("OpinionButton");
		_message.text = LocationProvider.Instance.GetString("OpinionDescription");
		_rateButtonLabel.text = LocationProvider.Instance.GetString("SettingsMenuItemQualification");
		_rateButton.AddMethodToCallOnClick(RateApp);
		_closeButton.AddMethodToCallOnClick(CloseFadingOut);
	}

	public override IEnumerator Init()
	{
		_wrapper.CloseWhenClickOutside = CloseFadingOut;
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}

	/// <summary>
	/// Accepted only from None or WaitInput, so a running fade is not interrupted.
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
			Fade(0f, 1f, _fadeInTime, _fadeInCurve, ScreenState.WaitInput);
			break;
		case ScreenState.FadeOut:
			Fade(1f, 0f, _fadeOutTime, _fadeOutCurve, ScreenState.None);
			break;
		case ScreenState.WaitInput:
			UpdateEscapeButton(CloseFadingOut);
			break;
		}
	}

	/// <summary>
	/// A zero time ends the fade on its first frame; the fade out then closes the screen.
	/// </summary>
	private void Fade(float from, float to, float time, AnimationCurve curve, ScreenState next)
	{
		if (_currentTime >= time)
		{
			_panel.alpha = to;
			_state = next;
			if (next == ScreenState.None)
			{
				Close();
			}
			return;
		}
		_currentTime += Time.deltaTime;
		_panel.alpha = Mathf.Lerp(from, to, curve.Evaluate(_currentTime / time));
	}

	private void CloseFadingOut()
	{
		ChangeState(ScreenState.FadeOut);
	}

	/// <summary>
	/// Opens the store page through the Android activity, as the settings rating row does.
	/// </summary>
	private void RateApp()
	{
		LogFeatureHit("RateButton", FeatureBase.ContextState.Support);
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call("rateApp");
		}
		CloseFadingOut();
	}
}
