/*
 * Fills the title, message and button labels and registers OkHandler, which Exit unregisters; the
 * shorter overload labels the button with the localized "OK" text.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Title, message and one button; the button or Escape closes the popup, then runs the action.
/// </summary>
public class MessagePopup : AbstractPopup
{
	public Clickable _okButton;

	public UILabel _title;

	public UILabel _message;

	public UILabel _buttonLabel;

	private Action _okAction;

	public void SetupPopup(string title, string message, Action okAction)
	{
		SetupPopup(title, message, LocationProvider.Instance.GetString("OK"), okAction);
	}

	public void SetupPopup(string title, string message, string buttonText, Action okAction)
	{
		_title.text = title;
		_message.text = message;
		_buttonLabel.text = buttonText;
		_okAction = okAction;
		_okButton.AddMethodToCallOnClick(OkHandler);
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		_okButton.RemoveMethodToCallOnClick(OkHandler);
		yield return null;
	}

	private void LateUpdate()
	{
		// Checked every frame while the popup is open, so Escape takes the same path as the
		// button.
		UpdateEscapeButton(OkHandler);
	}

	private void OkHandler()
	{
		Close();
		// Runs only after Close has been called; a null action does nothing.
		_okAction.Fire();
	}
}
