/*
 * Button whose sprite and collider widths follow its label. SetButtonText sets the text and
 * resizes. A click disables the collider, then fires Callback and then Close.
 */
using System;
using UnityEngine;

public class AutoResizeButton : MonoBehaviour
{
    // UI
    public BoxCollider _collider;
    public UILabel _text;
    public UISprite _center;

    // Margin
    public float _marginSize = 0;

    private float _width;
    public System.Action Callback;
    public System.Action Close;

    public float Width
    {
        get { return _width; }
    }

    public void SetButtonText(string text)
    {
        _text.text = text;
        Resize();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsHidden()
    {
        // Also true when a parent is inactive, not only after Hide.
        return !gameObject.activeInHierarchy;
    }

    void Resize()
    {
        // Calculating new width
        float textWidth = _text.width * _text.transform.localScale.x + _marginSize;
        // Example: label width 200 at x scale 1.5 plus a margin of 40 gives 340; with a sprite x
        // scale of 0.5, Width becomes 170.
        float centerWidth = (int)textWidth * _center.transform.localScale.x;
        float colliderHeight = _center.height * _center.transform.localScale.y;

        // New widht was defined
        _center.width = (int)textWidth;
        _width = centerWidth;
        _collider.size = new Vector3(_center.width, colliderHeight, 0.01f);
    }

    void OnClick()
    {
        // Disabling the collider first blocks repeat clicks while the callbacks run.
        _collider.enabled = false;
        Callback.Fire();
        Close.Fire();
    }
}
