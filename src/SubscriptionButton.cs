/*
 * Holds a click callback, MethodToCallOnClick, which OnClick fires; SetButton is virtual and empty
 * here.
 */
using System;
using UnityEngine;

public class SubscriptionButton : MonoBehaviour
{
    private const char SliceString = '_';
    public Action MethodToCallOnClick;
    
    public void SetPurpleButton(string title, string newPrice, string oldPrice)
    {

    }
    
    public virtual void SetButton(string text, string newPrice, string oldPrice)
    {

    }
    
    /// <summary>
    /// Builds length minus one underscores: length 4 gives "___", and length 1 or below gives an
    /// empty string.
    /// </summary>
    protected string BuildSlice(int length)
    {
        string slice = string.Empty;
        
        for (int i = 0; i < length - 1; i++)
        {
            slice += SliceString;
        }
        
        return slice;
    }

    private void OnClick()
    {
        MethodToCallOnClick.Fire();
    }
}
