/*
 * Purple subscription popup that casts the base popup action to ShowPurpleSubscriptionPopupAction.
 * It copies the title, subtitle, three messages and restore text into the matching labels without
 * null checks, then places the purple content image.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class SubscriptionPopupPurple : SubscriptionPopup {

    public PurpleTemplateComponents _layoutComponents;

    override protected void SetupTexts() {
        ShowPurpleSubscriptionPopupAction showSubscriptionPopupAction = _showSubscriptionPopupAction as ShowPurpleSubscriptionPopupAction;
        
        _layoutComponents.Title.text = showSubscriptionPopupAction.Title;
        _layoutComponents.Subtitle.text = showSubscriptionPopupAction.Subtitle;
		_layoutComponents.Text01.text = showSubscriptionPopupAction.Message1;
		_layoutComponents.Text02.text = showSubscriptionPopupAction.Message2;
		_layoutComponents.Text03.text = showSubscriptionPopupAction.Message3;
		_layoutComponents.RestoreText.text = showSubscriptionPopupAction.RestoreButtonText;
    }

    override protected void SetupImages() {
        _layoutComponents.SetupContentImage();
    }
}
