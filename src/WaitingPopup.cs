/*
 * Popup that shows a title and a message set by SetupPopup; its Init and Exit coroutines only
 * yield once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaitingPopup : AbstractPopup
{
    public UILabel _title;
    public UILabel _message;

    public void SetupPopup(string title, string message)
    {
        _title.text = title;
        _message.text = message;
    }

    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {
        yield return null;
    }
}
