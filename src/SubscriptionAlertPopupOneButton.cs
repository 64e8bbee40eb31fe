/*
 * One-button popup telling the user that a carrier billing subscription is pending. SetupPopup
 * makes both the close and OK buttons close the popup and fills the texts from the localized
 * string table. The orange template uses its own message and button keys and leaves the title as
 * laid out; any other template also sets the title.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class SubscriptionAlertPopupOneButton : AbstractPopup {
	public Clickable _closeButton;
	public Clickable _okButton;

	public SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;
	
	public UILabel _title;
	public UILabel _message;
	public UILabel _okButtonLabel;
    
    public void SetupPopup() {
		_closeButton.AddMethodToCallOnClick(Close);
		_okButton.AddMethodToCallOnClick(Close);

		if (_flowTemplate == SubscriptionAction.SubscriptionPopupFlowTemplate.Orange){
			_message.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionMessageOrange");
			_okButtonLabel.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionButtonLabelOrange");
		}
		else{
			_title.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionTitle");
			_message.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionMessage");
			_okButtonLabel.text = LocationProvider.Instance.GetString("CarrierBillingPendingSubscriptionButtonLabel");
		}
    }
    
    /**
	* AbstractPopup
	*/
	override public IEnumerator Init() {
		yield return null;
	}
	
	override public IEnumerator Exit() {
		yield return null;
	}
}
