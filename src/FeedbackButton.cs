/*
 * On release, plays a select sound and opens the feedback selection screen behind a parental gate.
 */
using UnityEngine;

public class FeedbackButton : GraphicalButton
{
	void OnPress(bool isDown)
	{
        // Logged for both the press and the release event.
        LogFeatureHit(name, FeatureBase.ContextState.ParentMenu);

		base.OnPress(isDown);
		if (!isDown)
		{	
			if (AudioManager.Instance != null) AudioManager.Instance.Play("Select", false);
            WindowsManager.Instance.ShowParentalGateOrangePopup(WindowsManager.Instance.ShowFeedBackHelpSupportSelectionScreen);
		}
	}
}
