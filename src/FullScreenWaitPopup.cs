using System;
using System.Collections;

/// <summary>
/// Blocking wait over the whole screen. Hide, or Escape, closes it once and then runs the callback
/// given to Show.
/// </summary>
public class FullScreenWaitPopup : AbstractPopup
{
	private Action _onClose;

	private bool _hidden;

	public void Show(Action onClose)
	{
		_onClose = onClose;
	}

	public void Hide()
	{
		if (_hidden)
		{
			return;
		}
		_hidden = true;
		Close();
		_onClose.Fire();
	}

	public override IEnumerator Init()
	{
		yield return null;
	}

	public override IEnumerator Exit()
	{
		yield return null;
	}

	private void LateUpdate()
	{
		UpdateEscapeButton(Hide);
	}
}
