/*
 * Settings popup driven by a small state machine that runs in LateUpdate. FadeIn raises the panel
 * alpha along a curve, WaitInput listens for the escape button, and FadeOut lowers the alpha and
 * then closes the popup. ChangeState starts a phase only from None or WaitInput, so a fade that is
 * already running cannot be interrupted. Awake sends the back button and the escape key to the
 * same fade-out, and a secret button sequence opens a native Android screen with diagnostic
 * values.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class SettingsScreen : AbstractPopup {

    public enum ScreenState {
        FadeIn,
        FadeOut,
        WaitInput,
        None
    }
    
    /// <summary>
    /// Starts at None, so LateUpdate does nothing until a caller requests FadeIn through
    /// ChangeState.
    /// </summary>
    private ScreenState _state = ScreenState.None;
    /// <summary>
    /// Seconds elapsed in the current fade; reset to 0 on every accepted state change.
    /// </summary>
    private float _currentTime;

    public float _fadeInTime;
    public AnimationCurve _fadeInCurve;
    public float _fadeOutTime;
    public AnimationCurve _fadeOutCurve;
    
    public SettingsScreenSecretButtonController _secretScreenController;
    
    public SettingsScreenBackButtonController _backButtonController;
    public SettingsScreenContentController _contentController;

    public UILabel _titleLabel;

    public UIPanel _panel;
    
    private void Awake() {
        _backButtonController = _backButtonController.GetComponent<SettingsScreenBackButtonController>();
        _backButtonController.SetTouchNotification(CloseSettingsHandler);

        _contentController = _contentController.GetComponent<SettingsScreenContentController>();

        _secretScreenController.OnPressSequenceCompleted += OpenSecretScreen;

        if (LocationProvider.Instance != null) {
            _titleLabel.text = LocationProvider.Instance.GetString("SettingsMenuItemMenuTitle");
        }
    }

    void LateUpdate() {
        switch (_state) {
            case ScreenState.FadeIn :
                FadeIn();
                break;
            case ScreenState.FadeOut :
                FadeOut();
                break;
            case ScreenState.WaitInput :
                // Escape is handled only while waiting for input, not during either fade.
                UpdateEscapeButton(CloseSettingsHandler);
                break;
            default :
                break;
        }
    }

    /**
	* AbstractPopup
	*/
	override public IEnumerator Init() {
		yield return null;
	}
	
	override public IEnumerator Exit() {
		yield return null;
	}

    /// <summary>
    /// Reads the current Android activity from UnityPlayer and calls its Java method
    /// openSecretScreen with five strings: location code, scenario id, subscription type, asset
    /// bundle folder and free-days expiration date. DontReturnToWorld is set before the call, and
    /// both Java handles are released by their using blocks.
    /// </summary>
    void OpenSecretScreen() {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            string location = LocationProvider.Instance.CurrentContentLocation.LocationCode;
            string currentScenarioId = ScenarioManager.Instance.GetCurrentScenarioId().ToString();
            string currentSubscriptionStatus = SubscriptionManager.Instance.CurrentSubscriptionType.ToString();
            string assetBundleFolder = ScenarioManager.Instance.GetCurrentScenarioFilePath();
            string freemiumExpirationDate = SubscriptionManager.GetFreeDaysExpirationDate().ToString();
            using AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        
            SceneManager.Instance.DontReturnToWorld = true;
            currentActivity.Call("openSecretScreen", location, currentScenarioId, currentSubscriptionStatus, assetBundleFolder, freemiumExpirationDate);
        }
    }

    void CloseSettingsHandler () {
        ChangeState(ScreenState.FadeOut);
    }

    /// <summary>
    /// Returns false and ignores the request while a fade is running; for example, pressing back
    /// during FadeIn does not start FadeOut.
    /// </summary>
    public bool ChangeState(ScreenState state) {
        if (_state == ScreenState.None || _state == ScreenState.WaitInput) {
            _state = state;    
            _currentTime = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The list position is reset only on the first fade frame, while the time is still exactly 0.
    /// With _fadeInTime 0.5 and 0.25 s frames, two frames raise the alpha and the third switches to
    /// WaitInput. Mathf.Lerp clamps its factor, so an overshooting time cannot push the alpha past
    /// 1.
    /// </summary>
    void FadeIn() {
        if (_currentTime >= _fadeInTime) {
            _state = ScreenState.WaitInput;
        } else {
            if (_currentTime == 0) {
                _contentController.ResetListDraggablePanelPosition();
            }
            _currentTime += Time.deltaTime;
            float currentPercentage = _fadeInCurve.Evaluate(_currentTime/_fadeInTime);
            _panel.alpha = Mathf.Lerp(0, 1, currentPercentage);
        }
    }

    /// <summary>
    /// Once the fade time has passed, the state returns to None before Close, so a later
    /// ChangeState can start a new fade-in.
    /// </summary>
    void FadeOut() {
        if (_currentTime >= _fadeOutTime) {
            _state = ScreenState.None;
            Close();
        } else {
            _currentTime += Time.deltaTime;
            float currentPercentage = _fadeOutCurve.Evaluate(_currentTime/_fadeOutTime);
            _panel.alpha = Mathf.Lerp(1, 0, currentPercentage);
        }
    }
}
