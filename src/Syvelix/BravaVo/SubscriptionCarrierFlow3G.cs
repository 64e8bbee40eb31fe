/*
 * Runs a one-click carrier subscription. Start installs three static callbacks on
 * CarrierIABManager before requesting the subscription, so handlers exist before any reply. Each
 * outcome clears all three callbacks, then raises successEvent, pendingEvent, or failEvent with an
 * empty message.
 */
namespace Syvelix.BravaVo {
	public class SubscriptionCarrierFlow3G : SubscriptionFlow {

		public System.Action pendingEvent;

		private string _sku;

		public SubscriptionCarrierFlow3G(string sku) {
			_sku = sku;
		}

		public override void Start() {
			CarrierIABManager.subscribeInOneClickSuccessEvent = SubscribeInOneClickSuccessEvent;
			CarrierIABManager.subscribeInOneClickPendingEvent = SubscribeInOneClickPendingEvent;
			CarrierIABManager.subscribeInOneClickFailEvent = SubscribeInOneClickFailEvent;

			CarrierIAB.SubscribeInOneClick(_sku);
		}

		private void SubscribeInOneClickSuccessEvent() {
			RemoveSubscribeInOneClickActions();
			successEvent.Fire();
		}

		private void SubscribeInOneClickPendingEvent() {
			RemoveSubscribeInOneClickActions();
			pendingEvent.Fire();
		}

		private void SubscribeInOneClickFailEvent() {
			RemoveSubscribeInOneClickActions();
			failEvent.Fire(string.Empty);
		}

		/// <summary>
		/// The callbacks are single static slots. Clearing them stops a later reply from reaching
		/// this instance, and starting another flow overwrites them.
		/// </summary>
		private void RemoveSubscribeInOneClickActions() {
			CarrierIABManager.subscribeInOneClickSuccessEvent = null;
			CarrierIABManager.subscribeInOneClickPendingEvent = null;
			CarrierIABManager.subscribeInOneClickFailEvent = null;
		}
	}
}
