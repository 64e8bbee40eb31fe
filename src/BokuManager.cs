/*
 * BokuManager is a scene-persistent singleton that, on Android, gets a Java plugin object, starts
 * subscriptions through it and receives the results as callbacks that each take a string.
 * Subscribe hands the SKU to the plugin, opens a waiting popup and stores a pending flag of 1 in
 * PlayerPrefs. Every result callback closes that popup, and every one except OnSuccess resets the
 * flag to 0. OnRestore and SubscriptionSucceeded mark the user subscribed through
 * SubscriptionManager. The network and error callbacks show localized message popups.
 */
using System;
using static Syvelix.BravaVo.SubscriptionAction;
using Object = UnityEngine.Object;
using UnityEngine;

public class BokuManager : MonoBehaviour
{
    /// <summary>
    /// This is the only SKU placed in _skus.
    /// </summary>
    public const string SKU1 = "com.syvelix.bravavo.mozcaboku.1";

    private const string BokuProviderSubscriptionRestoredTitleKey = "BokuProviderSubscriptionRestoredTitle";
    private const string BokuProviderSubscriptionRestoredMessageKey = "BokuProviderSubscriptionRestoredMessage";

    private const string BokuProviderNetworkUnavailableTitleKey = "BokuProviderNetworkUnavailableTitle";
    private const string BokuProviderNetworkUnavailableMessageKey = "BokuProviderNetworkUnavailableMessage";

    private const string BokuProviderErrorTitleKey = "BokuProviderErrorTitle";
    private const string BokuProviderErrorMessageKey = "BokuProviderErrorMessage";

    /// <summary>
    /// This PlayerPrefs key holds 1 from Subscribe until a callback other than OnSuccess writes 0.
    /// </summary>
    private const string BokuPendingSubscriptionKey = "BokuPendingSubscriptionKey";

    /// <summary>
    /// Holds the first BokuManager to wake, or the one found lazily by Instance.
    /// </summary>
    private static BokuManager _instance;
    /// <summary>
    /// This stays null off Android, so Subscribe does nothing there.
    /// </summary>
    private AndroidJavaObject _plugin;
    private WaitingPopup _waitingPopup;

    private string[] _skus = {SKU1};

    public string[] Skus
    {
        get { return _skus; }
    }

    public static BokuManager Instance
    {
        get
        {
            // The lazy lookup covers access before any Awake has run. If no BokuManager is in the
            // scene, it logs a warning and returns null.
            if (_instance == null)
            {
                _instance = (BokuManager) FindObjectOfType(typeof(BokuManager));

                if (_instance == null)
                {
                    Debug.LogWarning("BokuManager: Something is realy wrong here!");
                }
            }

            return _instance;
        }
    }

    void Awake()
    {
        // A later BokuManager does not replace the first one, but it still survives scene loads.
        if(_instance == null)
            _instance = this;

        // Keeps the object alive across scene loads, so plugin callbacks still reach it after the
        // scene changes.
        DontDestroyOnLoad(this);

        if (Application.platform == RuntimePlatform.Android)
        {
            _plugin = new AndroidJavaClass("com.syvelix.bravavo.BokuPlugin").CallStatic<AndroidJavaObject>("instance");
        }
    }

    public void Subscribe(string sku)
    {
        if (_plugin != null)
        {
            // The plugin call comes first, so the popup and the pending flag only follow a call
            // that was actually made.
            _plugin.Call("subscribeBoku", sku);
            ShowWaitingPopup();
            SetAsPendingSubscription();
        }
    }

    private void SetAsPendingSubscription()
    {
        PlayerPrefs.SetInt(BokuPendingSubscriptionKey, 1);
        // Save writes the flag to disk right away instead of waiting for a normal application
        // quit.
        PlayerPrefs.Save();
    }

    private void SetAsUnpendingSubscription()
    {
        PlayerPrefs.SetInt(BokuPendingSubscriptionKey, 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only the popup closes here; the pending flag stays at 1 until a later callback clears it.
    /// </summary>
    public void OnSuccess(string optinUrl)
    {
        HideWaitingPopup();
    }

    public void OnNetworkUnavailable(string message)
    {
        HideWaitingPopup();
        SetAsUnpendingSubscription();
        
		WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString(BokuProviderNetworkUnavailableTitleKey),
		                                         LocationProvider.Instance.GetString(BokuProviderNetworkUnavailableMessageKey),
		                                         null);
        Debug.Log("[KiwiManager] BokuOnNetworkUnavailable: " + message);
    }

    public void OnError(string message)
    {
        HideWaitingPopup();
        SetAsUnpendingSubscription();
        
        WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString(BokuProviderErrorTitleKey),
		                                         LocationProvider.Instance.GetString(BokuProviderErrorMessageKey),
                                                 null);
        Debug.Log("[KiwiManager] BokuOnError: " + message);
    }

    public void OnRestore(string sku)
    {
        HideWaitingPopup();
        SetAsUnpendingSubscription();
        // OnRestore does the same as SubscriptionSucceeded, and in addition shows the
        // carrier-billing success popup.
        SubscriptionManager.Instance.SetSubscribed(true, false);
        
        WindowsManager.Instance.ShowCarrierBillingSuccessPopup(SubscriptionPopupFlowTemplate.Blue, null);
        Debug.Log("[KiwiManager] BokuOnRestore: " + sku);
    }

    public void SubscriptionSucceeded(string message)
    {
        HideWaitingPopup();
        SetAsUnpendingSubscription();
        SubscriptionManager.Instance.SetSubscribed(true, false);
        Debug.Log("[KiwiManager] SubscriptionSucceeded: " + message);
    }

    public void SubscriptionFailed(string message)
    {
        HideWaitingPopup();
        SetAsUnpendingSubscription();
        Debug.Log("[KiwiManager] SubscriptionFailed: " + message);
    }

    public void ExitWebview(string message)
    {
        HideWaitingPopup();
        SetAsUnpendingSubscription();
        Debug.Log("[KiwiManager] ExitWebview: " + message);
    }

    public static bool IsBokuSKU(string sku)
    {
        return false;
    }

    private void ShowWaitingPopup()
    {
        // The title and message are literal text, not localization keys looked up through
        // LocationProvider.
        _waitingPopup = WindowsManager.Instance.CreateWaitingPopup("Please Wait", 
                                                                   "Please Wait", 
                                                                   SubscriptionPopupFlowTemplate.Blue);
    }

    private void HideWaitingPopup()
    {
        // Clearing the field makes repeated calls harmless, because several callbacks may each try
        // to close the same popup.
        if (_waitingPopup != null)
        {
            _waitingPopup.Close();
            _waitingPopup = null;
        }
    }
}
