/*
 * Two-button alert that fades its UIPanel in, waits for a press or Escape, then fades out and
 * closes through the base popup. SetupPopup fills the labels, stores one action per button and
 * starts the fade-in. LateUpdate then moves a state machine from FadeIn to WaitInput to FadeOut
 * and back to None. ChangeState gates each transition, so requests made mid-fade are refused. The
 * background width is picked from three preset sizes.
 */
using System;
using UnityEngine;

public class AlertPopup : AbstractPopup
{
    // Enums
    public enum PopupState
    {
        FadeIn,
        FadeOut,
        WaitInput,
        None
    };

    public enum PopupSize
    {
        Base,
        Big,
        Bigger
    };

    // Members
    private PopupSize _size = PopupSize.Base;

    // Actions
    private Action _leftButtonAction;
    private Action _rightButtonAction;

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
    public AlertButton _leftButton;
    public AlertButton _rightButton;
    public UILabel _leftButtonText;
    public UILabel _rightButtonText;

    public Transform _backgroundAnchorTransform;
    public Transform _backgroundTransform;
    public Transform _leftButtonTransform;
    public Transform _rightButtonTransform;

    void Awake()
    {
        // Getting panel - if exists
        _panel = gameObject.GetComponent<UIPanel>();
        // Starts invisible until FadeIn raises alpha; the object needs a UIPanel, or this line
        // throws.
        _panel.alpha = 0;
        _leftButton.GetComponent<AlertButton>().TouchNotification = LeftButtonHandler;
        _rightButton.GetComponent<AlertButton>().TouchNotification = RightButtonHandler;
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
                    // Escape while waiting starts the fade-out without running either button
                    // action.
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

    private void LeftButtonHandler()
    {
        // A press counts only while waiting for input, so a tap during a fade runs no action.
        if (_state != PopupState.WaitInput)
            return;
        if(_leftButtonAction != null)
            _leftButtonAction();

        // If the action throws, the fade-out never starts.
        CloseHandler();
    }

    private void RightButtonHandler()
    {
        if (_state != PopupState.WaitInput)
            return;
        if(_rightButtonAction != null)
            _rightButtonAction();

        CloseHandler();
    }

    public void  SetupPopup(string title, string message, string leftButtonText, string rightButtonText, Action leftAction, Action rightAction)
    {
        SetupPopup(PopupSize.Base, title, message, leftButtonText, rightButtonText, leftAction, rightAction);
    }

    public void SetupPopup(PopupSize size, string title, string message, string leftButtonText, string rightButtonText, Action leftAction, Action rightAction)
    {
        ConfigureSize(size);

        _title.text = title;
        _message.text = message;
        _leftButtonAction = leftAction;
        _rightButtonAction = rightAction;
        _leftButtonText.text = leftButtonText;
        _rightButtonText.text = rightButtonText;

        ChangeState(PopupState.FadeIn);
    }

    public bool ChangeState(PopupState state)
    {
        // Only an idle or waiting popup may change state; during FadeIn or FadeOut this returns
        // false, so a close request made during the fade-in is dropped, not queued.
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
        // A fade time of 0 takes this branch at once, skipping the curve and the division.
        // Example: a 0.5 s fade at 0.1 s frames reaches about 0.5 after five frames, and the next
        // frame pins alpha to 1 and waits for input.
        if (_currentTime >= _fadeInTime)
        {
            _panel.alpha = 1.0f;
            _state = PopupState.WaitInput;
        }
        else
        {
            _currentTime += Time.deltaTime;
            // The ratio can pass 1 on the last step, e.g. 0.55 / 0.5 = 1.1; Mathf.Lerp clamps the
            // curve's output to 0..1, so alpha never leaves that range.
            var vPos = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);
            _panel.alpha = Mathf.Lerp(0.0f, 1.0f, vPos);
        }
    }

    private void FadeOut()
    {
        if (_currentTime >= _fadeOutTime)
        {
            // Set to None before Close, so LateUpdate stops animating while the base destroys the
            // popup.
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

    private void ConfigureSize(PopupSize size)
    {
        // Skipped when unchanged; since _size starts at Base, a Base request on a fresh popup
        // leaves the sprite's width as authored.
        if (_size == size)
            return;

        _size = size;
        switch (size)
        {
            case PopupSize.Base:
                _backgroundTransform.gameObject.GetComponent<UISprite>().width = 892;
                break;
            case PopupSize.Big:
                _backgroundTransform.gameObject.GetComponent<UISprite>().width = 1030;
                break;
            case PopupSize.Bigger:
                _backgroundTransform.gameObject.GetComponent<UISprite>().width = 1091;
                break;
        }
    }
}
