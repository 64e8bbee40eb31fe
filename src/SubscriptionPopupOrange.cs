using UnityEngine;
using Syvelix.BravaVo;

/// <summary>
/// Orange template popup. Each label is optional and is skipped when it is not assigned.
/// </summary>
public class SubscriptionPopupOrange : SubscriptionPopup {

    public OrangeTemplateComponents _layoutComponents;

   	override protected void SetupTexts() {
		// This cast is only a rename; the Orange template uses the base action type.
		Syvelix.BravaVo.ShowSubscriptionPopupAction showSubscriptionPopupAction = _showSubscriptionPopupAction;

        if (_layoutComponents.Title != null) {
			_layoutComponents.Title.text = showSubscriptionPopupAction.Title;
        }
        if (_layoutComponents.Subtitle != null) {
			_layoutComponents.Subtitle.text = showSubscriptionPopupAction.Subtitle;
        }
        if (_layoutComponents.RestoreText != null) {
			_layoutComponents.RestoreText.text = showSubscriptionPopupAction.RestoreButtonText;
        }
    }

    override protected void SetupImages() {
        _layoutComponents.SetupContentImage();
    }
}
