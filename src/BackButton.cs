using System;
using UnityEngine;

/// <summary>
/// On-screen back button; the screen that owns it adds its handler to TouchNotification.
/// </summary>
public class BackButton : MonoBehaviour
{
	public Action TouchNotification;

	private void OnClick()
	{
		TouchNotification.Fire();
	}
}
