using UnityEngine;

public class VolumeButton : GraphicalButton {
    
    /// <summary>
    /// Starts unmuted; each release toggles the state, so the first release mutes.
    /// </summary>
    private bool isMute = false;
    
    void OnPress(bool isDown)
    {
		LogFeatureHit(this.name, FeatureBase.ContextState.ParentMenu);
			
        base.OnPress(isDown);
        
        // handle on press considering only when release the button.
        if (!isDown)
        {
            // Toggles even without an AudioManager, so the flag can drift from the actual audio
            // state.
            isMute = !isMute;
            if (AudioManager.Instance != null)
            {
                // Play sound
                AudioManager.Instance.Play("Select");

                // Mute music and effects
                AudioManager.Instance.SetMute(isMute);


            }
        }
    }
}
