/*
 * Creates and stacks every popup and screen the app shows, as a single persistent Unity component
 * found through Instance. Each public Show/Create method picks a prefab (often by flow template or
 * location), passes it to ShowPopup, then calls the popup's own SetupPopup or state change when a
 * popup comes back. ShowPopup builds a WindowWrapper around the popup, places it in front of the
 * previous blocking window, and, for blocking popups, pushes the wrapper onto _windowsList and
 * turns off dragging in WorldManager and WagonManager. The popup later calls ClosePopup with its
 * wrapper, which pops it and restores dragging once no blocking window is left. Awake must run
 * before any popup is shown, because it creates the list that the stack methods read.
 */
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

/// <summary>
/// Scene component whose serialized fields hold the camera, the layout distances and the prefab for
/// each kind of window; the per-kind methods below differ mainly in which of these prefabs they
/// hand to ShowPopup and how they configure the result.
/// </summary>
public class WindowsManager : MonoBehaviour
{
    /// <summary>
    /// Camera used both as the origin for the first stacked window and as the source of
    /// orthographicSize, which scales every wrapper in ShowPopup.
    /// </summary>
    public Camera _camera;
    /// <summary>
    /// World units each new window is moved toward negative z from the current top of the stack;
    /// with the default 1, three blocking windows sit at z, z-1 and z-2.
    /// </summary>
    public float _distanceBetweenWindows = 1;
    /// <summary>
    /// Distance added to the camera's z for the first window when the stack is empty; with a camera
    /// at z = -10 and the default 10, the first window lands at z = 0.
    /// </summary>
    public float _offset = 10;

    /// <summary>
    /// Container prefab instantiated once per popup; ShowPopup parents the popup under its
    /// WindowHolder and uses its collider to decide whether input behind it is blocked.
    /// </summary>
    public WindowWrapper _windowWrapperPrefab;
    /// <summary>
    /// Prefabs are assigned in the inspector; ShowPopup reads a component from each one, so a
    /// prefab left unassigned throws when its Show method is first called.
    /// </summary>
    public GameObject _subscriptionPopupWhitePrefab;
    public GameObject _subscriptionPopupPurplePrefab;
    public GameObject _subscriptionPopupOrangePrefab;
    public GameObject _subscriptionPopupOrangeGooglePlayPrefab;
    public GameObject _subscriptionPopupOrangeGooglePlayPartnerRestorePrefab;
    public GameObject _subscriptionPopupOrangeFortumoPrefab;
    public GameObject _informationPopupPrefab;
    public GameObject _alertPopupPrefab;
    public GameObject _alertPopupOneButtonPrefab;
    public GameObject _loadingPopupPrefab;
    public GameObject _settingsScreenPrefab;
    public GameObject _opinionHelpSupportSelectionScreen;
    public GameObject _feedbackScreenPrefab;
    public GameObject _promocodeScreenPrefab;
    public GameObject _loadNewDataScreenPrefab;
    public GameObject _fullScreenWaitPopupPrefab;
    public GameObject _legalTextPopupPrefab;
    public GameObject _dataUseTextPopupPrefab;
    public GameObject _carrierBillingStartPopupPrefab;
    public GameObject _carrierBillingPhoneInputBluePopupPrefab;
    public GameObject _carrierBillingPhoneInputOrangePopupPrefab;
    public GameObject _carrierBillingRestorePhoneInputOrangePopupPrefab;
    public GameObject _carrierBillingPinInputBluePopupPrefab;
    public GameObject _carrierBillingPinInputOrangePopupPrefab;
    /// <summary>
    /// Unlike its neighbours this field has no Prefab suffix, but it is used the same way, as the
    /// source for CreateCarrierBillingPinNotReceivedPopup.
    /// </summary>
    public GameObject _carrierBillingPinNotReceivedOrangePopup;
    public GameObject _carrierBillingSuccessBluePopupPrefab;
    public GameObject _carrierBillingSuccessOrangePopupPrefab;
    public GameObject _blueAlertPopupOneButtonPrefab;
    public GameObject _orangeAlertPopupOneButtonPrefab;
    public GameObject _waitingBluePopupPrefab;
    public GameObject _waitingOrangePopupPrefab;
    public GameObject _optInBluePopupPrefab;
    public GameObject _optInOrangePopupPrefab;
    public GameObject _messagePopupPrefab;
    public GameObject _subscriptionConfirmationBluePopup;
    public GameObject _subscriptionConfirmationOrangePopup;
    public GameObject _parentalGateOrangePopupPrefab;
    public GameObject _fortumoFRSuccessBluePopupPrefab;
    public GameObject _fortumoFRInfoServicePrefab;
    public GameObject _fortumoFRCancelInfoPrefab;
    public GameObject _fortumoFRSettingsScreenPrefab;
    public GameObject _freeMinutesPopupPrefab;
    public GameObject _freeMinutesOverPopupPrefab;
    public GameObject _freeDaysWonPopupPrefab;

    /// <summary>
    /// The properties from here on expose the serialized fields one to one, with no checks or side
    /// effects, so assigning through them at runtime changes which prefab the next Show call
    /// instantiates.
    /// </summary>
    public Camera Cam
    {
        get
        {
            return _camera;
        }
        set
        {
            _camera = value;
        }
    }

    /// <summary>
    /// Replacing the wrapper prefab affects only windows created afterwards; wrappers already on
    /// the stack keep their own instances.
    /// </summary>
    public WindowWrapper WindowWrapperPrefab
    {
        get
        {
            return _windowWrapperPrefab;
        }
        set
        {
            _windowWrapperPrefab = value;
        }
    }
    public GameObject SubscriptionPopupWhitePrefab
    {
        get
        {
            return _subscriptionPopupWhitePrefab;
        }
        set
        {
            _subscriptionPopupWhitePrefab = value;
        }
    }
    public GameObject SubscriptionPopupPurplePrefab
    {
        get
        {
            return _subscriptionPopupPurplePrefab;
        }
        set
        {
            _subscriptionPopupPurplePrefab = value;
        }
    }
    public GameObject SubscriptionPopupOrangePrefab
    {
        get
        {
            return _subscriptionPopupOrangePrefab;
        }
        set
        {
            _subscriptionPopupOrangePrefab = value;
        }
    }
    public GameObject SubscriptionPopupOrangeGooglePlayPrefab
    {
        get
        {
            return _subscriptionPopupOrangeGooglePlayPrefab;
        }
        set
        {
            _subscriptionPopupOrangeGooglePlayPrefab = value;
        }
    }

    public GameObject SubscriptionPopupOrangeGooglePlayPartnerRestorePrefab
    {
        get
        {
            return _subscriptionPopupOrangeGooglePlayPartnerRestorePrefab;
        }
        set
        {
            _subscriptionPopupOrangeGooglePlayPartnerRestorePrefab = value;
        }
    }

    public GameObject SubscriptionPopupOrangeFortumoPrefab
    {
        get
        {
            return _subscriptionPopupOrangeFortumoPrefab;
        }
        set
        {
            _subscriptionPopupOrangeFortumoPrefab = value;
        }
    }
    public GameObject InformationPopupPrefab
    {
        get
        {
            return _informationPopupPrefab;
        }
        set
        {
            _informationPopupPrefab = value;
        }
    }
    public GameObject AlertPopupPrefab
    {
        get
        {
            return _alertPopupPrefab;
        }
        set
        {
            _alertPopupPrefab = value;
        }
    }
    public GameObject AlertPopupOneButtonPrefab
    {
        get
        {
            return _alertPopupOneButtonPrefab;
        }
        set
        {
            _alertPopupOneButtonPrefab = value;
        }
    }
    public GameObject LoadingPopupPrefab
    {
        get
        {
            return _loadingPopupPrefab;
        }
        set
        {
            _loadingPopupPrefab = value;
        }
    }
    public GameObject SettingsScreenPrefab
    {
        get
        {
            return _settingsScreenPrefab;
        }
        set
        {
            _settingsScreenPrefab = value;
        }
    }

    /// <summary>
    /// Backs ShowFeedBackHelpSupportSelectionScreen, which looks for an OpinionHelpSupportPopup
    /// component on this object.
    /// </summary>
    public GameObject OpinionHelpSupportSelectionScreen
    {
        get { return _opinionHelpSupportSelectionScreen; }
        set { _opinionHelpSupportSelectionScreen = value; }
    }

    public GameObject FeedbackScreenPrefab
    {
        get { return _feedbackScreenPrefab; }
        set { _feedbackScreenPrefab = value; }
    }

    public GameObject PromocodeScreenPrefab
    {
        get
        {
            return _promocodeScreenPrefab;
        }
        set
        {
            _promocodeScreenPrefab = value;
        }
    }

    public GameObject LoadNewDataScreenPrefab
    {
        get
        {
            return _loadNewDataScreenPrefab;
        }
        set
        {
            _loadNewDataScreenPrefab = value;
        }
    }

    public GameObject FullScreenWaitPopupPrefab
    {
        get
        {
            return _fullScreenWaitPopupPrefab;
        }
        set
        {
            _fullScreenWaitPopupPrefab = value;
        }
    }

    public GameObject LegalTextPopupPrefab
    {
        get
        {
            return _legalTextPopupPrefab;
        }
        set
        {
            _legalTextPopupPrefab = value;
        }
    }

    public GameObject DataUseTextPopupPrefab
    {
        get
        {
            return _dataUseTextPopupPrefab;
        }
        set
        {
            _dataUseTextPopupPrefab = value;
        }
    }

    public GameObject CarrierBillingStartPopupPrefab
    {
        get
        {
            return _carrierBillingStartPopupPrefab;
        }
        set
        {
            _carrierBillingStartPopupPrefab = value;
        }
    }

    public GameObject CarrierBillingPhoneInputBluePopupPrefab
    {
        get
        {
            return _carrierBillingPhoneInputBluePopupPrefab;
        }
        set
        {
            _carrierBillingPhoneInputBluePopupPrefab = value;
        }
    }

    public GameObject CarrierBillingPhoneInputOrangePopupPrefab
    {
        get
        {
            return _carrierBillingPhoneInputOrangePopupPrefab;
        }
        set
        {
            _carrierBillingPhoneInputOrangePopupPrefab = value;
        }
    }

    public GameObject CarrierBillingRestorePhoneInputOrangePopupPrefab
    {
        get
        {
            return _carrierBillingRestorePhoneInputOrangePopupPrefab;
        }
        set
        {
            _carrierBillingRestorePhoneInputOrangePopupPrefab = value;
        }
    }

    public GameObject CarrierBillingPinInputBluePopupPrefab
    {
        get
        {
            return _carrierBillingPinInputBluePopupPrefab;
        }
        set
        {
            _carrierBillingPinInputBluePopupPrefab = value;
        }
    }

    public GameObject CarrierBillingPinInputOrangePopupPrefab
    {
        get
        {
            return _carrierBillingPinInputOrangePopupPrefab;
        }
        set
        {
            _carrierBillingPinInputOrangePopupPrefab = value;
        }
    }

    public GameObject CarrierBillingPinNotReceivedOrangePopup
    {
        get
        {
            return _carrierBillingPinNotReceivedOrangePopup;
        }
        set
        {
            _carrierBillingPinNotReceivedOrangePopup = value;
        }
    }

    public GameObject CarrierBillingSuccessBluePopupPrefab
    {
        get
        {
            return _carrierBillingSuccessBluePopupPrefab;
        }
        set
        {
            _carrierBillingSuccessBluePopupPrefab = value;
        }
    }

    public GameObject CarrierBillingSuccessOrangePopupPrefab
    {
        get
        {
            return _carrierBillingSuccessOrangePopupPrefab;
        }
        set
        {
            _carrierBillingSuccessOrangePopupPrefab = value;
        }
    }

    public GameObject BlueAlertPopupOneButtonPrefab
    {
        get
        {
            return _blueAlertPopupOneButtonPrefab;
        }
        set
        {
            _blueAlertPopupOneButtonPrefab = value;
        }
    }

    public GameObject OrangeAlertPopupOneButtonPrefab
    {
        get
        {
            return _orangeAlertPopupOneButtonPrefab;
        }
        set
        {
            _orangeAlertPopupOneButtonPrefab = value;
        }
    }

    public GameObject WaitingBluePopupPrefab
    {
        get
        {
            return _waitingBluePopupPrefab;
        }
        set
        {
            _waitingBluePopupPrefab = value;
        }
    }

    public GameObject WaitingOrangePopupPrefab
    {
        get
        {
            return _waitingOrangePopupPrefab;
        }
        set
        {
            _waitingOrangePopupPrefab = value;
        }
    }

    public GameObject OptInBluePopupPrefab
    {
        get
        {
            return _optInBluePopupPrefab;
        }
        set
        {
            _optInBluePopupPrefab = value;
        }
    }

    public GameObject OptInOrangePopupPrefab
    {
        get
        {
            return _optInOrangePopupPrefab;
        }
        set
        {
            _optInOrangePopupPrefab = value;
        }
    }

    public GameObject MessagePopupPrefab
    {
        get
        {
            return _messagePopupPrefab;
        }
        set
        {
            _messagePopupPrefab = value;
        }
    }

    public GameObject SubscriptionConfirmationBluePopup
    {
        get
        {
            return _subscriptionConfirmationBluePopup;
        }
        set
        {
            _subscriptionConfirmationBluePopup = value;
        }
    }

    public GameObject SubscriptionConfirmationOrangePopup
    {
        get
        {
            return _subscriptionConfirmationOrangePopup;
        }
        set
        {
            _subscriptionConfirmationOrangePopup = value;
        }
    }

    public GameObject ParentalGateOrangePopupPrefab
    {
        get
        {
            return _parentalGateOrangePopupPrefab;
        }
        set
        {
            _parentalGateOrangePopupPrefab = value;
        }
    }

    public GameObject FortumoFrSuccessBluePopupPrefab
    {
        get
        {
            return _fortumoFRSuccessBluePopupPrefab;
        }
        set
        {
            _fortumoFRSuccessBluePopupPrefab = value;
        }
    }

    public GameObject FortumoFRInfoServicePrefab
    {
        get
        {
            return _fortumoFRInfoServicePrefab;
        }
        set
        {
            _fortumoFRInfoServicePrefab = value;
        }
    }

    public GameObject FortumoFRCancelInfoPrefab
    {
        get
        {
            return _fortumoFRCancelInfoPrefab;
        }
        set
        {
            _fortumoFRCancelInfoPrefab = value;
        }
    }

    public GameObject FortumoFRSettingsScreenPrefab
    {
        get
        {
            return _fortumoFRSettingsScreenPrefab;
        }
        set
        {
            _fortumoFRSettingsScreenPrefab = value;
        }
    }

    public GameObject FreeMinutesPopupPrefab
    {
        get
        {
            return _freeMinutesPopupPrefab;
        }
        set
        {
            _freeMinutesPopupPrefab = value;
        }
    }

    public GameObject FreeMinutesOverPopupPrefab
    {
        get
        {
            return _freeMinutesOverPopupPrefab;
        }
        set
        {
            _freeMinutesOverPopupPrefab = value;
        }
    }

    public GameObject FreeDaysWonPopupPrefab
    {
        get
        {
            return _freeDaysWonPopupPrefab;
        }
        set
        {
            _freeDaysWonPopupPrefab = value;
        }
    }

    /// <summary>
    /// Cached result of the scene lookup; it stays null until Instance finds a WindowsManager in
    /// the scene.
    /// </summary>
    private static WindowsManager _instance;
    /// <summary>
    /// Lazily located accessor; callers must handle a null result, since nothing here creates a
    /// manager when the scene has none.
    /// </summary>
    public static WindowsManager Instance
    {
        get
        {
            // The search with FindObjectOfType runs only while the cache is empty, so after the
            // first successful lookup later reads are a plain field return.
            if (_instance == null)
            {
                _instance = (WindowsManager)FindObjectOfType(typeof(WindowsManager));
                if (_instance == null)
                {
                    // A missing manager is only logged, not thrown, and the warning repeats on
                    // every access until one exists.
                    Debug.LogWarning("WindowsManager: Something is realy wrong here!");
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Runs before any Show call from other scripts' Start, which matters because every popup path
    /// reads _windowsList.
    /// </summary>
    private void Awake()
    {
        // Keeps the manager, and thereby the window stack and drag-block state, alive across scene
        // loads.
        GameObject.DontDestroyOnLoad(this);
        // The stack is created here rather than at its declaration, so calling GetStackSize or
        // ShowPopup before Awake throws on a null list.
        _windowsList = new List<WindowWrapper>();
    }

    /// <summary>
    /// Returns the most recently pushed blocking wrapper, or null when none is open; only blocking
    /// popups are in the list, so non-blocking ones never become the top.
    /// </summary>
    private WindowWrapper GetStackTop()
    {
        if (GetStackSize() > 0)
        {
            return _windowsList[_windowsList.Count - 1];
        }

        return null;
    }

    /// <summary>
    /// Counts open blocking windows only; informational popups shown with blockAll false are not
    /// included.
    /// </summary>
    public int GetStackSize()
    {
        return _windowsList.Count;
    }

    /// <summary>
    /// Convenience overload that shows a non-blocking information popup: its wrapper collider is
    /// disabled and it is not pushed onto the stack.
    /// </summary>
    public void ShowInformationPopup(string message, float time)
    {
        ShowInformationPopup(message, time, false);
    }

    /// <summary>
    /// The popup is set up with an empty button text and no callback, then given a lifetime in the
    /// same time unit that InformationPopup.SetTimer takes.
    /// </summary>
    public void ShowInformationPopup(string message, float time, bool blockAll)
    {
        // The prefab's InformationPopup component is what ShowPopup clones; the as-cast yields
        // null if the returned popup is of another type, which the check below skips.
        InformationPopup infoPopup = ShowPopup(_informationPopupPrefab.GetComponent<InformationPopup>(), blockAll) as InformationPopup;
        if (infoPopup != null)
        {
            infoPopup.SetupPopup(message, string.Empty, null);
            infoPopup.SetTimer(time);
        }
    }

    /// <summary>
    /// Always non-blocking, like the two-argument overload, but passes button text and a callback
    /// through to the popup alongside the timer.
    /// </summary>
    public void ShowInformationPopupWithButton(string message, string buttonText, Action callback, float time) 
    {
        InformationPopup infoPopup = ShowPopup(_informationPopupPrefab.GetComponent<InformationPopup>(), false) as InformationPopup;
        if (infoPopup != null)
        {
            infoPopup.SetupPopup(message, buttonText, callback);
            infoPopup.SetTimer(time);
        }
    }

    /// <summary>
    /// Chooses among six subscription prefabs by action.Template and shows the result as a blocking
    /// window, then hands the whole action to the popup.
    /// </summary>
    public void ShowSubscriptionPopup(ShowSubscriptionPopupAction action)
    {
        SubscriptionPopup subscriptionPopup = null;
        // Purple, Orange, OrangeGooglePlay, OrangeGooglePlayPartnerRestore and OrangeFortumo each
        // map to their own prefab.
        switch (action.Template)
        {
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.Purple:
                subscriptionPopup = ShowPopup(_subscriptionPopupPurplePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.Orange:
                subscriptionPopup = ShowPopup(_subscriptionPopupOrangePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.OrangeGooglePlay:
                subscriptionPopup = ShowPopup(_subscriptionPopupOrangeGooglePlayPrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.OrangeGooglePlayPartnerRestore:
                subscriptionPopup = ShowPopup(_subscriptionPopupOrangeGooglePlayPartnerRestorePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            case ShowSubscriptionPopupAction.SubscriptionPopupTemplate.OrangeFortumo:
                subscriptionPopup = ShowPopup(_subscriptionPopupOrangeFortumoPrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
            // Any other template value, including White and values added to the enum later, falls
            // back to the white prefab.
            default:
                subscriptionPopup = ShowPopup(_subscriptionPopupWhitePrefab.GetComponent<SubscriptionPopup>(), true) as SubscriptionPopup;
                break;
        }

        // SetupPopup is reached only when a popup came back from ShowPopup.
        if (subscriptionPopup != null)
        {
            subscriptionPopup.SetupPopup(action);
        }
    }

    /// <summary>
    /// Shorthand for the sized overload with AlertPopup.PopupSize.Base.
    /// </summary>
    public void ShowAlertPopup(
        string titleKey,
        string messageKey,
        string leftButtonTextKey,
        string rightButtonTextKey, 
        Action leftAction,
        Action rightAction)
    {
        ShowAlertPopup(AlertPopup.PopupSize.Base, titleKey, messageKey, leftButtonTextKey, rightButtonTextKey, leftAction, rightAction);
    }
    
    /// <summary>
    /// The string parameters are localization keys; they are translated just before setup, after
    /// the popup already exists.
    /// </summary>
    public void ShowAlertPopup(
        AlertPopup.PopupSize size,
        string titleKey,
        string messageKey,
        string leftButtonTextKey,
        string rightButtonTextKey, 
        Action leftAction,
        Action rightAction)
    {
        // Blocking: the alert joins the stack and disables world and wagon dragging until it
        // closes.
        AlertPopup alertPopup = ShowPopup(_alertPopupPrefab.GetComponent<AlertPopup>(), true) as AlertPopup;
        if (alertPopup != null)
        {
            // When LocationProvider.Instance is null the keys are passed through unchanged and
            // shown as raw text.
            if (LocationProvider.Instance != null)
            {
                titleKey = LocationProvider.Instance.GetString(titleKey);
                messageKey = LocationProvider.Instance.GetString(messageKey);
                leftButtonTextKey = LocationProvider.Instance.GetString(leftButtonTextKey);
                rightButtonTextKey = LocationProvider.Instance.GetString(rightButtonTextKey);
            }

            alertPopup.SetupPopup(size, titleKey, messageKey, leftButtonTextKey, rightButtonTextKey, leftAction, rightAction);
        }
    }

    /// <summary>
    /// One-button variant of the alert; the action defaults to null when the caller only needs to
    /// dismiss the popup.
    /// </summary>
    public void ShowAlertPopupOneButton(
        string titleKey,
        string messageKey,
        string buttonTextKey,
        Action action = null)
    {
        AlertPopupOneButton alertPopup = ShowPopup(_alertPopupOneButtonPrefab.GetComponent<AlertPopupOneButton>(), true) as AlertPopupOneButton;
        if (alertPopup != null)
        {
            if (LocationProvider.Instance != null)
            {
                titleKey = LocationProvider.Instance.GetString(titleKey);
                messageKey = LocationProvider.Instance.GetString(messageKey);
                buttonTextKey = LocationProvider.Instance.GetString(buttonTextKey);
            }

            alertPopup.SetupPopup(titleKey, messageKey, buttonTextKey, action);
        }
    }

    /// <summary>
    /// Reference to the loading popup currently shown by this manager; it doubles as the guard that
    /// keeps at most one open at a time.
    /// </summary>
    private LoadingPopup _loadingPopupInstance;
    /// <summary>
    /// Repeated calls while a loading popup is open do nothing, so nested loading requests do not
    /// stack extra windows.
    /// </summary>
    public void ShowLoadingPopup()
    {
        // Only a null reference allows a new popup, so HideLoadingPopup must clear it before
        // another can appear.
        if (_loadingPopupInstance == null)
        {
            _loadingPopupInstance = ShowPopup(_loadingPopupPrefab.GetComponent<LoadingPopup>(), true) as LoadingPopup;
            if (_loadingPopupInstance != null)
            {
                _loadingPopupInstance.Show();
            }
        }
    }

    /// <summary>
    /// Calls Hide on the tracked popup; whether that also pops its wrapper from the stack depends
    /// on the popup invoking the close callback given in ShowPopup.
    /// </summary>
    public void HideLoadingPopup()
    {
        if (_loadingPopupInstance != null)
        {
            _loadingPopupInstance.Hide();
            // Clearing the reference lets the next ShowLoadingPopup create a fresh instance.
            _loadingPopupInstance = null;
        }
    }

    /// <summary>
    /// Tracks the settings screen most recently opened so HideSettingsScreen can fade it out.
    /// </summary>
    private SettingsScreen _settingsScreenInstance;
    public void ShowSettingsScreen()
    {
        // The content location code "FR" selects the Fortumo FR settings prefab; every other code
        // uses the standard settings prefab.
        if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR"))
        {
            _settingsScreenInstance = ShowPopup(_fortumoFRSettingsScreenPrefab.GetComponent<SettingsScreen>(), true) as SettingsScreen;
        }
        else
        {
            _settingsScreenInstance = ShowPopup(_settingsScreenPrefab.GetComponent<SettingsScreen>(), true) as SettingsScreen;
        }

        if (_settingsScreenInstance != null)
        {
            // The screen starts hidden until told to fade in; ShowPopup only opens it.
            _settingsScreenInstance.ChangeState(SettingsScreen.ScreenState.FadeIn);
        }
    }

    /// <summary>
    /// Only the last screen opened through ShowSettingsScreen is reached; if two were shown, the
    /// first is no longer referenced here.
    /// </summary>
    public void HideSettingsScreen()
    {
        if (_settingsScreenInstance != null)
        {
            _settingsScreenInstance.ChangeState(SettingsScreen.ScreenState.FadeOut);
            // Cleared right after starting the fade-out, so a second call does nothing instead of
            // fading the same screen again.
            _settingsScreenInstance = null;
        }
    }

    /// <summary>
    /// Opens the opinion/help/support selection screen as a blocking window, with a null setup
    /// argument, then fades it in.
    /// </summary>
    public void ShowFeedBackHelpSupportSelectionScreen()
    {
        var feedBackHelpSupportScreenInstance = ShowPopup(_opinionHelpSupportSelectionScreen.GetComponent<OpinionHelpSupportPopup>(), true) as OpinionHelpSupportPopup;
        if (feedBackHelpSupportScreenInstance != null)
        {
            // Setup runs before the fade-in so the screen is configured before it becomes visible.
            feedBackHelpSupportScreenInstance.SetupPopup(null);
            feedBackHelpSupportScreenInstance.ChangeState(OpinionHelpSupportPopup.ScreenState.FadeIn);
        }
    }

    /// <summary>
    /// No reference is kept, so this screen can only be closed by its own logic, not from this
    /// manager.
    /// </summary>
    public void ShowFeedbackScreen()
    {
        FeedbackScreen feedbackScreenInstance = ShowPopup(_feedbackScreenPrefab.GetComponent<FeedbackScreen>(), true) as FeedbackScreen;
        if (feedbackScreenInstance != null)
        {
            feedbackScreenInstance.ChangeState(FeedbackScreen.ScreenState.FadeIn);
        }
    }

    /// <summary>
    /// Kept so HidePromocodeScreen can fade out the screen most recently opened.
    /// </summary>
    private PromocodeScreen _promocodeScreenInstance;
    public void ShowPromocodeScreen()
    {
        // Each call opens a new screen and overwrites the reference, in the same way as the
        // settings screen.
        _promocodeScreenInstance = ShowPopup(_promocodeScreenPrefab.GetComponent<PromocodeScreen>(), true) as PromocodeScreen;
        if (_promocodeScreenInstance != null)
        {
            _promocodeScreenInstance.ChangeState(PromocodeScreen.ScreenState.FadeIn);
        }
    }

    /// <summary>
    /// Starts the fade-out and forgets the screen; calling it again with nothing tracked is a
    /// no-op.
    /// </summary>
    public void HidePromocodeScreen()
    {
        if (_promocodeScreenInstance != null)
        {
            _promocodeScreenInstance.ChangeState(PromocodeScreen.ScreenState.FadeOut);
            _promocodeScreenInstance = null;
        }
    }

    /// <summary>
    /// Shows the load-new-data screen as a blocking window and starts its Load right away; the
    /// caller gets no handle to it.
    /// </summary>
    public void ShowLoadNewDataScreen()
    {
        LoadNewDataScreen loadNewDataScreenInstance = ShowPopup(_loadNewDataScreenPrefab.GetComponent<LoadNewDataScreen>(), true) as LoadNewDataScreen;
        if (loadNewDataScreenInstance != null)
        {
            loadNewDataScreenInstance.Load();
        }
    }

    /// <summary>
    /// Returns the popup so the caller can control it, and passes onClose into its Show; the return
    /// value is null when no popup could be created.
    /// </summary>
    public FullScreenWaitPopup ShowFullScreenWaitPopup(Action onClose)
    {
        FullScreenWaitPopup fullScreenWaitPopup = ShowPopup(_fullScreenWaitPopupPrefab.GetComponent<FullScreenWaitPopup>(), true) as FullScreenWaitPopup;
        if (fullScreenWaitPopup != null)
        {
            fullScreenWaitPopup.Show(onClose);

        }

        // Returned even when null, so callers must check before using it.
        return fullScreenWaitPopup;
    }

    /// <summary>
    /// Same legal text prefab as the information variant, but configured with agree and disagree
    /// callbacks.
    /// </summary>
    public void ShowLegalTextConfirmationPopup(Action agreeCallback, Action disagreeCallback)
    {
        LegalTextPopup legalTextPopup = ShowPopup(_legalTextPopupPrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        if (legalTextPopup != null)
        {
            legalTextPopup.SetupPopup(agreeCallback, disagreeCallback);
        }
    }

    /// <summary>
    /// Reuses the legal text prefab with the parameterless SetupPopup overload.
    /// </summary>
    public void ShowLegalTextInformationPopup()
    {
        LegalTextPopup legalTextPopup = ShowPopup(_legalTextPopupPrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        if (legalTextPopup != null)
        {
            legalTextPopup.SetupPopup();
        }
    }

    /// <summary>
    /// Forwards the two callbacks plus the DataUseHelper location into a blocking data-use popup.
    /// </summary>
    public void ShowDataUseTextPopup(Action agreeCallback, Action disagreeCallback, DataUseHelper.DataUseLocation location)
    {
        DataUseTextPopup dataUseTextPopup = ShowPopup(_dataUseTextPopupPrefab.GetComponent<DataUseTextPopup>(), true) as DataUseTextPopup;
        if (dataUseTextPopup != null)
        {
            dataUseTextPopup.SetupPopup(agreeCallback, disagreeCallback, location);
        }
    }

    /// <summary>
    /// Dispatches on the flow template: Orange gets the orange phone-input popup, and every other
    /// template gets the blue one, with the same six arguments.
    /// </summary>
    public CarrierBillingPhoneInputPopup CreateCarrierBillingPhoneInputPopup(
        string ddd, 
        string phone, 
        List<string> dddNineDigits,
        bool submitImmediately,
        Action<string, string> submitButtonCallback,
        Action closeCallback,
        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        // Only Orange is tested, so any further template values end up on the blue path.
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            return CreateCarrierBillingPhoneInputOrangePopup(
                ddd,
                phone,
                dddNineDigits,
                submitImmediately,
                submitButtonCallback,
                closeCallback);
        }

        return CreateCarrierBillingPhoneInputBluePopup(
                ddd,
                phone,
                dddNineDigits,
                submitImmediately,
                submitButtonCallback,
                closeCallback);
    }

    /// <summary>
    /// Blue variant of the phone-input popup, returned so the caller can keep driving it.
    /// </summary>
    private CarrierBillingPhoneInputBluePopup CreateCarrierBillingPhoneInputBluePopup(
        string ddd, 
        string phone, 
        List<string> dddNineDigits,
        bool submitImmediately,
        Action<string, string> submitButtonCallback,
        Action closeCallback)
    {
        // The blue prefab is reached indirectly: the serialized object carries a
        // ProductPrefabLinkTool whose PrefabToLink holds the actual
        // CarrierBillingPhoneInputBluePopup that ShowPopup clones.
        CarrierBillingPhoneInputBluePopup carrierInputPopup = ShowPopup(_carrierBillingPhoneInputBluePopupPrefab.GetComponent<ProductPrefabLinkTool>().PrefabToLink.gameObject.GetComponent<CarrierBillingPhoneInputBluePopup>(), true) as CarrierBillingPhoneInputBluePopup;
        if (carrierInputPopup != null)
        {
            carrierInputPopup.SetupPopup(
                ddd,
                phone,
                dddNineDigits,
                submitImmediately,
                submitButtonCallback,
                closeCallback);
        }

        return carrierInputPopup;
    }

    /// <summary>
    /// Orange variant; unlike the blue one, its component is read directly from the serialized
    /// prefab.
    /// </summary>
    private CarrierBillingPhoneInputOrangePopup CreateCarrierBillingPhoneInputOrangePopup(
        string ddd,
        string phone,
        List<string> dddNineDigits,
        bool submitImmediately,
        Action<string, string> submitButtonCallback,
        Action closeCallback)
    {
        CarrierBillingPhoneInputOrangePopup carrierInputPopup = ShowPopup(_carrierBillingPhoneInputOrangePopupPrefab.GetComponent<CarrierBillingPhoneInputOrangePopup>(), true) as CarrierBillingPhoneInputOrangePopup;
        if (carrierInputPopup != null)
        {
            carrierInputPopup.SetupPopup(
                ddd,
                phone,
                dddNineDigits,
                submitImmediately,
                submitButtonCallback,
                closeCallback);
        }

        return carrierInputPopup;
    }

    /// <summary>
    /// Phone-input popup for the orange partner-restore flow; it also receives the expected lengths
    /// for the two numbers and a link label with its URL.
    /// </summary>
    public CarrierBillingRestorePhoneInputOrangePopup CreatePartnerRestorePhoneInputOrangePopup(
        int dddLength, 
        string ddd, 
        int phoneLength, 
        string phone,
        List<string> dddNineDigits,
        string linkText,
        string linkUrl,
        Action<string, string> submitButtonCallback,
        Action closeCallback)
    {
        var carrierInputPopup = ShowPopup(_carrierBillingRestorePhoneInputOrangePopupPrefab.GetComponent<CarrierBillingRestorePhoneInputOrangePopup>(), true) as CarrierBillingRestorePhoneInputOrangePopup;

        if (carrierInputPopup != null)
        {
            carrierInputPopup.SetupPopup(
                dddLength,
                ddd,
                phoneLength,
                phone,
                dddNineDigits,
                linkText,
                linkUrl,
                submitButtonCallback,
                closeCallback);
        }

        return carrierInputPopup;
    }

    /// <summary>
    /// Dispatches on the flow template; the two variants take different callbacks, so some of the
    /// arguments are dropped depending on the branch.
    /// </summary>
    public CarrierBillingPinInputPopup CreateCarrierBillingPinInputPopup(
        string ddd, 
        string phone, 
        Action<string> submitCallback, 
        Action<string, string> pinCodeNotReceivedCallback,
        Action<string, string> correctPhoneCallback,
        Action<string, string> resendPinCallback,
        Action closeCallback,
        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        // The orange path forwards submit, pin-not-received and close, drops correctPhoneCallback
        // and resendPinCallback, and always passes hideBanners false.
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            return CreateCarrierBillingPinInputOrangePopup(
                ddd,
                phone,
                submitCallback,
                pinCodeNotReceivedCallback,
                closeCallback,
                false);
        }

        // The blue path forwards submit, correct-phone, resend and close, and drops
        // pinCodeNotReceivedCallback.
        return CreateCarrierBillingPinInputBluePopup(
            ddd,
            phone,
            submitCallback,
            correctPhoneCallback,
            resendPinCallback,
            closeCallback);
    }

    /// <summary>
    /// Blue PIN entry, with separate actions for correcting the phone number and resending the PIN,
    /// each receiving the two strings.
    /// </summary>
    private CarrierBillingPinInputBluePopup CreateCarrierBillingPinInputBluePopup(
        string ddd,
        string phone,
        Action<string> submitCallback,
        Action<string, string> correctPhoneCallback,
        Action<string, string> resendPinCallback,
        Action closeCallback)
    {
        CarrierBillingPinInputBluePopup pinInputPopup = ShowPopup(_carrierBillingPinInputBluePopupPrefab.GetComponent<CarrierBillingPinInputBluePopup>(), true) as CarrierBillingPinInputBluePopup;
        if (pinInputPopup != null)
        {
            pinInputPopup.SetupPopup(
                ddd,
                phone,
                submitCallback,
                correctPhoneCallback,
                resendPinCallback,
                closeCallback);
        }

        return pinInputPopup;
    }

    /// <summary>
    /// Public so flows can open the orange PIN entry directly and choose hideBanners, which
    /// defaults to false.
    /// </summary>
    public CarrierBillingPinInputOrangePopup CreateCarrierBillingPinInputOrangePopup(
        string ddd,
        string phone,
        Action<string> submitCallback,
        Action<string, string> pinCodeNotReceivedCallback,
        Action closeCallback,
        bool hideBanners = false)
    {
        CarrierBillingPinInputOrangePopup pinInputPopup = ShowPopup(_carrierBillingPinInputOrangePopupPrefab.GetComponent<CarrierBillingPinInputOrangePopup>(), true) as CarrierBillingPinInputOrangePopup;
        if (pinInputPopup != null)
        {
            pinInputPopup.SetupPopup(
                ddd,
                phone,
                submitCallback,
                pinCodeNotReceivedCallback,
                closeCallback,
                hideBanners);
        }

        return pinInputPopup;
    }

    /// <summary>
    /// Orange screen shown when a PIN did not arrive, offering resend or phone correction; its
    /// banners can be hidden the same way as on the PIN entry.
    /// </summary>
    public CarrierBillingPinNotReceivedOrangePopup CreateCarrierBillingPinNotReceivedPopup(
        string ddd, 
        string phone,
        Action<string, string> resendPinCodeCallback,
        Action<string, string> correctPhoneCallback,
        Action closeCallback,
        bool hideBanners = false)
    {
        CarrierBillingPinNotReceivedOrangePopup pinNotReceivedPopup = ShowPopup(_carrierBillingPinNotReceivedOrangePopup.GetComponent<CarrierBillingPinNotReceivedOrangePopup>(), true) as CarrierBillingPinNotReceivedOrangePopup;
        if (pinNotReceivedPopup != null)
        {
            pinNotReceivedPopup.SetupPopup(
                ddd,
                phone,
                resendPinCodeCallback,
                correctPhoneCallback,
                closeCallback,
                hideBanners);
        }

        return pinNotReceivedPopup;
    }

    /// <summary>
    /// Orange uses the orange success prefab, every other template uses the blue one, and both are
    /// set up with the optional close callback.
    /// </summary>
    public CarrierBillingSuccessPopup ShowCarrierBillingSuccessPopup(
        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate,
        Action closeCallback = null)
    {
        CarrierBillingSuccessPopup successPopup = null;
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            successPopup = ShowPopup(_carrierBillingSuccessOrangePopupPrefab.GetComponent<CarrierBillingSuccessPopup>(), true) as CarrierBillingSuccessPopup;
        }
        else
        {
            successPopup = ShowPopup(_carrierBillingSuccessBluePopupPrefab.GetComponent<CarrierBillingSuccessPopup>(), true) as CarrierBillingSuccessPopup;
        }

        if (successPopup != null)
        {
            successPopup.SetupPopup(closeCallback);
        }

        return successPopup;
    }

    /// <summary>
    /// Waiting popup chosen by flow template; Orange uses the orange prefab, anything else the blue
    /// one, with the same title and message.
    /// </summary>
    public WaitingPopup CreateWaitingPopup(
        string title,
        string message,
        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            return CreateWaitingOrangePopup(
                title,
                message);
        }

        return CreateWaitingBluePopup(
            title,
            message);
    }

    /// <summary>
    /// Blue waiting popup; both variants share the WaitingPopup type, so callers handle them the
    /// same way.
    /// </summary>
    private WaitingPopup CreateWaitingBluePopup(
        string title,
        string message)
    {
        WaitingPopup waitingPopup = ShowPopup(_waitingBluePopupPrefab.GetComponent<WaitingPopup>(), true) as WaitingPopup;
        if (waitingPopup != null)
        {
            waitingPopup.SetupPopup(title, message);
        }

        return waitingPopup;
    }

    /// <summary>
    /// Orange counterpart of CreateWaitingBluePopup, differing only in the prefab it clones.
    /// </summary>
    private WaitingPopup CreateWaitingOrangePopup(
        string title,
        string message)
    {
        WaitingPopup waitingPopup = ShowPopup(_waitingOrangePopupPrefab.GetComponent<WaitingPopup>(), true) as WaitingPopup;
        if (waitingPopup != null)
        {
            waitingPopup.SetupPopup(title, message);
        }

        return waitingPopup;
    }

    /// <summary>
    /// Overload of the one-button alert for subscription flows: no text or callback is passed, and
    /// its content comes from SetupPopup.
    /// </summary>
    public void ShowAlertPopupOneButton(SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        SubscriptionAlertPopupOneButton alertPopup = null;
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            alertPopup = ShowPopup(_orangeAlertPopupOneButtonPrefab.GetComponent<SubscriptionAlertPopupOneButton>(), true) as SubscriptionAlertPopupOneButton;
        }
        else
        {
            alertPopup = ShowPopup(_blueAlertPopupOneButtonPrefab.GetComponent<SubscriptionAlertPopupOneButton>(), true) as SubscriptionAlertPopupOneButton;
        }

        if (alertPopup != null)
        {
            alertPopup.SetupPopup();
        }
    }

    /// <summary>
    /// Blocking popup that receives the number of free minutes won as given, with no range check
    /// here.
    /// </summary>
    public void ShowWonFreeMinutesPopup(int freeMinutes)
    {
        FreeMinutesPopup freeMinutesPopup = null;
        freeMinutesPopup = ShowPopup(_freeMinutesPopupPrefab.GetComponent<FreeMinutesPopup>(), true) as FreeMinutesPopup;

        if (freeMinutesPopup != null)
        {
            freeMinutesPopup.SetupPopup(freeMinutes);
        }
    }

    /// <summary>
    /// Receives both the minute count and the number of free days rewarded, passing them through
    /// unchanged.
    /// </summary>
    public void ShowFreeMinutesOverPopup(int freeMinutes, int freeDaysRewarded)
    {
        FreeMinutesOverPopup freeMinutesOverPopup = null;
        freeMinutesOverPopup = ShowPopup(_freeMinutesOverPopupPrefab.GetComponent<FreeMinutesOverPopup>(), true) as FreeMinutesOverPopup;

        if (freeMinutesOverPopup != null)
        {
            freeMinutesOverPopup.SetupPopup(freeMinutes, freeDaysRewarded);
        }
    }

    /// <summary>
    /// Shows the free-days-won popup as a blocking window with the given day count.
    /// </summary>
    public void ShowFreeDaysWonPopup(int freeDays)
    {
        FreeDaysWonPopup freeDaysWonPopup = null;
        freeDaysWonPopup = ShowPopup(_freeDaysWonPopupPrefab.GetComponent<FreeDaysWonPopup>(), true) as FreeDaysWonPopup;

        if (freeDaysWonPopup != null)
        {
            freeDaysWonPopup.SetupPopup(freeDays);
        }
    }

    /// <summary>
    /// Yes/no opt-in: Orange template uses the orange prefab, anything else the blue one; both
    /// actions are forwarded unchanged.
    /// </summary>
    public void ShowOptInPopup(
        string title,
        string message,
        Action yesAction,
        Action noAction,
        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        OptInPopup optInPopup = null;
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            optInPopup = ShowPopup(_optInOrangePopupPrefab.GetComponent<OptInPopup>(), true) as OptInPopup;
        }
        else
        {
            optInPopup = ShowPopup(_optInBluePopupPrefab.GetComponent<OptInPopup>(), true) as OptInPopup;
        }

        if (optInPopup != null)
        {
            optInPopup.SetupPopup(
                title,
                message,
                yesAction,
                noAction);
        }
    }

    /// <summary>
    /// Message popup with caller-supplied button text; uses the same prefab as the overload below.
    /// </summary>
    public void ShowMessagePopup(
        string title,
        string message,
        string buttonText,
        Action okAction)
    {
        MessagePopup messagePopup = ShowPopup(_messagePopupPrefab.GetComponent<MessagePopup>(), true) as MessagePopup;
        if (messagePopup != null)
        {
            messagePopup.SetupPopup(
                title,
                message,
                buttonText,
                okAction);
        }
    }

    /// <summary>
    /// Variant without button text; the ok action defaults to null, leaving the button text to the
    /// three-argument SetupPopup.
    /// </summary>
    public void ShowMessagePopup(
        string title,
        string message,
        Action okAction = null)
    {
        MessagePopup messagePopup = ShowPopup(_messagePopupPrefab.GetComponent<MessagePopup>(), true) as MessagePopup;
        if (messagePopup != null)
        {
            messagePopup.SetupPopup(
                title,
                message,
                okAction);
        }
    }

    /// <summary>
    /// The second string is forwarded as messageKey, while title is passed as given; the popup is
    /// picked by flow template like the other blue/orange pairs.
    /// </summary>
    public void ShowSubscriptionConfirmation(
        string title,
        string messageKey,
        Action yesAction,
        SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
    {
        SubscriptionConfirmationPopup subscriptionConfirmationPopup = null;
        if (flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange)
        {
            subscriptionConfirmationPopup = ShowPopup(_subscriptionConfirmationOrangePopup.GetComponent<SubscriptionConfirmationPopup>(), true) as SubscriptionConfirmationPopup;
        }
        else
        {
            subscriptionConfirmationPopup = ShowPopup(_subscriptionConfirmationBluePopup.GetComponent<SubscriptionConfirmationPopup>(), true) as SubscriptionConfirmationPopup;
        }

        if (subscriptionConfirmationPopup != null)
        {
            subscriptionConfirmationPopup.SetupPopup(
            title,
            messageKey,
            yesAction);
        }
    }

    /// <summary>
    /// Gate that must be passed before onSuccessCallback runs; the popup receives the callback and
    /// decides when to fire it.
    /// </summary>
    public void ShowParentalGateOrangePopup(
        Action onSuccessCallback)
    {
        // With the gate disabled, the success callback fires at once and no popup or stack entry
        // is created.
        if (_disableParentalGate)
        {
            onSuccessCallback.Fire();
            return;
        }

        ParentalGateOrangePopup parentalGateOrangePopup = null;
        parentalGateOrangePopup = ShowPopup(_parentalGateOrangePopupPrefab.GetComponent<ParentalGateOrangePopup>(), true) as ParentalGateOrangePopup;

        if (parentalGateOrangePopup != null)
        {
            parentalGateOrangePopup.SetupPopup(onSuccessCallback);
        }
    }

    /// <summary>
    /// Success popup for the Fortumo FR flow; it uses its own prefab but the same
    /// CarrierBillingSuccessPopup type as ShowCarrierBillingSuccessPopup, so callers treat both
    /// alike.
    /// </summary>
    public CarrierBillingSuccessPopup ShowFortumoFRSuccessPopup(Action closeCallback = null)
    {
        CarrierBillingSuccessPopup successPopup = null;
        successPopup = ShowPopup(_fortumoFRSuccessBluePopupPrefab.GetComponent<CarrierBillingSuccessPopup>(), true) as CarrierBillingSuccessPopup;

        if (successPopup != null)
        {
            successPopup.SetupPopup(closeCallback);
        }

        return successPopup;
    }

    /// <summary>
    /// Shows the FR service information text using the LegalTextPopup behaviour with the
    /// parameterless setup.
    /// </summary>
    public void ShowFortumoFRInfoServicePopup()
    {
        LegalTextPopup legalTextPopup = ShowPopup(_fortumoFRInfoServicePrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        if (legalTextPopup != null)
        {
            legalTextPopup.SetupPopup();
        }
    }

    /// <summary>
    /// Same as the info-service popup but with the cancellation-information prefab.
    /// </summary>
    public void ShowFortumoFrCancelInfoPopup()
    {
        LegalTextPopup legalTextPopup = ShowPopup(_fortumoFRCancelInfoPrefab.GetComponent<LegalTextPopup>(), true) as LegalTextPopup;
        if (legalTextPopup != null)
        {
            legalTextPopup.SetupPopup();
        }
    }

    /// <summary>
    /// Core of every Show method: clones the wrapper and the popup, places them in depth order, and
    /// registers blocking popups on the stack; returns the new popup, or null when the wrapper
    /// clone has no WindowWrapper component.
    /// </summary>
    public AbstractPopup ShowPopup(AbstractPopup popupPrefab, bool blockAll)
    {

        // A new wrapper is created for each popup, so each window carries its own collider and
        // holder.
        GameObject windowWrapper = GameObject.Instantiate(_windowWrapperPrefab.gameObject);
        // Non-blocking popups lose the wrapper's collider, so input can still reach objects behind
        // them.
        if (!blockAll)
        {
            windowWrapper.GetComponent<WindowWrapper>().DisableColider();
        }

        // The top is read before the new wrapper is pushed, so the new window is placed relative
        // to the previous blocking window.
        WindowWrapper lastWrapper = GetStackTop();
        // Scaling by orthographicSize keeps the wrapper's screen size matched to the camera zoom;
        // with size 5 a unit-scale wrapper becomes 5 units.
        windowWrapper.transform.localScale *= _camera.orthographicSize;

        Vector3 newPosition = Vector3.zero;

        // Stacked placement: same x and y as the top window, _distanceBetweenWindows closer on
        // negative z, which keeps each newer window in front of older ones for a camera looking
        // toward positive z.
        if (lastWrapper != null)
        {
            newPosition = lastWrapper.transform.position;
            newPosition.z = newPosition.z - _distanceBetweenWindows;
        }
        else
        {
            // First window: camera x and y, pushed _offset along z so it sits in the camera's
            // view.
            newPosition = _camera.transform.position;
            newPosition.z = newPosition.z + _offset;
        }

        windowWrapper.transform.position = newPosition;

        // Read again from the clone; if the wrapper prefab lacks WindowWrapper, nothing below runs
        // and null is returned.
        WindowWrapper wrapper = windowWrapper.GetComponent<WindowWrapper>();
        AbstractPopup popup = null;
        if (wrapper != null)
        {
            // The popup clone starts as a separate root object and is then moved under the
            // wrapper.
            GameObject popupContainer = GameObject.Instantiate(popupPrefab.gameObject);
            // SetParentAndCopyTransform places the popup under the wrapper's WindowHolder, so the
            // popup takes the wrapper's scale and position.
            popupContainer.transform.SetParentAndCopyTransform(wrapper.WindowHolder.transform);

            popup = popupContainer.GetComponent<AbstractPopup>();

            // Only blocking popups get a close callback; non-blocking ones are never on the stack
            // and so have nothing to remove.
            if (blockAll)
            {
                // Pushed before Open so that ClosePopup, if the popup closes during Open, finds
                // the wrapper in the list.
                _windowsList.Add(wrapper);
                WorldManager.BlockDrag = true;
                WagonManager.BlockDrag = true;
                // ClosePopup is passed as the close callback; the popup must call it with this
                // wrapper or the stack and the drag blocks stay set.
                popup.Open(ClosePopup, wrapper);
            }
            else
            {
                // A null callback means closing this popup leaves the stack and drag state
                // unchanged.
                popup.Open(null, wrapper);
            }
        }

        // Null when the wrapper had no WindowWrapper component; the Show methods cast this result
        // and skip setup on null.
        return popup;
    }

    /// <summary>
    /// Close callback for blocking popups: removes the wrapper wherever it sits in the list, so
    /// windows may close out of order.
    /// </summary>
    public void ClosePopup(WindowWrapper wrapper)
    {
        // List.Remove ignores a wrapper that is not present, so a repeated close leaves the list
        // unchanged.
        _windowsList.Remove(wrapper);

        // Dragging comes back only after the last blocking window closes, so nested popups keep it
        // off until all are gone.
        if (_windowsList.Count == 0)
        {
            WorldManager.BlockDrag = false;
            WagonManager.BlockDrag = false;
        }
    }

    /// <summary>
    /// Public switch read by ShowParentalGateOrangePopup; when true, the success callback runs
    /// without showing the gate.
    /// </summary>
    public bool _disableParentalGate = false;

    /// <summary>
    /// Stack of open blocking wrappers, oldest first; its last element sets the position for the
    /// next window and its emptiness re-enables dragging.
    /// </summary>
    private List<WindowWrapper> _windowsList;
}
