/*
 * Starts a Boku subscription by passing the stored SKU to BokuManager. No result callback is wired
 * here.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;

	public class SubscriptionBokuFlow : SubscriptionFlow {

		public System.Action<string> notSupportedEvent;

		private string _sku;

		public SubscriptionBokuFlow(string sku) {
			_sku = sku;
		}

		public override void Start() {
			BokuManager.Instance.Subscribe(_sku);
		}
	}
}
