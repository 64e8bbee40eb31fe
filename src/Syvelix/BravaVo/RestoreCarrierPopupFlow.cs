/*
 * Restores a carrier subscription through popups, and first resolves the carrier from the entered
 * number. On submit, the area code and phone go to CarrierIAB.GetCarrierId. A success stores the
 * carrier id and sends the restore request with the popup's current numbers, and a failure shows a
 * localized error on the same popup. Restore results come back through static slots on
 * CarrierIABManager. A failure is retried once with the stored carrier id, and a PIN-capture
 * timeout moves the user to a PIN popup. The owner hears the outcome through the base events and
 * calls the OnSubscribe... methods to close popups; _flowTemplate styles every popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class RestoreCarrierPopupFlow : RestoreByPinCodeFlow
    {
        private CarrierBillingPhoneInputPopup _carrierBillingPhoneInputPopup;
        private CarrierBillingPinInputPopup _carrierBillingPinInputPopup;
        private CarrierBillingPinNotReceivedOrangePopup _carrierBillingPinNotReceivedOrangePopup;
        private string _sku;
        private List<string> _dddNineDigits;
        /// <summary>
        /// Passed unchanged to every RestoreSubscriptionSubmit call, including the retry.
        /// </summary>
        private bool _tryInterceptSMS;
        /// <summary>
        /// Given to every popup this flow opens and to the success popup.
        /// </summary>
        private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

        /// <summary>
        /// Empty until the first GetCarrierSuccess; the retry in PhoneInputPopupFail reuses it
        /// without a new lookup.
        /// </summary>
        private string carrierId = string.Empty;
        /// <summary>
        /// restoreAttempts counts restore attempts and is never reset. The first submit sets it to 1, so
        /// PhoneInputPopupFail retries once (1 -&gt; 2) before failing.
        /// </summary>
        private Int32 restoreAttempts;

        public RestoreCarrierPopupFlow(string sku, List<string> dddNineDigits, bool tryInterceptSMS,
                                       SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
            _sku = sku;
            _dddNineDigits = dddNineDigits;
            _tryInterceptSMS = tryInterceptSMS;
            _flowTemplate = flowTemplate;
        }

        public override void Start()
        {
            Debug.Log("[RestoreCarrierFlowPopup] Start");
			// The false argument differs from the true that ResendPincode passes when it reopens
			// this popup.
			_carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(string.Empty,
				string.Empty, _dddNineDigits, false, PhoneInputPopupSubmit, ClosePhoneInputPopup,_flowTemplate);
        }

        /// <summary>
        /// The lookup key is the two strings joined without a separator, so area code "11" and
        /// phone "987654321" give "11987654321". Every submit increments the counter, including
        /// resubmits after CorrectPhone or ResendPincode. On a second submit the counter reaches 2,
        /// so a restore failure from that attempt is not retried.
        /// </summary>
        private void PhoneInputPopupSubmit(String ddd, String phone)
        {
            Debug.Log("[RestoreCarrierFlowPopup] PhoneInputPopupSubmit");
            CarrierIABManager.getCarrierSuccess = GetCarrierSuccess;
            CarrierIABManager.getCarrierFailed = GetCarrierFailed;
            Debug.Log("first run");
            CarrierIAB.GetCarrierId(ddd + phone);
            restoreAttempts ++;
        }

        /// <summary>
        /// Also called by PhoneInputPopupFail as the retry path. It re-reads the numbers from the
        /// popup instead of reusing the submit arguments, and it restarts the countdown for each
        /// attempt.
        /// </summary>
        private void GetCarrierSuccess(string carrierId)
        {
            Debug.Log("[RestoreCarrierFlowPopup] GetCarrierSuccess");
            RemoveGetCarrierActions();

            this.carrierId = carrierId;

            _carrierBillingPhoneInputPopup.StartCountdown();

            String ddd = _carrierBillingPhoneInputPopup.GetDDD();
            String phone = _carrierBillingPhoneInputPopup.GetPhone();

            // Registered before the request so a reply during the call reaches these handlers; on
            // a retry, registering again simply overwrites the same handlers.
            CarrierIABManager.restoreSucceededEvent = PhoneInputPopupSuccess;
            CarrierIABManager.restorePinCodeCaptureTimedOutEvent = PhoneInputPopupTimeOut;
            CarrierIABManager.restoreFailedEvent = PhoneInputPopupFail;

            Debug.Log("run " + restoreAttempts + "Sku: " + _sku);
            CarrierIAB.RestoreSubscriptionSubmit(ddd, phone, carrierId, _sku, _tryInterceptSMS);
        }

        /// <summary>
        /// No event reaches the owner; the phone popup stays open so the user can correct the
        /// number and submit again.
        /// </summary>
        private void GetCarrierFailed(String error)
        {
            Debug.Log("[RestoreCarrierFlowPopup] GetCarrierFailed");
            RemoveGetCarrierActions();

            // Only the exact text "NO_INTERNET" selects the connection message; any other error,
            // null included, shows the phone-length message.
            if (string.Equals(error, "NO_INTERNET")) {
                _carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("InternetNotFoundKey"));
            }
            else {
                _carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("TelephoneMinLength"));
            }
        }

        private void RemoveGetCarrierActions()
        {
            CarrierIABManager.getCarrierSuccess = null;
            CarrierIABManager.getCarrierFailed = null;
        }

        private void PhoneInputPopupSuccess()
        {
            RemovePhoneInputPopupActions();
            successEvent.Fire();
        }

        private void PhoneInputPopupTimeOut(String ddd, String phone)
        {
            RemovePhoneInputPopupActions();
            _carrierBillingPhoneInputPopup.Close();
            // Unlike the partner flow, the PIN popup also receives CorrectPhone and ResendPincode
            // directly, as well as the not-received handler.
            _carrierBillingPinInputPopup = WindowsManager.Instance.CreateCarrierBillingPinInputPopup(ddd, phone,
                    PinCodeInputSubmit, PinCodeNotReceived, CorrectPhone, ResendPincode, ClosePinCodeInputPopup,_flowTemplate);
        }

        /// <summary>
        /// Trace: the first submit leaves the counter at 1, so a failure raises it to 2 and
        /// GetCarrierSuccess sends the request again. A second failure finds 2, clears the slots
        /// and reports that error; the first attempt's error text is dropped.
        /// </summary>
        private void PhoneInputPopupFail(String error)
        {
            if (restoreAttempts < 2) {
                restoreAttempts ++;
                GetCarrierSuccess(carrierId);
            }
            else {
                RemovePhoneInputPopupActions();
                failEvent.Fire(error);
            }

        }

        /// <summary>
        /// Closes the phone popup; when the PIN stage was reached, OnSubscribeByPinCodeSuccess is
        /// the hook that closes the PIN popup instead.
        /// </summary>
        public override void OnSubscribeSuccess()
        {
            _carrierBillingPhoneInputPopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
        }

        public override void OnSubscribeError()
        {
            _carrierBillingPhoneInputPopup.OnError(LocationProvider.Instance.GetString("ErrorOcurred"));
        }

        private void RemovePhoneInputPopupActions()
        {
            CarrierIABManager.restoreSucceededEvent = null;
            CarrierIABManager.restorePinCodeCaptureTimedOutEvent = null;
            CarrierIABManager.restoreFailedEvent = null;
        }

        private void ClosePhoneInputPopup()
        {
            _carrierBillingPhoneInputPopup.Close();
            finishEvent.Fire();
        }

        /// <summary>
        /// The timeout slot is not set again because the PIN stage has no further timeout handling.
        /// </summary>
        private void PinCodeInputSubmit(String pinCode)
        {
            Debug.Log("[RestoreCarrierPopup] PinCodeInptSubmit");
            CarrierIABManager.restoreSucceededEvent = PinCodeInputPopupSuccess;
            CarrierIABManager.restoreFailedEvent = PinCodeInputPopupFail;
            CarrierIAB.RestoreSubmitPinCode(pinCode);
        }

        private void PinCodeInputPopupSuccess()
        {
            Debug.Log("[RestoreCarrierPopup] PinCodeInputPopupSuccess");
            RemovePinCodeInputPopupActions();
            successPinCodeEvent.Fire();
        }

        private void PinCodeInputPopupFail(String error)
        {
            Debug.Log("[RestoreCarrierPopup] PinCodeInputPopupFail");
            RemovePinCodeInputPopupActions();
            failPinCodeEvent.Fire();
        }

        public override void OnSubscribeByPinCodeSuccess()
        {
            _carrierBillingPinInputPopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
        }

        public override void OnSubscribeByPinCodeError()
        {
            _carrierBillingPinInputPopup.OnError(LocationProvider.Instance.GetString("ErrorOcurred"));
        }

        /// <summary>
        /// Passes false as the last argument, where the partner flow passes true.
        /// </summary>
        private void PinCodeNotReceived(string ddd, string phone)
        {
            _carrierBillingPinNotReceivedOrangePopup = WindowsManager.Instance.CreateCarrierBillingPinNotReceivedPopup(
                ddd, phone, ResendPincode, CorrectPhone, ClosePinCodeNotReceivedPopup, false);
        }

        /// <summary>
        /// Returns to the phone popup prefilled with the same numbers; the next submit repeats the
        /// carrier lookup and increments restoreAttempts.
        /// </summary>
        private void CorrectPhone(String ddd, String phone)
        {
            if (_carrierBillingPinNotReceivedOrangePopup != null) {
                _carrierBillingPinNotReceivedOrangePopup.Close();
            }
            _carrierBillingPinInputPopup.Close();
            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd,
                                                                                                          phone,
                                                                                                          _dddNineDigits,
                                                                                                          false,
                                                                                                          PhoneInputPopupSubmit,
                                                                                                          ClosePhoneInputPopup,
                                                                                                          _flowTemplate);
        }

        /// <summary>
        /// Unlike the partner flow, this closes the PIN popup and reopens the phone popup with true
        /// in place of false. A new request is sent only when the user submits that popup.
        /// </summary>
        private void ResendPincode(String ddd, String phone)
        {
            if (_carrierBillingPinNotReceivedOrangePopup != null) {
                _carrierBillingPinNotReceivedOrangePopup.Close();
            }
            _carrierBillingPinInputPopup.Close();
            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreateCarrierBillingPhoneInputPopup(ddd,
                                                                                                          phone,
                                                                                                          _dddNineDigits,
                                                                                                          true,
                                                                                                          PhoneInputPopupSubmit,
                                                                                                          ClosePhoneInputPopup,
                                                                                                          _flowTemplate);
        }
        private void RemovePinCodeInputPopupActions()
        {
            CarrierIABManager.restoreSucceededEvent = null;
            CarrierIABManager.restoreFailedEvent = null;
        }

        /// <summary>
        /// Raising finishEvent lets the owner detach its handlers after the user closes the PIN
        /// stage.
        /// </summary>
        private void ClosePinCodeInputPopup()
        {
            _carrierBillingPinInputPopup.Close();
            finishEvent.Fire();
        }

        private void ClosePinCodeNotReceivedPopup()
        {
            _carrierBillingPinNotReceivedOrangePopup.Close();
        }
    }
}
