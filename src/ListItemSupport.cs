/*
 * Settings list entry that logs a feature hit under "SupportItem" and opens an external help page.
 * It opens a separate page when the current content location code is "BR".
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class ListItemSupport : FeatureBase {
    /// <summary>
    /// Hides the name property inherited from UnityEngine.Object, so hits from this item are logged
    /// with this constant.
    /// </summary>
    const string name = "SupportItem";
    
    public UILabel _title;
    public SettingsScreenListButton _button;

    private void Awake() {
        if (LocationProvider.Instance != null) {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemSupport");
        }
        _button = _button.GetComponent<SettingsScreenListButton>();
        _button.TouchNotification = TouchNotificationHandler;
    }

    public void TouchNotificationHandler() {
        LogFeatureHit (name, ContextState.Settings);
        if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("BR")) {
            Application.OpenURL("http://help.vendor.example/hc/pt-br");
        } else {
            Application.OpenURL("http://help.vendor.example/hc/");
        }
    }

    
}
