/*
 * Orange subscription popup that copies the title, subtitle and restore text from the base class's
 * popup action into whichever of those labels the layout has assigned. It then places the orange
 * content image through its layout components.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class SubscriptionPopupOrange : SubscriptionPopup {

    public OrangeTemplateComponents _layoutComponents;

   	override protected void SetupTexts() {
        if (_layoutComponents.Title != null) {
			_layoutComponents.Title.text = _showSubscriptionPopupAction.Title;
        }
        if (_layoutComponents.Subtitle != null) {
			_layoutComponents.Subtitle.text = _showSubscriptionPopupAction.Subtitle;
        }
        if (_layoutComponents.RestoreText != null) {
			_layoutComponents.RestoreText.text = _showSubscriptionPopupAction.RestoreButtonText;
        }
    }

    override protected void SetupImages() {
        _layoutComponents.SetupContentImage();
    }
}
