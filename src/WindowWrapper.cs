/*
 * Wraps a popup window with a collider; OnClick invokes the CloseWhenClickOutside callback when
 * one is set, and DisableColider turns the collider off.
 */
using System;
using UnityEngine;

public class WindowWrapper : MonoBehaviour
{
    public Collider _collider;
    public GameObject _windowHolder;
    public GameObject WindowHolder => _windowHolder;

    public Action _closeWhenClickOutside;

    public Action CloseWhenClickOutside
    {
        get { return _closeWhenClickOutside; }
        set { _closeWhenClickOutside = value; }
    }

    public void DisableColider()
    {
        _collider.enabled = false;
    }

    public void OnClick()
    {
        if (_closeWhenClickOutside != null)
        {
            _closeWhenClickOutside();
        }
    }
}
