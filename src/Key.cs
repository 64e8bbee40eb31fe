/*
 * Drives one key of an on-screen keypad. A press swaps sprites and label color and types the key's
 * character into the prefix and phone labels, or into the PIN label; an empty _input acts as
 * backspace. Holding backspace repeats deletion from Update after a delay. The placeholder hint is
 * hidden when the first character enters an empty first field and shown again when that field
 * empties. PhoneInputResizer sets the two length limits through the write-only properties.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
	public enum KeyboardMode
	{
		Phone,
		PinCode
	}

	public KeyboardMode _keyboardMode;

	public UIPanel _panel;

	public UILabel _buttonLabel;

	public Color _normalLabelColor;

	public Color _pressedLabelColor;

	public UISprite _normal;

	public UISprite _pressed;

	/// <summary>
	/// Character this key adds; an empty string makes the key a backspace.
	/// </summary>
	public string _input;

	public UILabel _hint;

	public UILabel _ddd;

	public UILabel _phone;

	public UILabel _pinCode;

	private bool _isPressed;

	private float _time;

	private float _speedCounter;

	/// <summary>
	/// Seconds backspace must be held before repeating, followed by the seconds between repeated
	/// deletions.
	/// </summary>
	private float _startTime = 0.5f;

	private float _speed = 0.25f;

	/// <summary>
	/// Defaults until the write-only properties set them; a prefix length of zero means the number
	/// has no prefix field.
	/// </summary>
	private int _dddLength = 2;

	private int _phoneLength = 10;

	public int DddLenght
	{
		set
		{
			_dddLength = value;
		}
	}

	public int PhoneLength
	{
		set
		{
			_phoneLength = value;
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
			_time = 0f;
			// Starting the counter at the repeat interval lets the first repeat fire as soon as
			// the hold delay has passed.
			_speedCounter = _speed;
			_normal.gameObject.SetActive(false);
			_pressed.gameObject.SetActive(true);
			_buttonLabel.color = _pressedLabelColor;
			Type();
		}
		else
		{
			_normal.gameObject.SetActive(true);
			_pressed.gameObject.SetActive(false);
			_buttonLabel.color = _normalLabelColor;
		}
	}

	private void Type()
	{
		if (_keyboardMode == KeyboardMode.Phone)
		{
			string ddd = _ddd.text;
			string phone = _phone.text;
			bool hasDdd = _dddLength > 0;
			// A character typed into an empty first field hides the hint; the first field is the
			// prefix when one is used, otherwise the phone.
			if (_input != string.Empty && ((hasDdd && ddd.Length == 0) || (!hasDdd && phone.Length == 0)))
			{
				_hint.gameObject.SetActive(false);
			}
			// Typing fills the prefix until it reaches its length, then moves to the phone.
			// Example with lengths 2 and 10: typing 1, 1, 9 gives prefix "11" and phone "9".
			if (hasDdd && ddd.Length < _dddLength)
			{
				if (_input == string.Empty && ddd.Length > 0)
				{
					_ddd.text = _ddd.text.Substring(0, ddd.Length - 1);
				}
				else if (_input != string.Empty)
				{
					_ddd.text += _input;
				}
			}
			else if (phone.Length < _phoneLength)
			{
				// Backspace on an empty phone deletes from the prefix instead, moving back across
				// fields.
				if (_input == string.Empty && phone.Length == 0 && hasDdd)
				{
					_ddd.text = _ddd.text.Substring(0, ddd.Length - 1);
				}
				else if (_input == string.Empty && phone.Length > 0)
				{
					_phone.text = _phone.text.Substring(0, phone.Length - 1);
				}
				else if (_input != string.Empty)
				{
					_phone.text += _input;
				}
			}
			else if (phone.Length == _phoneLength && _input == string.Empty)
			{
				_phone.text = _phone.text.Substring(0, phone.Length - 1);
			}
			ddd = _ddd.text;
			phone = _phone.text;
			if ((hasDdd && ddd.Length == 0) || (!hasDdd && phone.Length == 0))
			{
				_hint.gameObject.SetActive(true);
				_panel.Refresh();
			}
			return;
		}
		string pinCode = _pinCode.text;
		if (_input != string.Empty && pinCode.Length == 0)
		{
			_hint.gameObject.SetActive(false);
		}
		if (_input == string.Empty && pinCode.Length > 0)
		{
			_pinCode.text = _pinCode.text.Substring(0, pinCode.Length - 1);
		}
		else if (_input != string.Empty && pinCode.Length < 4)
		{
			_pinCode.text += _input;
		}
		pinCode = _pinCode.text;
		if (pinCode.Length == 0)
		{
			_hint.gameObject.SetActive(true);
			_panel.Refresh();
		}
	}

	private void Update()
	{
		// Only a held backspace repeats; digit keys type once per press.
		if (!_isPressed || !(_input == string.Empty))
		{
			return;
		}
		if (_keyboardMode == KeyboardMode.Phone)
		{
			string ddd = _ddd.text;
			string phone = _phone.text;
			// Repeats while either field holds a digit (the prefix is empty when its length is zero).
			if (ddd.Length > 0 || phone.Length > 0)
			{
				// With the defaults, holding from time 0 deletes once on press, again at about 0.5
				// s, then about every 0.25 s, while either field still holds a digit.
				if (_time >= _startTime && _speedCounter >= _speed)
				{
					_speedCounter = 0f;
					// Deletes from the phone first and reaches the prefix only once the phone is
					// empty.
					if (phone.Length > 0)
					{
						_phone.text = _phone.text.Substring(0, _phone.text.Length - 1);
					}
					else
					{
						_ddd.text = _ddd.text.Substring(0, _ddd.text.Length - 1);
					}
					// The hint returns once the first field in use is empty.
					string firstField = _dddLength > 0 ? _ddd.text : _phone.text;
					if (firstField.Length == 0)
					{
						_hint.gameObject.SetActive(true);
						_panel.Refresh();
					}
				}
				_time += Time.deltaTime;
				_speedCounter += Time.deltaTime;
			}
			return;
		}
		string pinCode = _pinCode.text;
		if (pinCode.Length > 0)
		{
			if (_time >= _startTime && _speedCounter >= _speed)
			{
				_speedCounter = 0f;
				_pinCode.text = _pinCode.text.Substring(0, _pinCode.text.Length - 1);
				pinCode = _pinCode.text;
				if (pinCode.Length == 0)
				{
					_hint.gameObject.SetActive(true);
					_panel.Refresh();
				}
			}
			_time += Time.deltaTime;
			_speedCounter += Time.deltaTime;
		}
	}
}
