/*
 * Clicking this button only writes a debug log line.
 */
using UnityEngine;

public class BabyModeButton : GraphicalButton
{
    private void OnClick()
    {
        Debug.Log("You clicked BabyModeButton");
    }
}
