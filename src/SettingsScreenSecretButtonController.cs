/*
 * Detects a hidden tap sequence in the bottom corners of the screen. Each mouse release in the
 * bottom-right or bottom-left corner counts as Right or Left and is checked against
 * _predefinedPressSequence; a release anywhere else restarts it. Completing the whole sequence
 * fires OnPressSequenceCompleted and restarts counting.
 */
using UnityEngine;
using System;

public class SettingsScreenSecretButtonController : MonoBehaviour
{
	#region Public Members
	public Action				OnPressSequenceCompleted;
	public PressPosition[]		_predefinedPressSequence;

	#endregion //Public Members
	
	#region Private Members
	/// <summary>
	/// Index in _predefinedPressSequence of the next expected press.
	/// </summary>
	private int				_pressCount;
	#endregion //Private Members
	
	#region MonoBehaviour Methods
	
	public void		Update()
	{
		// Integer division sets the zones. With a width of 1080 and a height of 1920, releases
		// with x above 864 and y below 480 count as Right, and x below 216 counts as Left; the y
		// origin is the screen bottom.
		if (Input.GetMouseButtonUp(0) && ((Input.mousePosition.x > (Screen.width/5) * 4) && Input.mousePosition.y < Screen.height/4))
		{
			ButtonRightPressed();
		} else if (Input.GetMouseButtonUp(0) && ((Input.mousePosition.x < (Screen.width/5)) && Input.mousePosition.y < Screen.height/4))
		{
			ButtonLeftPressed();
		}
		else if (Input.GetMouseButtonUp(0))
		{
			ButtonResetPressed();
		}
	}

	#endregion //MonoBehaviour Methods
	
	#region Called Methods

	public void 	ButtonLeftPressed()
	{
		VerifyPressSequence(PressPosition.Left);
	}	
	
	public void	ButtonRightPressed()
	{
		VerifyPressSequence(PressPosition.Right);
	}
	
	public void ButtonResetPressed()
	{
		_pressCount = 0;
	}

	private void VerifyPressSequence(PressPosition position)
	{
		// A wrong press resets the count inside IsCurrentPressValid and is not retried as a first
		// press. With sequence [Left, Left, Right], pressing Left, Left, Left leaves the count at
		// 0.
		if (IsCurrentPressValid(position, _pressCount))
		{
			// The sequence needs at least one entry, since IsCurrentPressValid indexes it
			// directly. On the last entry the callback fires and counting restarts.
			if (_pressCount >= _predefinedPressSequence.Length - 1 )
			{
				if (OnPressSequenceCompleted != null)
					OnPressSequenceCompleted();
				_pressCount = 0;
			}
			else
			{
				_pressCount++;
				return;
			}
		}
	}
	private bool IsCurrentPressValid(PressPosition position, int index)
	{	
			// Besides returning the result, a mismatch resets _pressCount to 0.
			if (position == _predefinedPressSequence[index])
					return true;
			
			_pressCount = 0;
			return false;
		
	}
	#endregion //Called Methods

	public enum PressPosition
	{
		Left,
		Right
	}
}
