/*
 * Back button that, on click, plays the select sound and calls TouchNotification. With no listener
 * assigned, a click does nothing, not even the sound.
 */
using UnityEngine;
using System;

public class PromocodeScreenBackButton : MonoBehaviour
{
	#region Public Members

	public Action				TouchNotification;

	#endregion //Public Members

	#region Private Methods

	private void OnClick()
	{
		if(TouchNotification != null)
		{
			if(AudioManager.Instance != null)
				AudioManager.Instance.Play("Select");
			TouchNotification();
		}
	}

	#endregion //Private Methods
}
