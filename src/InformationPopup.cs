using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Message toast with an optional button; it closes when its time is up or the button is pressed,
/// and the button's callback runs after closing.
/// </summary>
public class InformationPopup : AbstractPopup
{
	public UILabel _message;

	public Clickable _button;

	public UILabel _buttonLabel;

	private Action _buttonCallback;

	private bool _closed;

	/// <summary>
	/// An empty buttonText hides the button.
	/// </summary>
	public void SetupPopup(string message, string buttonText, Action callback)
	{
		_message.text = message;
		_buttonCallback = callback;
		bool hasButton = !string.IsNullOrEmpty(buttonText);
		_button.gameObject.SetActive(hasButton);
		if (hasButton)
		{
			_buttonLabel.text = buttonText;
			_button.AddMethodToCallOnClick(ButtonHandler);
		}
	}

	public void SetTimer(float seconds)
	{
		StartCoroutine(CloseAfter(seconds));
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}

	private IEnumerator CloseAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Hide();
	}

	private void ButtonHandler()
	{
		if (Hide())
		{
			_buttonCallback.Fire();
		}
	}

	private bool Hide()
	{
		if (_closed)
		{
			return false;
		}
		_closed = true;
		Close();
		return true;
	}
}
