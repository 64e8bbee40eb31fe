/*
 * Settings list entry that labels itself from the localized string table. When tapped, it logs a
 * feature hit in the Settings context and opens the legal text popup through the window manager.
 */
using UnityEngine;

public class ListItemTermsAndConditions : FeatureBase {

    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake() {
        if (LocationProvider.Instance != null) {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemTermsAndConditions");
        }
        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler() {
        LogFeatureHit (name, ContextState.Settings);
        WindowsManager.Instance.ShowLegalTextInformationPopup ();
    }

    
}
