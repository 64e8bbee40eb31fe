/*
 * Settings list entry that either subscribes or cancels, depending on the current subscription
 * state. When the user is not subscribed, a tap closes settings and hands off to the scenario
 * manager. When subscribed, it asks for confirmation and then cancels through the carrier billing
 * layer, pointing the static result callbacks back here and clearing them once either result
 * arrives.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class ListItemSubscriptionPanel : MonoBehaviour {
    public UILabel _title;
    public SettingsScreenListButton _button;
    public SettingsScreenBackButton _settingsBackButton;

    /// <summary>
    /// The label is chosen once when the item wakes, so it shows the subscription state at that
    /// moment only.
    /// </summary>
    private void Awake() {
        if (LocationProvider.Instance != null) {
            if (SubscriptionManager.Instance.Subscribed) {
                _title.text = LocationProvider.Instance.GetString("SettingsMenuItemCancelSubscription");    
            } else {
                _title.text = LocationProvider.Instance.GetString("SettingsMenuItemSubscribe");    
            }
        }
        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler() {
        if (SubscriptionManager.Instance.Subscribed) {
            WindowsManager.Instance.ShowAlertPopup("SettingsMenuItemCancelSubscription", "AlertPopupCancelSubscription", "No", "Yes", null, CancelSubscription);
        } else {
            Subscribe();
        }
    }

    /// <summary>
    /// Settings are closed before the subscription flow starts, and the origin is recorded as
    /// Settings with an empty detail string.
    /// </summary>
    void Subscribe() {
        CloseSettings();
        SubscriptionUtils.SetOrigin(SubscriptionUtils.OriginType.Settings, string.Empty);
        ScenarioManager.Instance.HandleOnClickSettingsSubscription();
    }

    /// <summary>
    /// The loading popup stays up until CancelCommonPart hides it on either callback.
    /// </summary>
    void CancelSubscription() {
        WindowsManager.Instance.ShowLoadingPopup();
        CarrierIABManager.cancelFailedEvent = CancelFailed;
        CarrierIABManager.cancelSucceededEvent = CancelSucceeded;
        CarrierIAB.Cancel();
    }

    /// <summary>
    /// CloseSettings runs here and runs again as the OK callback of the result alert.
    /// </summary>
    void CancelSucceeded() {
        CancelCommonPart();
        CloseSettings();
        WindowsManager.Instance.ShowAlertPopupOneButton("AlertPopupOneButtonSubscriptionCancelledTitle", "AlertPopupOneButtonSubscriptionCancelledMsg", "OK", CloseSettings);
    }

    void CancelFailed(string text) {
        CancelCommonPart();
        CloseSettings();
        WindowsManager.Instance.ShowAlertPopupOneButton("AlertPopupOneButtonSubscriptionErrorTitle", "AlertPopupOneButtonSubscriptionErrorMsg", "OK", null);
    }

    /// <summary>
    /// Clears the static callbacks so that a later cancellation started elsewhere does not call
    /// back into this item.
    /// </summary>
    void CancelCommonPart () {
        CarrierIABManager.cancelFailedEvent = null;
        CarrierIABManager.cancelSucceededEvent = null;
        WindowsManager.Instance.HideLoadingPopup();
    }

    void CloseSettings () {
        _settingsBackButton.TouchNotification();
    }
}
