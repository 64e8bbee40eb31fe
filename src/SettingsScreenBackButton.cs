/*
 * Settings back button that, on click, plays the select sound and calls TouchNotification. Other
 * rows call that callback directly, which skips the sound.
 */
using UnityEngine;
using System;

public class SettingsScreenBackButton : MonoBehaviour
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
