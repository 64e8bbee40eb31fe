/*
 * Drives a subscription offer popup through a small state machine. SetupPopup fills it from a
 * ShowSubscriptionPopupAction, picks a one-, two- or three-button layout, logs a show event and
 * starts the slide-in. LateUpdate advances the current state each frame: it slides the panel from
 * y -2 to 0 on entry, back down on exit, and then calls Close. ChangeState accepts a new state
 * only from None or WaitInput. Button, restore and close callbacks also act only in WaitInput, so
 * none of them can interrupt a running animation. Subclasses fill texts, images and extra buttons
 * through the virtual setup hooks.
 */
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionPopup : AbstractPopup
{
    /// <summary>
    /// None is both the starting state and the state after the exit animation ends, and ChangeState
    /// only accepts a change out of None or WaitInput.
    /// </summary>
    public enum ScreenState
    {
        AnimationIn,
        AnimationOut,
        WaitInput,
        None
    }
    
    /// <summary>
    /// Seconds elapsed in the current slide, zeroed by ChangeState and advanced by Time.deltaTime
    /// in AnimationIn and AnimationOut.
    /// </summary>
    private float _currentTime;
    
    public float _animationInTime;
    public AnimationCurve _animationInCurve;
    public float _animationOutTime;
    public AnimationCurve _animationOutCurve;

    /// <summary>
    /// Captured on the first slide-in frame and reused in reverse by AnimationOut.
    /// </summary>
    private Vector3 _initialPosition;
    private Vector3 _finalPosition;
    
    public UIPanel _panel;
    public SubscriptionButton _tripleButton01;
    public SubscriptionButton _tripleButton02;
    public SubscriptionButton _tripleButton03;
    public SubscriptionButton _dualButton01;
    public SubscriptionButton _dualButton02;
    public SubscriptionButton _singleButton;
    public Clickable _closeButton;
    public Clickable _clickHere;
    public GameObject _singleButtonGroup;
    public GameObject _dualButtonGroup;
    public GameObject _tripleButtonGroup;

    /// <summary>
    /// Starting at None lets the ChangeState call in SetupPopup be accepted.
    /// </summary>
    protected ScreenState _state = ScreenState.None;
    protected bool _closeButtonEnabled = true;
    
    protected ShowSubscriptionPopupAction _showSubscriptionPopupAction;
    /// <summary>
    /// The carrier fields stay null unless SubscriptionAction01 is a carrier action; they feed the
    /// restore flow and click tracking.
    /// </summary>
    protected string _carrierSku;
    protected List<string> _dddNineDigits;
    protected SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;
    protected bool _closeWhenClickOutside;
    
    private void Awake()
    {
        // The panel stays hidden until the first slide-in frame sets full alpha.
        _panel.alpha = 0;
    }

    public void SetupPopup(ShowSubscriptionPopupAction action)
    {
        _showSubscriptionPopupAction = action;
        // Only the first subscription action decides carrier mode; outside it the restore link is
        // hidden.
        if (_showSubscriptionPopupAction.SubscriptionAction01 != null && _showSubscriptionPopupAction.SubscriptionAction01.IsCarrier())
        {
            _carrierSku = _showSubscriptionPopupAction.SubscriptionAction01.CarrierSku;
            _dddNineDigits = _showSubscriptionPopupAction.SubscriptionAction01.DddNineDigits;
            _flowTemplate = _showSubscriptionPopupAction.SubscriptionAction01.FlowTemplate;
        } else if (_clickHere != null) {
            _clickHere.gameObject.SetActive(false);
        }
        
        // Setup runs before ChangeState, so labels and buttons are in place before the panel
        // becomes visible.
        SetupTexts();
        SetupImages();
        SetupButtons();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The screen origin is sent as the tela parameter of the show event.
        parameters.Add("tela", SubscriptionUtils.GetStringOrigin());

        AnalyticsManager.Instance.LogEvent("Subscription - Show Popup", parameters, AnalyticsManager.TYPE_FLURRY, true);

        ChangeState(ScreenState.AnimationIn);
    }

    protected virtual void SetupTexts()
    {

    }

    protected virtual void SetupImages()
    {
        
    }
    
    protected virtual void SetupCustomButtons()
    {
        
    }
    
    /// <summary>
    /// Button count is chosen by which of Button1..Button3 are non-null; any other pattern falls to
    /// three buttons, where a slot whose button is absent keeps its prefab texts and its tap only
    /// closes.
    /// </summary>
    protected void SetupButtons()
    {
        // Index i of buttonList, actionList and the chosen SubscriptionButton array line up, so
        // slot i always calls the matching ButtonNNCallback.
        ShowSubscriptionPopupAction.Button[] buttonList = new[] { _showSubscriptionPopupAction.Button1, _showSubscriptionPopupAction.Button2, _showSubscriptionPopupAction.Button3 };
        
        System.Action[] actionList = new System.Action[] { Button01Callback, Button02Callback, Button03Callback };
        SubscriptionButton[] subscriptionButtonList = { };

        _closeButtonEnabled = _showSubscriptionPopupAction.CloseEnabled;
        _closeWhenClickOutside = _showSubscriptionPopupAction.CloseWhenClickedOutside;
        // Outside taps go through the inherited _wrapper to ClosePopupHandler, which ignores them
        // unless the popup is waiting for input.
        if (_closeWhenClickOutside)
        {
            _wrapper.CloseWhenClickOutside = ClosePopupHandler;
        }
        
        // Only the layout group in use stays active; the other two are switched off.
        if (buttonList[0] != null && buttonList[1] == null && buttonList[2] == null)
        {
            _dualButtonGroup.SetActive(false);
            _tripleButtonGroup.SetActive(false);
            subscriptionButtonList = new []{_singleButton};
        }
        else if (buttonList[0] != null && buttonList[1] != null && buttonList[2] == null)
        {
            _singleButtonGroup.SetActive(false);
            _tripleButtonGroup.SetActive(false);
            subscriptionButtonList = new []{_dualButton01, _dualButton02};
        }
        else
        {
            _singleButtonGroup.SetActive(false);
            _dualButtonGroup.SetActive(false);
            subscriptionButtonList = new[] {_tripleButton01, _tripleButton02, _tripleButton03};
        }
       
        // The loop length follows the layout, so the single layout wires only Button01Callback and
        // the dual layout only the first two callbacks.
        for (int i = 0; i < subscriptionButtonList.Length; i++)
        {
            if (buttonList[i] != null)
                subscriptionButtonList[i].SetButton(buttonList[i].Text, buttonList[i].Price, buttonList[i].SlashedPrice);
            subscriptionButtonList[i].MethodToCallOnClick = actionList[i];
        }
        
        // When closing is disabled the close button is hidden, but its handler is still attached
        // below.
        if (_closeButtonEnabled)
        {
            _closeButton.gameObject.SetActive(true);
        }
        else
        {
            _closeButton.gameObject.SetActive(false);
        }
        _closeButton.AddMethodToCallOnClick(ClosePopupHandler);
        
        if (_clickHere != null)
        {
            _clickHere.AddMethodToCallOnClick(ClickHereCallback);
        }

        // Called last, so a subclass can adjust anything the default setup did.
        SetupCustomButtons();
    }
    
    private void TrackSubscriptionClick(string text)
    {
        Debug.Log("====!!==!!== clicked subscribe! ====!!==!!==");
        // The Mixpanel event pairs the tapped button's text with the carrier SKU, which is null
        // outside carrier mode.
        AnalyticsManager.Instance.LogEvent("click_subscribe_button", MixpanelTool.BuildClickedSubscribeButtonEvent(text, _carrierSku), AnalyticsManager.TYPE_MIXPANEL, false);
    }

    private void LateUpdate()
    {
        // Slides advance here by one Time.deltaTime step per frame; in WaitInput,
        // UpdateEscapeButton is given ClosePopupHandler only when closing is enabled.
        switch (_state)
        {
            case ScreenState.AnimationIn:
                AnimationIn();
                break;
            case ScreenState.AnimationOut:
                AnimationOut();
                break;
            case ScreenState.WaitInput:
                if (_closeButtonEnabled)
                {
                    UpdateEscapeButton(ClosePopupHandler);    
                }
                break;
        }
    }

    /// <summary>
    /// Both coroutines only yield once; the slide animations run from LateUpdate instead.
    /// </summary>
    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {
        yield return null;
    }

    /// <summary>
    /// Taps outside WaitInput are ignored. The click is logged for any accepted tap, but the
    /// purchase is tracked and executed only when SubscriptionAction01 exists and is valid; either
    /// way the popup then closes through ClosePopupQuick.
    /// </summary>
    protected void Button01Callback()
    {
        if (_state == ScreenState.WaitInput)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("button", "1");

            AnalyticsManager.Instance.LogEvent("Subscription- Popup button clicked", parameters, AnalyticsManager.TYPE_FLURRY, true);
            if (_showSubscriptionPopupAction.SubscriptionAction01 != null
                && _showSubscriptionPopupAction.SubscriptionAction01.IsValid())
            {
                TrackSubscriptionClick(_showSubscriptionPopupAction.Button1.Text);
                _showSubscriptionPopupAction.SubscriptionAction01.Execute();
            }
			
            ClosePopupQuick();
        }
    }

    /// <summary>
    /// Same flow as Button01Callback, using Button2 and SubscriptionAction02.
    /// </summary>
    protected void Button02Callback()
    {
        if (_state == ScreenState.WaitInput)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("button", "2");

            AnalyticsManager.Instance.LogEvent("Subscription- Popup button clicked", parameters, AnalyticsManager.TYPE_FLURRY, true);
            if (_showSubscriptionPopupAction.SubscriptionAction02 != null
                && _showSubscriptionPopupAction.SubscriptionAction02.IsValid())
            {
                TrackSubscriptionClick(_showSubscriptionPopupAction.Button2.Text);
                _showSubscriptionPopupAction.SubscriptionAction02.Execute();
            }
			
            ClosePopupQuick();
        }
    }

    /// <summary>
    /// Same flow as Button01Callback, using Button3 and SubscriptionAction03.
    /// </summary>
    protected void Button03Callback()
    {
        if (_state == ScreenState.WaitInput)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("button", "3");

            AnalyticsManager.Instance.LogEvent("Subscription- Popup button clicked", parameters, AnalyticsManager.TYPE_FLURRY, true);
            if (_showSubscriptionPopupAction.SubscriptionAction03 != null
                && _showSubscriptionPopupAction.SubscriptionAction03.IsValid())
            {
                TrackSubscriptionClick(_showSubscriptionPopupAction.Button3.Text);
                _showSubscriptionPopupAction.SubscriptionAction03.Execute();
            }
			
            ClosePopupQuick();
        }
    }

    /// <summary>
    /// The restore controller is built from the carrier fields, which are null outside carrier
    /// mode; a null controller skips the restore, but the popup still closes.
    /// </summary>
    protected void ClickHereCallback()
    {
        if (_state == ScreenState.WaitInput)
        {
            RestoreController restoreController = RestoreFactory.CreateRestoreController(_carrierSku, _dddNineDigits,
                _flowTemplate);
            if (restoreController != null)
            {
                restoreController.Restore();
            }

            ClosePopupQuick();
        }
    }

    protected void ClosePopupHandler()
    {
        // A close during a slide is refused, so it resets no origin and logs no close.
        if (_state != ScreenState.WaitInput)
            return;
        // The origin reset and the close event happen only on this path, not after a purchase or
        // restore tap, which use ClosePopupQuick.
        SubscriptionUtils.ResetOrigin();
        
        ChangeState(ScreenState.AnimationOut);
        AnalyticsManager.Instance.LogEvent("Subscription - Close Popup", AnalyticsManager.TYPE_FLURRY);
    }

    
    /// <summary>
    /// Skips the slide-out: with _currentTime at 999, the next AnimationOut call closes at once, as
    /// long as _animationOutTime is at most 999.
    /// </summary>
    protected void ClosePopupQuick()
    {
        ChangeState(ScreenState.AnimationOut);
        _currentTime = 999;
    }

    /// <summary>
    /// Example: from WaitInput, ChangeState(AnimationOut) returns true and zeroes the timer; a
    /// second call during AnimationOut returns false and changes nothing.
    /// </summary>
    public bool ChangeState(ScreenState state)
    {
        if (_state == ScreenState.None || _state == ScreenState.WaitInput)
        {
            _state = state;
            _currentTime = 0;
            return true;
        }
        return false;
    }
    
    private void AnimationIn()
    {
        // Completion writes WaitInput directly, because ChangeState would refuse a change out of
        // AnimationIn.
        if (_currentTime >= _animationInTime)
        {
            _panel.alpha = 1;
            _state = ScreenState.WaitInput;
        }
        else
        {
            // Positions are captured only on the first frame, while _currentTime is still exactly
            // 0 after ChangeState.
            if (_currentTime == 0)
            {
                _initialPosition = new Vector3(_panel.transform.position.x, -2f, _panel.transform.position.z);
                _finalPosition = new Vector3(_panel.transform.position.x, 0f, _panel.transform.position.z);
            }
            
            _currentTime += Time.deltaTime;
            // Curve input runs from 0 to about 1; for example, 0.15 s into a 0.3 s slide evaluates
            // the curve at 0.5.
            float time =_animationInCurve.Evaluate(_currentTime / _animationInTime);
            _panel.transform.position = Vector3.Lerp(_initialPosition,_finalPosition, time);
            _panel.alpha = 1;
        }
    }
    
    
    private void AnimationOut()
    {
        if (_currentTime >= _animationOutTime)
        {
            // Returning to None lets a later SetupPopup on this instance pass ChangeState again.
            _state = ScreenState.None;
            
            _panel.alpha = 0;
            Close();
        }
        else
        {
            _currentTime += Time.deltaTime;
            float time =_animationOutCurve.Evaluate(_currentTime / _animationOutTime);
            // Lerping from final to initial slides the panel back down to y -2.
            _panel.transform.position = Vector3.Lerp(_finalPosition, _initialPosition, time);
        }
    }
}
