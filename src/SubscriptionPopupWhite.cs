/*
 * White subscription popup that merges up to three messages into one label and places the white
 * content image. It also wires an optional terms and conditions link to the legal text popup.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class SubscriptionPopupWhite : SubscriptionPopup {

    public WhiteTemplateComponents _layoutComponents;

    public Clickable _termsAndConditions;

    override protected void SetupTexts() {
        ShowWhiteSubscriptionPopupAction showSubscriptionPopupAction = _showSubscriptionPopupAction as ShowWhiteSubscriptionPopupAction;
        
        string message = showSubscriptionPopupAction.Message1;
        // Messages 2 and 3 are each appended after a newline only when they are non-empty; for
        // example, Message1 "A", an empty Message2 and Message3 "C" give "A\nC".
        message += !string.IsNullOrEmpty(showSubscriptionPopupAction.Message2) ? "\n" + showSubscriptionPopupAction.Message2 : string.Empty;
        message += !string.IsNullOrEmpty(showSubscriptionPopupAction.Message3) ? "\n" + showSubscriptionPopupAction.Message3 : string.Empty;
        _layoutComponents.Title.text = showSubscriptionPopupAction.Title;
        _layoutComponents.Text01.text = message;
        _layoutComponents.RestoreText.text = showSubscriptionPopupAction.RestoreButtonText;
    }

    override protected void SetupImages() {
        _layoutComponents.SetupContentImage();
    }

    protected override void SetupCustomButtons()
    {
        if (_termsAndConditions != null)
            _termsAndConditions.AddMethodToCallOnClick(TermsAndConditionsCallback);
    }

    /// <summary>
    /// Acts only while the popup is waiting for input, so taps during its fades are ignored.
    /// </summary>
    protected void TermsAndConditionsCallback()
    {
        if (_state == ScreenState.WaitInput)
        {
            if(AudioManager.Instance != null){
                AudioManager.Instance.Play("Select", false);
            }
            WindowsManager.Instance.ShowLegalTextInformationPopup();
        }
    }
}
