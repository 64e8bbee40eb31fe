// Stand-in for the app's Java billing and partner plugins (com.syvelix.bravavo.GoogleIABPlugin,
// KiwiPlugin, ScenarioPlugin, CarrierIABPlugin, BokuPlugin; each reached through its static
// instance()). They answer through UnitySendMessage to the manager object of the same name, from
// Android.Billing: unpaid unless a test set another answer. ScenarioPlugin writes no scenario.
using UnityEngine;

namespace StandIn.Java.com.syvelix.bravavo
{
	public class GoogleIABPlugin
	{
		static readonly GoogleIABPlugin Instance = new GoogleIABPlugin();
		public static GoogleIABPlugin instance() { return Instance; }
	}

	public class ScenarioPlugin
	{
		static readonly ScenarioPlugin Instance = new ScenarioPlugin();
		public static ScenarioPlugin instance() { return Instance; }

		public void init(string scenarioFilePath, string embeddedScenarioFilePath, string language)
		{
			Debug.Log("[ScenarioPlugin] no scenario server: nothing written to " + scenarioFilePath);
		}

		public void updateScenario(int scenarioId)
		{
			Debug.Log("[ScenarioPlugin] no scenario server: scenario " + scenarioId + " not updated");
		}
	}

	public class KiwiPlugin
	{
		static readonly KiwiPlugin Instance = new KiwiPlugin();
		public static KiwiPlugin instance() { return Instance; }

		static void Reply(string method, string message) { Android.Send("KiwiManager", method, message, 0f); }

		public void validatePromocode(string code)
		{
			Android.Billing.Promocodes.TryGetValue(code, out string reply);
			Android.Send("SubscriptionManager", "PromocodeValidationCallback", reply ?? "", 0f);
		}

		public string getSubscriptionType() { return "None"; }
		public string getGoogleAccountEmail() { return ""; }
		public void registerSubscription(string sku) { Reply(sku == Android.Billing.KiwiSku ? "RegisterOnRegisteredSubscription" : "RegisterOnInvalidSubscription", sku); }
		public void restoreSubscription(string sku) { Reply(sku == Android.Billing.KiwiSku ? "RestoreOnRestoredSubscription" : "RestoreOnInvalidSubscription", sku); }
		public void checkSubscriptions() { Reply("OnCheckSubscriptionsSucceeded", Android.Billing.KiwiSku ?? ""); }

		public void synSubscription()
		{
			Debug.Log("[KiwiPlugin] synced: " + (Android.Billing.KiwiSku ?? "no subscription"));
		}
	}

	public class BokuPlugin
	{
		static readonly BokuPlugin Instance = new BokuPlugin();
		public static BokuPlugin instance() { return Instance; }

		public void subscribeBoku(string sku)
		{
			Android.Send("BokuManager", Android.Billing.ApproveBoku ? "SubscriptionSucceeded" : "SubscriptionFailed", sku, 0f);
		}
	}

	/// <summary>
	/// Carrier billing. A subscribe or restore waits PinCaptureSeconds for the PIN SMS, then asks
	/// for the PIN (…PinCodeCaptureTimedOut with the request JSON); the PIN is refused unless
	/// ApproveCarrierPin. The PIN request, SMS and one-click routes fail unless ApproveCarrierSim.
	/// </summary>
	public class CarrierIABPlugin
	{
		static readonly CarrierIABPlugin Instance = new CarrierIABPlugin();
		public static CarrierIABPlugin instance() { return Instance; }

		static void Reply(string method, string message, float delay = 0f) { Android.Send("CarrierIABManager", method, message, delay); }
		static float Capture(bool tryInterceptSms) { return tryInterceptSms ? Android.Billing.PinCaptureSeconds : 0f; }

		public void getAsyncCarrierId(string msisdn)
		{
			if (Settings.InternetReachability == NetworkReachability.NotReachable)
				Reply("GetCarrierFailed", "NO_INTERNET");
			else if (Android.Billing.CarrierId == null)
				Reply("GetCarrierFailed", "CARRIER_NOT_FOUND");
			else
				Reply("GetCarrierSuccess", Android.Billing.CarrierId);
		}

		public void subscribe(string json, string sku, bool tryInterceptSms) { Reply("SubscribePinCodeCaptureTimedOut", json, Capture(tryInterceptSms)); }
		public void restoreSubscription(string json, string sku, bool tryInterceptSms) { Reply("RestorePinCodeCaptureTimedOut", json, Capture(tryInterceptSms)); }
		public void partnerRestoreSubscription(string json, string sku) { Reply("RestorePinCodeCaptureTimedOut", json, Capture(true)); }

		public void subscribeSubmitPinCode(string pinCode)
		{
			bool approved = Android.Billing.ApproveCarrierPin;
			Android.Billing.CarrierSubscribed |= approved;
			Reply(approved ? "ValidPinCode" : "InvalidPinCode", "");
			Reply(approved ? "SubscribeSucceeded" : "SubscribeFailed", approved ? "" : "INVALID_PIN");
		}

		public void restoreSubmitPinCode(string pinCode)
		{
			Reply(Android.Billing.ApproveCarrierPin ? "RestoreSucceeded" : "RestoreFailed", Android.Billing.ApproveCarrierPin ? "" : "INVALID_PIN");
		}

		public void cancel(string json)
		{
			Reply(Android.Billing.CarrierSubscribed ? "CancelSucceeded" : "CancelFailed", Android.Billing.CarrierSubscribed ? "" : "NO_SUBSCRIPTION");
			Android.Billing.CarrierSubscribed = false;
		}

		public void sendPincode(string json, string sku) { Reply(Android.Billing.ApproveCarrierSim ? "SendPincodeSuccess" : "SendPincodeError", ""); }
		public void sendSMS(string sku) { Reply(ChargeSim() ? "SmsSucceededEvent" : "SmsFailedEvent", ""); }
		public void subscribeInOneClick(string sku) { Reply(ChargeSim() ? "SubscribeInOneClickSuccess" : "SubscribeInOneClickFail", ""); }

		static bool ChargeSim()
		{
			Android.Billing.CarrierSubscribed |= Android.Billing.ApproveCarrierSim;
			return Android.Billing.ApproveCarrierSim;
		}

		public void resolvePendingSubscription()
		{
			Debug.Log("[CarrierIABPlugin] no pending subscription");
		}

		public void setLocationCode(string code)
		{
			Debug.Log("[CarrierIABPlugin] location " + code);
		}
	}
}
