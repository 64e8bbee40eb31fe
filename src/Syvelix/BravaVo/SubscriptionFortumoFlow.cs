/*
 * Fortumo subscription flow whose Start goes straight to the not-supported path: it clears
 * callbacks, closes any success popup and raises notSupportedEvent. The success handler marks the
 * user subscribed, shows a success popup and registers the SKU with Kiwi, which can later call the
 * fail handler. The fail handler undoes the subscribed state and closes the popup.
 */
namespace Syvelix.BravaVo {
	public class SubscriptionFortumoFlow : SubscriptionFlow {

		public System.Action<string> notSupportedEvent;

		private string _sku;
		/// <summary>
		/// Held only while the popup is open. The popup's close callback clears it, so the fail
		/// path does not close it again.
		/// </summary>
		private AbstractPopup _successPopup;

		public SubscriptionFortumoFlow(string sku) {
			_sku = sku;
		}

		public override void Start() {
			FortumoSubscriptionNotSupported();
		}

		public void RemoveFortumoCallbacks() {
			FortumoManager.Instance.SubscriptionSuccess = null;
			FortumoManager.Instance.SubscriptionFail = null;
		}

		public void FortumoSubscriptionSuccess() {
			RemoveFortumoCallbacks();
			
			SubscriptionManager.Instance.SetSubscribed(true, false);

			_successPopup = WindowsManager.Instance.ShowFortumoFRSuccessPopup(OnSuccessPopupClose);

			KiwiManager.Instance.SubscriptionInvalid = FortumoSubscriptionFail;
			KiwiManager.Instance.RegisterSubscription(_sku);
			successEvent.Fire();
		}

		public void FortumoSubscriptionFail() {
			RemoveFortumoCallbacks();
			
			KiwiManager.Instance.SubscriptionInvalid = null;

			if(_successPopup != null) {
				_successPopup.Close();
				_successPopup = null;
			}

			SubscriptionManager.Instance.SetSubscribed(false, false);

			WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("KiwiSubscriptionFailedTitle"), LocationProvider.Instance.GetString("KiwiSubscriptionFailedMessage"), null);
			failEvent.Fire(string.Empty);
		}

		public void FortumoSubscriptionNotSupported() {
			RemoveFortumoCallbacks();

			KiwiManager.Instance.SubscriptionInvalid = null;

			if(_successPopup != null) {
				_successPopup.Close();
				_successPopup = null;
			}

			notSupportedEvent.Fire(string.Empty);
		}

		private void OnSuccessPopupClose() {
			_successPopup = null;
		}
	}
}
