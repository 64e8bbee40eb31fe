/*
 * Settings toggle bound to VideoManager.Download3G. The toggle starts from the stored value; on
 * each touch it logs the hit, plays the select sound when an audio manager exists and writes the
 * toggle's current state back.
 */
using UnityEngine;

public class ListItemThreeGDownload : FeatureBase {
    const string name = "ThreeGDownloadItem";

    public UILabel _title;
    public ToggleButton _toggleButton;
    private void Awake() {
        if (LocationProvider.Instance != null) {
            _title.text = LocationProvider.Instance.GetString("SettingsMenuItemThreeGDownload");
        }
        _toggleButton.CurrentState = VideoManager.Instance.Download3G;
        _toggleButton._touchNotification = ToggleThreeGDownload;
    }

    private void ToggleThreeGDownload() {
        LogFeatureHit (name, ContextState.Settings);
        if (AudioManager.Instance != null) {
            AudioManager.Instance.Play("Select", false);
        }
        VideoManager.Instance.Download3G = _toggleButton.CurrentState;
    }
    
    
}
