/*
 * Holds the settings back button and its sprite. SetTouchNotification replaces whatever callback
 * the button had, and SetAlpha sets only the sprite's alpha.
 */
using UnityEngine;
using System;

public class SettingsScreenBackButtonController : MonoBehaviour
{
	#region Public Members
	
	public UISprite				_sprite;
	public Action				TouchNotification;
	public SettingsScreenBackButton	_button;

	#endregion //Public Members
	
	#region MonoBehaviour Methods
	
	private void Awake()
	{
		// Resolves the SettingsScreenBackButton on the assigned object's own GameObject.
		_button 					= _button.GetComponent<SettingsScreenBackButton>();
	}

	#endregion //MonoBehaviour Methods
	
	#region Called Methods

	public void SetTouchNotification(Action touchNotification)
	{
		_button.TouchNotification	 = touchNotification;
	}

	public void SetAlpha(float alpha)
	{
		_sprite.alpha = alpha;
	}
	#endregion //Called Methods
}
