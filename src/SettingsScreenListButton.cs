/*
 * List button used by settings rows. Each row assigns TouchNotification in Awake; a click plays
 * the select sound and calls it, or does nothing if unset.
 */
using UnityEngine;
using System;

public class SettingsScreenListButton : MonoBehaviour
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
