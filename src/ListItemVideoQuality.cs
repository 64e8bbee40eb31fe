/*
 * Settings toggle for high quality video. It starts from
 * PortabilityConstraints.UseHighResolutionVideos; on each touch it logs the hit, plays the select
 * sound when possible and stores the toggle state as 1 or 0 under the UseHighQualityVideos player
 * preference.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class ListItemVideoQuality : FeatureBase {
    const string name = "VideoQualityItem";

    public UILabel _title;
    public ToggleButton _toggleButton;
    private void Awake() {
        if (LocationProvider.Instance != null) {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemHighQualityVideo");
        }
        _toggleButton.CurrentState = PortabilityConstraints.UseHighResolutionVideos();
        _toggleButton._touchNotification = ToggleVideoQuality;
    }

    private void ToggleVideoQuality() {
        LogFeatureHit (name, ContextState.Settings);
        if (AudioManager.Instance != null) {
            AudioManager.Instance.Play("Select", false);
        }
        PlayerPrefs.SetInt("UseHighQualityVideos", _toggleButton.CurrentState ? 1 : 0);
        // Save writes the preference to disk immediately rather than waiting for the application
        // to quit.
        PlayerPrefs.Save();
    }
    
}
