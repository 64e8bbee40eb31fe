/*
 * Subscribes by SMS. Start installs the static success and fail callbacks, then sends the SMS for
 * the SKU. Either reply clears both callbacks before raising successEvent, or failEvent with an
 * empty message.
 */
namespace Syvelix.BravaVo {
	public class SubscriptionCarrierFlowSMS : SubscriptionFlow {

		private string _sku;

		public SubscriptionCarrierFlowSMS(string sku) {
			_sku = sku;
		}

		public override void Start() {
			CarrierIABManager.smsSucceededEvent = SMSSent;
			CarrierIABManager.smsFailedEvent = SMSFail;

			CarrierIAB.SendSMS(_sku);
		}

		public void SMSSent() {
			RemoveSendSMSActions();
			successEvent.Fire();
		}

		public void SMSFail() {
			RemoveSendSMSActions();
			failEvent.Fire(string.Empty);
		}

		private void RemoveSendSMSActions() {
			CarrierIABManager.smsSucceededEvent = null;
			CarrierIABManager.smsFailedEvent = null;
		}
	}
}
