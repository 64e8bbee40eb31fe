/*
 * Reports a numeric value to subscribers of InputAction when pressed and shows a pressed look.
 * Releasing the press does not restore the normal look; Reset does that after a 0.15 second delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class ParentalButton : MonoBehaviour
{
	public UILabel _buttonLabel;

	public Color _normalLabelColor;

	public Color _pressedLabelColor;

	public UISprite _normal;

	public UISprite _pressed;

	public int _input;

	private bool _isPressed;

	private Action<int> _inputAction;

	/// <summary>
	/// Explicit accessors wrap the private delegate that OnPress invokes; with no subscribers, a
	/// press only changes the look.
	/// </summary>
	public event Action<int> InputAction
	{
		add
		{
			_inputAction += value;
		}
		remove
		{
			_inputAction -= value;
		}
	}

	private void OnEnable()
	{
		_normal.gameObject.SetActive(true);
		_pressed.gameObject.SetActive(false);
		_buttonLabel.color = _normalLabelColor;
	}

	private void OnPress(bool isPressed)
	{
		_isPressed = isPressed;
		if (_isPressed)
		{
			_normal.gameObject.SetActive(false);
			_pressed.gameObject.SetActive(true);
			_buttonLabel.color = _pressedLabelColor;
			if (_inputAction != null)
			{
				_inputAction(_input);
			}
		}
	}

	public void Reset()
	{
		StartCoroutine(ResetAsync());
	}

	private IEnumerator ResetAsync()
	{
		yield return new WaitForSeconds(0.15f);
		_normal.gameObject.SetActive(true);
		_pressed.gameObject.SetActive(false);
		_buttonLabel.color = _normalLabelColor;
	}
}
