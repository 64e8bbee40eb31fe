/*
 * A skin-change button kept as a static singleton. Awake hides it. Enable shows it, resets the
 * clicked flag and moves it to one of two preset positions depending on whether videos are
 * available. A click records the click, plays the wagon sound and loads the skin change scene.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class SwitchSkinButton : FeatureBase
{

    private const string ClickButtonAudioKey = "EnterWagon";

    // Game instance singleton.
    private static SwitchSkinButton _instance;
    public UIAnchor _skinAnchor;
    /// <summary>
    /// Position used when no videos are available; _finalPosition is used when they are.
    /// </summary>
    public Vector3 _initialPosition;
    public Vector3 _finalPosition;

    private bool _clicked = false;

    public static SwitchSkinButton Instance { get { return _instance; } }

    /// <summary>
    /// Reports whether the button was clicked since it was last enabled.
    /// </summary>
    public bool Clicked
    {
        get { return _clicked; }
    }
    // Use this for initialization
    private void Awake()
    {
        _instance = this;

        _clicked = false;
        Disable();
    }

    private void MoveButtonRight()
    {
        transform.localPosition = _finalPosition;
    }

    private void MoveButtonLeft()
    {
        transform.localPosition = _initialPosition;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Always shows the button, with no subscription or video check, and resets Clicked. Calling it
    /// again just re-places the button.
    /// </summary>
    public void Enable()
    {
        _clicked = false;
        gameObject.SetActive(true);

        // If has video, move button to right. Else, move left.
        if (VideoManager.Instance != null && VideoManager.Instance.HasAvailableVideos())
        {
            this.MoveButtonRight();
        }
        else
        {
            this.MoveButtonLeft();
        }
    }

    /// <summary>
    /// Refresh the button when video manager lazy loads videos.
    /// </summary>
    public void Refresh()
    {
        Enable();
    }

    /// <summary>
    /// Sets Clicked before the scene load starts, so code running during the change can see it.
    /// </summary>
    private void OnClick()
    {
		LogFeatureHit(this.name, FeatureBase.ContextState.World);
        _clicked = true;

        AudioManager.Instance.Play(ClickButtonAudioKey);

        SceneManager.Instance.LoadScene(SceneData.SceneCategory.SkinChange);
    }
}
