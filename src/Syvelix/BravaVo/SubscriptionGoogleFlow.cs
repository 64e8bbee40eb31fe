/*
 * Subscribes through Google Play billing. Start logs the origin screen. When subscriptions are
 * supported, it wires static purchase callbacks, sets the pause reason and requests the purchase;
 * otherwise it shows a message whose action opens the app's store page. The success handler logs
 * purchase details and records the subscription in SubscriptionManager, and the failure handler
 * logs the error. Both clear the callbacks first and reset the origin last.
 */
namespace Syvelix.BravaVo {
	using System.Collections.Generic;

	using UnityEngine;

	public class SubscriptionGoogleFlow : SubscriptionFlow {

		/// <summary>
		/// Store page opened from the not-supported message.
		/// </summary>
		private const string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.syvelix.bravavo";

		private string _sku;

		public SubscriptionGoogleFlow(string sku) {
			_sku = sku;
		}

		public override void Start() {
			Debug.Log ("[SubscriptionGoogleFlow] Start");
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("tela", SubscriptionUtils.GetStringOrigin());
			AnalyticsManager.Instance.LogEvent("NativePopup", param, 1, true);

			if(GoogleIABManager.Instance.AreSubscriptionsSupported()) {
				Debug.Log("[SubscriptionGoogleFlow] Subscribing with SKU: " + _sku);
				// This flag and PauseReason are both set before PurchaseProduct, so they already
				// hold when the purchase begins.
				SceneManager.Instance.DontReturnToWorld = true;

				// Callbacks are installed before PurchaseProduct so that even an immediate reply
				// reaches this instance.
				GoogleIABManager.purchaseSucceededEvent = PurchaseSuccess;
				GoogleIABManager.purchaseFailedEvent = PurchaseFail;

				SubscriptionManager.Instance.PauseReason = SubscriptionManager.PauseStatus.GooglePlaySubscription;

				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("Popup Type", AnalyticsManager.Instance.SubscriptionPopupType);
				parameters.Add("SKU", _sku);
				AnalyticsManager.Instance.LogEvent("Click to Subscribe", parameters, 8, true);

				GoogleIABManager.Instance.PurchaseProduct(_sku);
			} else {
				Debug.Log("[SubscriptionGoogleFlow] Subscription not supported");
				AnalyticsManager.Instance.LogEvent("Google Play account not set", 1);

				WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("GooglePlayNotSupportedTitleKey"),
					LocationProvider.Instance.GetString("GooglePlayNotSupportedMessageKey"),
					() => { Application.OpenURL(GooglePlayURL); });
			}
		}

		private void PurchaseSuccess(KiwiSubscription purchase) {
			RemovePurchaseActions();

			Debug.Log("googlePurchaseSucceededEvent: " + purchase);

			AnalyticsManager.Instance.LogEvent("Google Flow - Success", 1);

			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("produto", purchase.sku);
			parameters.Add("tela", SubscriptionUtils.GetStringOrigin());
			AnalyticsManager.Instance.LogEvent("Subscription - Sucesso Asinatura", parameters, 1, true);
			Dictionary<string, string> subscribedParameters = new Dictionary<string, string>();
			subscribedParameters.Add("Popup Type", AnalyticsManager.Instance.SubscriptionPopupType);
			subscribedParameters.Add("SKU", purchase.sku);
			subscribedParameters.Add("Trial", purchase.createdAsTrial.ToString());
			AnalyticsManager.Instance.LogEvent("Subscribed", subscribedParameters, 8, false);
			// The events above read the origin, so it is reset only after they are logged.
			SubscriptionUtils.ResetOrigin();
			SubscriptionManager.Instance.SetSubscribed(true, true);
		}

		private void PurchaseFail(string error) {
			RemovePurchaseActions();

			Dictionary<string, string> parameters = new Dictionary<string, string>();
			// The raw error string goes into the event unchanged.
			parameters.Add("tipo_erro", error);
			parameters.Add("tela", SubscriptionUtils.GetStringOrigin());
			AnalyticsManager.Instance.LogEvent("Subscription - Falha asinatura", parameters, 1, true);
			SubscriptionUtils.ResetOrigin();
		}

		private void RemovePurchaseActions() {
			GoogleIABManager.purchaseSucceededEvent = null;
			GoogleIABManager.purchaseFailedEvent = null;
		}
	}
}
