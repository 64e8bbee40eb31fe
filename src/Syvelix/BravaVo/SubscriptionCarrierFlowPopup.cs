/*
 * Runs a manual carrier subscription through popups. The user types an area code and phone number,
 * and the flow resolves the carrier id, starts the phone popup's countdown and submits the
 * subscription. Success raises successEvent and failure raises failEvent. A pin-capture timeout
 * swaps to a pin popup, whose submission raises successPinCodeEvent or failPinCodeEvent. From the
 * pin stage the user can correct the number or ask for a resend; both reopen the phone popup
 * pre-filled. Closing the phone or pin popup raises finishEvent. Each step installs static
 * CarrierIABManager callbacks and clears them when its result arrives.
 */
namespace Syvelix.BravaVo {
	using System.Collections.Generic;

	using UnityEngine;

	public class SubscriptionCarrierFlowPopup : SubscriptionFlow {

		public System.Action successPinCodeEvent;
		public System.Action failPinCodeEvent;
		public System.Action finishEvent;
		public System.Action nextWindow;

		/// <summary>
		/// Each of these popup fields is replaced whenever its popup is created. It is used later
		/// to close the current popup or report errors on it.
		/// </summary>
		private CarrierBillingPhoneInputPopup _carrierBillingPhoneInputPopup;
		private CarrierBillingPinInputPopup _carrierBillingPinInputPopup;
		private CarrierBillingPinNotReceivedOrangePopup _carrierBillingPinNotReceivedOrangePopup;
		

		private string _sku;
		private string _parentalGate;

		private List<string> _dddNineDigits;

		/// <summary>
		/// Passed to SubscribeSubmit with each phone submission.
		/// </summary>
		private bool _tryInterceptSMS;

		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		public SubscriptionCarrierFlowPopup(string sku, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate) {
			Debug.Log("SubscriptionCarrierFlowPopup normal");
			_sku = sku;
			_dddNineDigits = dddNineDigits;
			_tryInterceptSMS = tryInterceptSMS;
			_flowTemplate = flowTemplate;

		}

		/// <summary>
		/// A null parentalGate leaves _parentalGate null, which Start treats like any value other
		/// than true.
		/// </summary>
		public SubscriptionCarrierFlowPopup(string sku, string parentalGate, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate) : this(sku, dddNineDigits, tryInterceptSMS, flowTemplate) {
			if (parentalGate != null) {
				_parentalGate = parentalGate;
			}
		}

		public void NextWindow () {
			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(string.Empty, string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate);
		}

		public override void Start() {
			Debug.Log("SubscriptionCarrierFlowPopup _parentalGate: " + _parentalGate);

			// Both branches open the same phone popup with empty fields. The true case goes
			// through NextWindow.
			if (_parentalGate != null && _parentalGate.Equals("true")) {
				NextWindow ();
			} else {
				_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(string.Empty, string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate);
			}
		}

		private void ParentalGatePopupSubmit (string number)
		{
		}

		public void OnParentalGateSuccess () {
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup (_flowTemplate);
		}

		/// <summary>
		/// The combined digits go to the carrier lookup. On success, the popup's own values are
		/// read again.
		/// </summary>
		private void PhoneInputPopupSubmit(string ddd, string phone) {
			AnalyticsManager.Instance.LogEvent("CF2_PHONE_AUTH_MANUAL", 1);

			CarrierIABManager.getCarrierSuccess = GetCarrierSuccess;
			CarrierIABManager.getCarrierFailed = GetCarrierFailed;
			Debug.Log("phone_digits: " + ddd + ", " + phone);
			CarrierIAB.GetCarrierId(ddd+phone);
		}

		private void GetCarrierSuccess(string carrierId) {
			RemoveGetCarrierActions();

			// The countdown starts only once a carrier is found.
			_carrierBillingPhoneInputPopup.StartCountdown();

			string ddd = _carrierBillingPhoneInputPopup.GetDDD();
			string phone = _carrierBillingPhoneInputPopup.GetPhone ();

			AnalyticsManager.Instance.LogEvent("CF2_AUTH_MANUAL_WAITING_VALID_MSISDN", 1);

			// These slots are shared with the pin stage, which reassigns the success and fail
			// ones.
			CarrierIABManager.purchaseSucceededEvent = PhoneInputPopupSuccess;
			CarrierIABManager.subscribePinCodeCaptureTimedOutEvent = PhoneInputPopupTimeOut;
			CarrierIABManager.purchaseFailedEvent = PhoneInputPopupFail;
			CarrierIAB.SubscribeSubmit(ddd, phone, carrierId, _sku, _tryInterceptSMS);
		}
			
		private void GetCarrierFailed(string error) {
			RemoveGetCarrierActions();

			AnalyticsManager.Instance.LogEvent("CF2_AUTH_MANUAL_PHONE_INVALID_MSISDN", 1);

			Debug.Log("error on get Carrier: " + error);
			// Only the exact NO_INTERNET code gets the connectivity message. Every other error
			// shows the minimum-length message, and the popup stays open for another try.
			if(string.Equals(error, "NO_INTERNET")) {
				_carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("InternetNotFoundKey"));
			} else{
				Debug.Log ("CarrierIAB: TelephoneMinLength");
				_carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("TelephoneMinLength"));
			}
		}

		private void RemoveGetCarrierActions() {
			CarrierIABManager.getCarrierSuccess = null;
			CarrierIABManager.getCarrierFailed = null;
		}

		private void PhoneInputPopupSuccess() {
			RemovePhoneInputPopupActions();

			successEvent.Fire();
		}

		/// <summary>
		/// On timeout the phone popup closes and the pin popup opens for the same number. No result
		/// event fires yet.
		/// </summary>
		private void PhoneInputPopupTimeOut(string ddd, string phone) {
			RemovePhoneInputPopupActions();

			_carrierBillingPhoneInputPopup.Close();

			_carrierBillingPinInputPopup = WindowsManager.Instance.CreateCarrierBillingPinInputPopup(ddd, phone, PinCodeInputSubmit, PinCodeNotReceived, CorrectPhone, ResendPincode, ClosePinCodeInputPopup, _flowTemplate);

			AnalyticsManager.Instance.LogEvent("CF2_WAITING_PIN_TIMEOUT", 1);
		}

		private void PhoneInputPopupFail(string error) {
			RemovePhoneInputPopupActions();

			failEvent.Fire(error);
		}

		/// <summary>
		/// Public completion hooks for the phone stage. Success closes the phone popup and shows
		/// the success popup, while errors are shown on the phone popup.
		/// </summary>
		public void OnSubscribeSuccess() {
			_carrierBillingPhoneInputPopup.Close();

			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate);
		}

		public void OnSubscribeError() {
			OnSubscribeError(null);
		}

		public void OnSubscribeError(string errorMessage) {
			// A null or empty message becomes the localized generic error text.
			if(string.IsNullOrEmpty(errorMessage)) {
				errorMessage = LocationProvider.Instance.GetString("ErrorOcurred");
			}
			_carrierBillingPhoneInputPopup.OnError(errorMessage);
		}

		private void RemovePhoneInputPopupActions() {
			CarrierIABManager.purchaseSucceededEvent = null;
			CarrierIABManager.subscribePinCodeCaptureTimedOutEvent = null;
			CarrierIABManager.purchaseFailedEvent = null;
		}

		private void ClosePhoneInputPopup() {
			AnalyticsManager.Instance.LogEvent("CF2_PHONE_EXIT", 1);

			_carrierBillingPhoneInputPopup.Close();

			finishEvent.Fire();
		}

		/// <summary>
		/// The valid and invalid pin callbacks only log analytics. All four slots are cleared only
		/// when a purchase result arrives.
		/// </summary>
		private void PinCodeInputSubmit(string pinCode) {

			CarrierIABManager.purchaseSucceededEvent = PinCodeInputPopupSuccess;
			CarrierIABManager.purchaseFailedEvent = PinCodeInputPopupFail;

			CarrierIABManager.validPinCodeEvent = ValidPinCode;
			CarrierIABManager.invalidPinCodeEvent = InvalidPinCode;

			CarrierIAB.SubscribeSubmitPinCode(pinCode);
		}

		private void PinCodeInputPopupSuccess() {
			RemovePinCodeInputPopupActions();

			successPinCodeEvent.Fire();
		}

		private void PinCodeInputPopupFail(string error) {
			RemovePinCodeInputPopupActions();

			failPinCodeEvent.Fire();
		}

		/// <summary>
		/// Pin-stage counterparts. Success closes the pin popup, and failure shows the
		/// subscription-failed text on it.
		/// </summary>
		public void OnSubscribeByPinCodeSuccess() {
			_carrierBillingPinInputPopup.Close();

			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate);
		}

		public void OnSubscribeByPinCodeError() {
			_carrierBillingPinInputPopup.OnError (LocationProvider.Instance.GetString ("CarrierSubscriptionFailed"));
		}

		/// <summary>
		/// The not-received popup offers resend, correct-phone and close, each wired to the
		/// handlers below.
		/// </summary>
		private void PinCodeNotReceived(string ddd, string phone) {
			_carrierBillingPinNotReceivedOrangePopup = WindowsManager.Instance.CreateCarrierBillingPinNotReceivedPopup(ddd, phone, ResendPincode, CorrectPhone, ClosePinCodeNotReceivedPopup, false);
		}

		/// <summary>
		/// The not-received popup may not exist, so it is closed only when set, while the pin popup
		/// is always closed here. The phone popup then reopens pre-filled with the same number.
		/// </summary>
		private void CorrectPhone(string ddd, string phone) {
			AnalyticsManager.Instance.LogEvent("CF2_PIN_PHONE_CORRECT_PHONE", 1);

			if (_carrierBillingPinNotReceivedOrangePopup != null) {
				_carrierBillingPinNotReceivedOrangePopup.Close();
			}

			_carrierBillingPinInputPopup.Close();

			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd, phone, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate);
		}

		private void ResendPincode (string ddd, string phone) {
			AnalyticsManager.Instance.LogEvent("CF2_PIN_WAITING_RESEND_PINCODE", 1);

			if (_carrierBillingPinNotReceivedOrangePopup != null) {
				_carrierBillingPinNotReceivedOrangePopup.Close();
			}
			_carrierBillingPinInputPopup.Close();

			// Same as CorrectPhone, except the phone popup's fourth argument is true instead of
			// false.
			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd, phone, _dddNineDigits, true, PhoneInputPopupSubmit, ClosePhoneInputPopup, _flowTemplate);
		}

		public void ValidPinCode() {
			AnalyticsManager.Instance.LogEvent("CF2_PIN_VALID_PIN", 1);
		}

		public void InvalidPinCode() {
			AnalyticsManager.Instance.LogEvent("CF2_PIN_INVALID_PIN", 1);
		}

		private void RemovePinCodeInputPopupActions() {
			CarrierIABManager.purchaseSucceededEvent = null;
			CarrierIABManager.purchaseFailedEvent = null;

			CarrierIABManager.validPinCodeEvent = null;
			CarrierIABManager.invalidPinCodeEvent = null;
		}

		private void ClosePinCodeInputPopup() {
			AnalyticsManager.Instance.LogEvent("CF2_PIN_EXIT", 1);

			_carrierBillingPinInputPopup.Close();

			finishEvent.Fire();
		}

		/// <summary>
		/// Closes only the not-received popup. The pin popup stays open and finishEvent is not
		/// raised.
		/// </summary>
		private void ClosePinCodeNotReceivedPopup() {
			AnalyticsManager.Instance.LogEvent("CF2_PIN_NOT_RECEIVED_EXIT", 1);

			_carrierBillingPinNotReceivedOrangePopup.Close();
		}
	}
}
