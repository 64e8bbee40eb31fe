/*
 * One-button alert. SetupPopup sets the title, message and button text, stores the button's action
 * and starts a fade-in of the UIPanel. LateUpdate moves the state from FadeIn to WaitInput. There
 * the button or Escape requests FadeOut, which returns the state to None and calls the base Close.
 * ChangeState accepts changes only from None or WaitInput, so presses and Escape during a fade
 * have no effect.
 */
using System;
using UnityEngine;

public class AlertPopupOneButton : AbstractPopup
{
    // Enums
    public enum PopupState
    {
        FadeIn,
        FadeOut,
        WaitInput,
        None
    };

    // Actions
    private Action _buttonAction;

    // Internal
    private PopupState _state = PopupState.None;
    private float _currentTime = 0f;
    private UIPanel _panel;

    // FrameWork
    public float _fadeInTime = 0f;
    public AnimationCurve _fadeInCurve = null;
    public float _fadeOutTime = 0f;
    public AnimationCurve _fadeOutCurve = null;

    // User Interface
    public UILabel _title;
    public UILabel _message;
    public AlertButton _button;
    public UILabel _buttonText;

    void Awake()
    {
        // Getting panel - if exists
        _panel = gameObject.GetComponent<UIPanel>();
        // Hidden until the fade-in; this object needs a UIPanel.
        _panel.alpha = 0;
        _button.GetComponent<AlertButton>().TouchNotification = ButtonHandler;
    }

    void LateUpdate()
    {
        switch (_state)
        {
            case PopupState.FadeIn:
                {
                    FadeIn();
                    break;
                }
            case PopupState.FadeOut:
                {
                    FadeOut();
                    break;
                }
            case PopupState.WaitInput:
                {
                    // Escape closes without running the button action.
                    UpdateEscapeButton(CloseHandler);
                    break;
                }
        }
    }

    public override System.Collections.IEnumerator Init()
    {
        yield return null;
    }

    public override System.Collections.IEnumerator Exit()
    {
        yield return null;
    }

    private void CloseHandler()
    {
        ChangeState(PopupState.FadeOut);
    }

    private void ButtonHandler()
    {
        // A press counts only while waiting for input, so a tap during a fade runs no action.
        if (_state != PopupState.WaitInput)
            return;
        if(_buttonAction != null)
            _buttonAction();

        CloseHandler();
    }

    public void SetupPopup(string title, string message, string buttonText, Action action)
    {
        _title.text = title;
        _message.text = message;
        _buttonAction = action;
        _buttonText.text = buttonText;

        ChangeState(PopupState.FadeIn);
    }

    public bool ChangeState(PopupState state)
    {
        // Returns false during either fade, so a second close or setup mid-animation is ignored.
        if (_state == PopupState.None || _state == PopupState.WaitInput)
        {
            _state = state;
            _currentTime = 0;
            return true;
        }
        return false;
    }

    private void FadeIn()
    {
        // A zero fade time lands here on the first frame, so the division below never runs.
        if (_currentTime >= _fadeInTime)
        {
            _panel.alpha = 1.0f;
            _state = PopupState.WaitInput;
        }
        else
        {
            _currentTime += Time.deltaTime;
            // Example: with 0.4 s and 0.1 s frames, t goes 0.25, 0.5, 0.75, 1; Mathf.Lerp clamps
            // the curve value, keeping alpha within 0..1.
            var vPos = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
            _panel.alpha = Mathf.Lerp(0.0f, 1.0f, vPos);
        }
    }

    private void FadeOut()
    {
        if (_currentTime >= _fadeOutTime)
        {
            // None stops further LateUpdate work while the base Close runs Exit and destroys the
            // wrapper.
            _state = PopupState.None;
            Close();
        }
        else
        {
            _currentTime += Time.deltaTime;
            var vPos = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);
            _panel.alpha = Mathf.Lerp(1.0f, 0.0f, vPos);
        }
    }
}
