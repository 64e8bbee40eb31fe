/*
 * Shows a yes/no question with a title and message from the caller; each button runs its optional
 * action and closes the popup. SetupPopup registers the handlers and Exit removes the same ones,
 * so a reused popup does not pile up handlers from earlier setups. For one flow template, the
 * button texts are upper-cased.
 */
using static Syvelix.BravaVo.SubscriptionAction;
using System;
using System.Collections;
using UnityEngine;

public class OptInPopup : AbstractPopup
{
	public Clickable _noButton;

	public Clickable _yesButton;

	public UILabel _title;

	public UILabel _message;

	public UILabel _yesLabel;

	public UILabel _noLabel;

	public SubscriptionPopupFlowTemplate _flowTemplate;

	/// <summary>
	/// Kept so Exit can unregister exactly the delegates SetupPopup added.
	/// </summary>
	private Action _noAction;

	private Action _yesAction;

	public override IEnumerator Init()
	{
		yield return null;
	}

	public void SetupPopup(string title, string message, Action yesAction, Action noAction)
	{
		_title.text = title;
		_message.text = message;
		_noAction = noAction;
		_yesAction = yesAction;
		// A null action is skipped, and the button then only closes the popup.
		if (_noAction != null)
		{
			_noButton.AddMethodToCallOnClick(_noAction);
		}
		_noButton.AddMethodToCallOnClick(Close);
		if (_yesAction != null)
		{
			_yesButton.AddMethodToCallOnClick(_yesAction);
		}
		_yesButton.AddMethodToCallOnClick(Close);
		_yesLabel.text = LocationProvider.Instance.GetString("Yes");
		_noLabel.text = LocationProvider.Instance.GetString("No");
		if (_flowTemplate == SubscriptionPopupFlowTemplate.Orange)
		{
			_yesLabel.text = _yesLabel.text.ToUpper();
			_noLabel.text = _noLabel.text.ToUpper();
		}
	}

	public override IEnumerator Exit()
	{
		if (_noAction != null)
		{
			_noButton.RemoveMethodToCallOnClick(_noAction);
		}
		_noButton.RemoveMethodToCallOnClick(Close);
		if (_yesAction != null)
		{
			_yesButton.RemoveMethodToCallOnClick(_yesAction);
		}
		_yesButton.RemoveMethodToCallOnClick(Close);
		yield return null;
	}
}
