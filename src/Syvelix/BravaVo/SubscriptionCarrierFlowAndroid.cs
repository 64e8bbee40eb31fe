/*
 * Subscribes through the carrier using the device's own phone number. Start reads and normalises
 * the number and fails at once if there is none. Otherwise it asks CarrierIAB for the carrier id,
 * and on success sends a pin code for that number and SKU. Each step's static callback pair is
 * cleared before the next step or result, and every failure raises failEvent with an empty
 * message.
 */
namespace Syvelix.BravaVo {
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	public class SubscriptionCarrierFlowAndroid : SubscriptionFlow {

		/// <summary>
		/// Normalised number built by GetMsisdn: two area-code digits followed by the eight- or
		/// nine-digit subscriber number.
		/// </summary>
		private string _msisdn;
		private string _sku;

		private List<string> _dddNineDigits;

		public SubscriptionCarrierFlowAndroid(string sku, List<string> dddNineDigits) {
			_sku = sku;
			_dddNineDigits = dddNineDigits;
		}

		public override void Start() {
			string msisdn = GetMsisdn();
			if (!string.IsNullOrEmpty(msisdn)) {
				AnalyticsManager.Instance.LogEvent("CF2_CHECK_GOOGLE_API_AUTH_HAS_MSISDN", 1);

				_msisdn = msisdn;

				CarrierIABManager.getCarrierSuccess = GetCarrierSuccess;
				CarrierIABManager.getCarrierFailed = GetCarrierFail;

				CarrierIAB.GetCarrierId(_msisdn);
			} else {
				AnalyticsManager.Instance.LogEvent("CF2_CHECK_GOOGLE_API_SEND_SMS_NO_MSISDN", 1);
				failEvent.Fire(string.Empty);
			}
		}

		private void GetCarrierSuccess(string carrierId) {
			RemoveGetCarrierActions();

			AnalyticsManager.Instance.LogEvent("CF2_AUTH_VALID_MSISDN", 1);

			CarrierIABManager.sendPincodeSucceessEvent = SendPinCodeSuccess;
			CarrierIABManager.sendPincodeErrorEvent = SendPinCodeError;

			// Splits the stored number back into area code and subscriber part. For example,
			// 11912345678 gives 11 and 912345678.
			string ddd = _msisdn.Substring(0, 2);
			string phone = _msisdn.Substring(2, _msisdn.Length - 2);
			CarrierIAB.SendPincode(ddd, phone, carrierId, _sku);
		}

		private void GetCarrierFail(string error) {
			RemoveGetCarrierActions();

			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_SMS_INVALID_MSISDN", 1);

			failEvent.Fire(string.Empty);
		}

		private void SendPinCodeSuccess() {
			RemoveSendPinCodeActions();

			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_PINCODE_SUCCESS", 1);

			successEvent.Fire();
		}

		private void SendPinCodeError() {
			RemoveSendPinCodeActions();

			AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_SMS_SEND_PINCODE_ERROR", 1);

			failEvent.Fire(string.Empty);

		}

		private void RemoveSendPinCodeActions() {
			CarrierIABManager.sendPincodeSucceessEvent = null;
			CarrierIABManager.sendPincodeErrorEvent = null;
		}

		private void RemoveGetCarrierActions() {
			CarrierIABManager.getCarrierSuccess = null;
			CarrierIABManager.getCarrierFailed = null;
		}

		/// <summary>
		/// Keeps only the digits, accepts 12 or 13 of them, and skips the first two. For example,
		/// 001112345678 gives area code 11 and phone 12345678. If 11 is in the list the result is
		/// 11912345678, otherwise 1112345678. A nine-digit phone is kept only when its area code is
		/// listed, and anything else returns null.
		/// </summary>
		private string GetMsisdn() {
			string msisdn = PlatformUtils.GetMsisdn();
			string phoneDigits = null;
			if (!string.IsNullOrEmpty(msisdn)) {
				msisdn = System.Text.RegularExpressions.Regex.Replace(msisdn, "[^0-9]", string.Empty);
				if (msisdn.Length == 12 || msisdn.Length == 13) {
					string ddd = msisdn.Substring(2, 2);
					string phone = msisdn.Substring(4, msisdn.Length - 4);
					// caso o numero tenha o ddd na lista de ddds com o 9o digito, gera o numero completo
					// caso o numero tenha apenas 9 digitos, considera que o 9o digito eh valido
					if (phone.Length == 8 && _dddNineDigits.Contains(ddd)) {
						phoneDigits = ddd + "9" + phone;
					} else if (phone.Length == 8 || (phone.Length == 9 && _dddNineDigits.Contains(ddd))) {
						phoneDigits = ddd + phone;
					}
				}
			}
			return phoneDigits;
		}
	}
}
