/*
 * Base for popups. Open stores the wrapper and the close callback, then runs the subclass's Init
 * coroutine. Close notifies the callback, waits for the subclass's Exit coroutine and then
 * destroys the wrapper's GameObject. Subclasses call UpdateEscapeButton each frame so that Escape
 * closes the popup.
 */
using System;
using UnityEngine;

public abstract class AbstractPopup : FeatureBase
{
    // Events
    private Action<WindowWrapper> ClosePopup;

    // Members
    protected WindowWrapper _wrapper;
    private bool _isClosing;

    public void Open(Action<WindowWrapper> closePopup, WindowWrapper wrapper)
    {
        _wrapper = wrapper;

        ClosePopup = closePopup;

        StartCoroutine(Init());
    }

    private System.Collections.IEnumerator Destroy()
    {
        // The close callback fires before Exit plays, so listeners hear of the close at its start,
        // while the wrapper still exists.
        if(ClosePopup != null)
            ClosePopup(_wrapper);
        
        yield return StartCoroutine(Exit());

        if(_wrapper != null)
            Destroy(_wrapper.gameObject);
    }

    public void Close()
    {
        StartCoroutine(Destroy());
    }

    protected void UpdateEscapeButton(Action OnClose = null)
    {
        if (enabled)
        {
            if (!_isClosing)
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    // Latched so that one Escape release closes once; the flag is private and
                    // never cleared here, so later Escape presses are ignored for this popup.
                    _isClosing = true;
                    if (OnClose != null)
                    {
                        OnClose();
                    }
                    else
                    {
                        Close();
                    }
                }
            }
        }
    }

    public abstract System.Collections.IEnumerator Init();
    public abstract System.Collections.IEnumerator Exit();
}
