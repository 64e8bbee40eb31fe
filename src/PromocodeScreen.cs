/*
 * Promo code popup driven by a small fade state machine. Awake hides the title and divisor, wires
 * the back button to start the fade-out and the redeem item to RedeemCodeHandler. Each LateUpdate
 * runs one step of FadeIn or FadeOut, or handles escape while waiting for input. The fade-in
 * starts only through the public ChangeState, and the fade-out ends in Close().
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PromocodeScreen : AbstractPopup
{
	#region Public Members
	
	#endregion //Public Members
	
	#region Private Members

	private const float		_defaultAlpha = 1.0f;
	/// <summary>
	/// Seconds elapsed in the current fade; ChangeState resets it to 0.
	/// </summary>
	private float				_currentTime;
	public float				_fadeInTime;
	public AnimationCurve		_fadeInCurve;
	public float				_fadeOutTime;
	public AnimationCurve		_fadeOutCurve;

	public PromocodeScreenBackButtonController	_backButtonController;
	public PromocodeScreenContentController	_contentController;
	public UILabel				_titleLabel;
	public UISprite				_divisor;

	public ListItemPromocode			_promocodeItem;
	public ListItemRedeemCode			_redeemCodeItem;

	/// <summary>
	/// Starts as None, in which LateUpdate does nothing, not even escape handling, until
	/// ChangeState is called.
	/// </summary>
	private ScreenState			_state = ScreenState.None;

	#endregion //Private Members

	#region MonoBehaviour Methods

	private void Awake()
	{
		_backButtonController 	= _backButtonController.GetComponent<PromocodeScreenBackButtonController>();
		_backButtonController.TouchNotification = CloseSettingsHandler;
		_contentController	 	= _contentController.GetComponent<PromocodeScreenContentController>();

		_titleLabel.alpha		= 0.0f;
		_divisor.alpha			= 0.0f;

		if(LocationProvider.Instance != null)
			_titleLabel.text = LocationProvider.Instance.GetString("PromocodeMenuTitle");


		_redeemCodeItem.TouchNotification = RedeemCodeHandler;
	}

	private void LateUpdate()
	{
		switch(_state)
		{
			case ScreenState.FadeIn:		FadeIn();		break;
			case ScreenState.FadeOut:		FadeOut();		break;
			case ScreenState.WaitInput:	UpdateEscapeButton(CloseSettingsHandler); break;
		}
	}

	#endregion //MonoBehaviour Methods

	#region Called Methods

	#endregion //Called Methods

	#region IScreen implementation
	
	public override IEnumerator Init ()
	{
		
		yield return null;
	}
	
	public override IEnumerator Exit ()
	{
		
		yield return null;
	}
	
	#endregion //IScreen implementation

	#region Private Methods

	private void CloseSettingsHandler()
	{
		ChangeState(ScreenState.FadeOut);
	}

	private void RedeemCodeHandler()
	{
		// Invalid or missing codes get a one-button alert. Otherwise a loading popup is shown and
		// the dashed, uppercased text is sent for redemption.
		if(!_promocodeItem.IsValidCode() || !_promocodeItem.HasCode())
		{
			WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeInvalidCodeTitle", "PromocodeInvalidCodeMsg", "OK");
		}
		else
		{
			WindowsManager.Instance.ShowLoadingPopup();
			PromocodeUtils.RedeemCode(_promocodeItem.GetCodeText());
		}
	}

	#endregion //Private Methods

	#region Called Methods

	/// <summary>
	/// Transitions are accepted only from None or WaitInput. During a fade the call returns false
	/// and is ignored, so pressing back mid fade-in does nothing.
	/// </summary>
	public bool ChangeState(ScreenState state)
	{
		if(_state == ScreenState.None || _state == ScreenState.WaitInput)
		{
			_state = state;
			
			_currentTime = 0.0f;
			
			return true;
		}
		
		return false;
	}

	#endregion //Called Methods

	private void FadeIn()
	{
		// Switches state on the frame after the elapsed time reaches _fadeInTime, so the last
		// evaluated ratio may be a little above 1.
		if(_currentTime >= _fadeInTime)
		{
			_state 				= ScreenState.WaitInput;
		}
		else
		{
			_currentTime		+= Time.deltaTime;
			
			// With _fadeInTime 0, the first step moves straight to WaitInput without setting any
			// alpha, so the title and divisor stay at 0.
			float percent 		= _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
			
			_backButtonController.FadeIn(percent);
			_contentController.	FadeIn(percent);

			// Linear map from 0 to full alpha; a curve value of 0.25 gives alpha 0.25.
			_titleLabel.alpha	= (_defaultAlpha - 0.0f) * percent + 0.0f;
			_divisor.alpha 		= (_defaultAlpha - 0.0f) * percent + 0.0f;
		}
	}
	
	private void FadeOut()
	{
		if(_currentTime >= _fadeOutTime)
		{
			// Returns to None before Close so no further fade steps run.
			_state 				= ScreenState.None;
			
			Close();
		}
		else
		{
			_currentTime		+= Time.deltaTime;
			
			float percent 		= _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
			
			_backButtonController.FadeOut(percent);
			_contentController.FadeOut(percent);

			// Computes 1 minus percent; a curve value of 0.25 gives 0.75, and 1 gives 0.
			_titleLabel.alpha	= (_defaultAlpha - 0.0f) * -1 * percent + _defaultAlpha;
			_divisor.alpha 		= (_defaultAlpha - 0.0f) * -1 * percent + _defaultAlpha;
		}
	}

	public enum ScreenState
	{
		FadeIn,
		FadeOut,
		WaitInput,
		None
	}
}
