using System;
using UnityEngine;

/// <summary>
/// On/off switch. Setting CurrentState only updates the graphics; a click flips the state first
/// and then notifies, so the listener reads the new state.
/// </summary>
public class ToggleButton : MonoBehaviour
{
	public GameObject _onGraphic;
	public GameObject _offGraphic;
	public Action _touchNotification;

	private bool _currentState;

	public bool CurrentState
	{
		get { return _currentState; }
		set
		{
			_currentState = value;
			if (_onGraphic != null)
				_onGraphic.SetActive(value);
			if (_offGraphic != null)
				_offGraphic.SetActive(!value);
		}
	}

	private void OnClick()
	{
		CurrentState = !CurrentState;
		_touchNotification.Fire();
	}
}
