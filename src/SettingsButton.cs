using UnityEngine;

public class SettingsButton : GraphicalButton {
    
    /// <summary>
    /// Analytics are logged on both press and release; the action runs only on release.
    /// </summary>
    void OnPress(bool isDown)
    {
		LogFeatureHit(this.name, FeatureBase.ContextState.ParentMenu);
			
        base.OnPress(isDown);
        
        // handle on press considering only when release the button.
        if (!isDown) {
            // Play sound
            if (AudioManager.Instance != null) {
                AudioManager.Instance.Play("Select");
			}
			
			// Iniciar a screen
			WindowsManager.Instance.ShowParentalGateOrangePopup(WindowsManager.Instance.ShowSettingsScreen);
        }
    }
}
