/*
 * Plays the camera's zoom clips as coroutines and sets the drag state around them. Zoom-in
 * disables the menu buttons and leaves DragReleased false; zoom-out sets DragReleased back to true
 * and re-enables the buttons. Each calls an optional callback once its clip stops, and Instance
 * returns whichever controller ran Awake last.
 */
using System;
using System.Collections;
using UnityEngine;

public class WorldCameraController : MonoBehaviour
{
    private static WorldCameraController _instance;
    public static WorldCameraController Instance
    {
        get
        {
            return _instance;
        }
    }

    public AnimationClip _zoomIn;
    public AnimationClip _zoomOut;
    // Use this for initialization 
    void Awake()
    {
        _instance = this;
    }

    public IEnumerator PlayCameraZoomIn(Action callback)
    {
        RandomTvButton.Instance.Disable();
        ParentMenu.Instance.Disable();
        SwitchSkinButton.Instance.Disable();
        ShopCartButton.Instance.Disable();
        WorldManager.DragReleased = false;

        GetComponent<Animation>().clip = _zoomIn;
        GetComponent<Animation>().Play();

        // Checks once per frame, so the callback runs on the first frame after the clip stops.
        while (GetComponent<Animation>().isPlaying)
        {
            yield return null;
        }

        if (callback != null)
            callback();

        // Set again after the callback, so drag stays blocked whatever the callback did.
        WorldManager.DragReleased = false;
    }

    public IEnumerator PlayCameraZoomOut(Action callback = null)
    {
        WorldManager.DragReleased = false;

        GetComponent<Animation>().clip = _zoomOut;
        GetComponent<Animation>().Play();

        while (GetComponent<Animation>().isPlaying)
        {
            yield return null;
        }

        if (callback != null)
            callback();

        WorldManager.DragReleased = true;

        ParentMenu.Instance.Enable();
        RandomTvButton.Instance.Enable();
        SwitchSkinButton.Instance.Enable();
        ShopCartButton.Instance.Enable();
    }
}
