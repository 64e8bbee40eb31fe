/*
 * Forwards a click to the TouchNotification handler, playing the select sound first, and does
 * nothing when no handler is set.
 */
using System;
using UnityEngine;

public class AlertButton : MonoBehaviour
{
    public Action TouchNotification;

    private void OnClick()
    {
        if(TouchNotification != null)
        {
            if(AudioManager.Instance != null)
                AudioManager.Instance.Play("Select", false);

            TouchNotification();
        }
    }
}
