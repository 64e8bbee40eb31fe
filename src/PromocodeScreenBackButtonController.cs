/*
 * Wraps the promo screen's back button. It relays the button's touch to its own TouchNotification
 * and sets the panel alpha during fades. Awake hides the panel and wires the button, and
 * PromocodeScreen then feeds FadeIn or FadeOut with curve percents each frame.
 */
using UnityEngine;
using System;

public class PromocodeScreenBackButtonController : MonoBehaviour
{
	#region Public Members
	
	public Action				TouchNotification;
	public UIPanel				_panel;
	public PromocodeScreenBackButton	_button;
	
	#endregion //Public Members
	
	#region Private Members

	/// <summary>
	/// Full-visibility alpha that the fade percents scale.
	/// </summary>
	private float				_alpha = 1.0f;
	
	#endregion //Private Members

	#region MonoBehaviour Methods
	
	private void Awake()
	{
		SetAlpha(0.0f);
		_button = _button.GetComponent<PromocodeScreenBackButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	#endregion //MonoBehaviour Methods
	
	#region Private Methods

	private void TouchNotificationHandler()
	{
		if(TouchNotification != null)
			TouchNotification();
	}
	
	#endregion //Private Methods

	#region Called Methods

	public void FadeIn(float percent)
	{
		// Alpha rises with percent; 0.4 gives 0.4.
		_panel.alpha	= (_alpha - 0) * percent + 0;
	}
	
	public void FadeOut(float percent)
	{
		// Alpha falls as percent rises; 0.4 gives 0.6, and 1 gives 0.
		_panel.alpha	= (_alpha - 0) * -1 * percent + _alpha;
	}

	public void SetAlpha(float alpha)
	{
		_panel.alpha	= alpha;
	}
	
	#endregion //Called Methods
}
