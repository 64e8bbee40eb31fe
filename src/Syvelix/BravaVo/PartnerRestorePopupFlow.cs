/*
 * Runs a subscription restore for a partner carrier through a chain of popups. The phone-entry
 * popup sends the country code, area code, phone, carrier id and SKU to CarrierIAB. The result
 * comes back through static callback slots on CarrierIABManager, and each handler clears the slots
 * it set before raising successEvent or failEvent. A PIN-capture timeout replaces the phone popup
 * with a PIN popup, whose result raises successPinCodeEvent or failPinCodeEvent. The owner then
 * calls the OnSubscribe... methods to close the active popup and show success or an error. Start()
 * must run first, because every later step uses the popup it creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class PartnerRestorePopupFlow : RestoreByPinCodeFlow
    {
        /// <summary>
        /// Created in Start and replaced in CorrectPhone; OnSubscribeSuccess and OnSubscribeError
        /// act on whichever instance is current.
        /// </summary>
        private CarrierBillingRestorePhoneInputOrangePopup _carrierBillingPhoneInputPopup;
        /// <summary>
        /// Stays null until the first PIN-capture timeout; the PIN-stage owner hooks, CorrectPhone
        /// and ClosePinCodeInputPopup all assume it exists.
        /// </summary>
        private CarrierBillingPinInputPopup _carrierBillingPinInputPopup;
        /// <summary>
        /// Set only by PinCodeNotReceived, so CorrectPhone and ResendPincode null-check it;
        /// ClosePinCodeNotReceivedPopup is passed only to this popup when it is created.
        /// </summary>
        private CarrierBillingPinNotReceivedOrangePopup _carrierBillingPinNotReceivedOrangePopup;
        private string _sku;
        private List<string> _dddNineDigits;
        private string _carrierId = string.Empty;

        private int _dddLength;
        private int _phoneLength;
        private string _countryCode = string.Empty;
        private string _linkText = string.Empty;
        private string _linkUrl = string.Empty;

        /// <summary>
        /// Stores the values as given without validation; the carrier id is supplied here rather
        /// than looked up from the phone number.
        /// </summary>
        public PartnerRestorePopupFlow(int dddLength, int phoneLength, string countryCode, string sku, List<string> dddNineDigits,
            string linkText, string linkUrl, string carrierId)
        {
            _sku = sku;
            _dddNineDigits = dddNineDigits;
            _carrierId = carrierId;
            _dddLength = dddLength;
            _phoneLength = phoneLength;
            _linkText = linkText;
            _linkUrl = linkUrl;
            _countryCode = countryCode;
        }

        public override void Start()
        {
            Debug.Log("[PartnerRestoreFlowPopup] Start");
            // Opens with empty area-code and phone prefills; CorrectPhone reopens the same popup
            // with the numbers the user entered.
            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreatePartnerRestorePhoneInputOrangePopup(_dddLength, string.Empty,
                _phoneLength, string.Empty, _dddNineDigits, _linkText, _linkUrl, PhoneInputPopupSubmit, ClosePhoneInputPopup);
        }

        /// <summary>
        /// The result callbacks are registered before the restore request is sent, so a reply that
        /// arrives during the call is not lost. The countdown starts only after the request has
        /// gone out.
        /// </summary>
        private void PhoneInputPopupSubmit(String ddd, String phone)
        {
            CarrierIABManager.restoreSucceededEvent = PhoneInputPopupSuccess;
            CarrierIABManager.restorePinCodeCaptureTimedOutEvent = PhoneInputPopupTimeOut;
            CarrierIABManager.restoreFailedEvent = PhoneInputPopupFail;
            Debug.Log("Sku: " + _sku);
            CarrierIAB.PartnerRestoreSubscription(_countryCode, ddd, phone, _carrierId, _sku);
            _carrierBillingPhoneInputPopup.StartCountdown();
        }

        private void RemoveGetCarrierActions()
        {
            CarrierIABManager.getCarrierSuccess = null;
            CarrierIABManager.getCarrierFailed = null;
        }

        /// <summary>
        /// Clears all three shared slots before raising success, so a later restore does not fire
        /// this flow's handlers.
        /// </summary>
        private void PhoneInputPopupSuccess()
        {
            RemovePhoneInputPopupActions();
            successEvent.Fire();
        }

        /// <summary>
        /// The area code and phone come from the timeout callback and prefill the PIN popup. Unlike
        /// the carrier flow, the only callbacks passed are submit, not-received and close.
        /// </summary>
        private void PhoneInputPopupTimeOut(String ddd, String phone)
        {
            RemovePhoneInputPopupActions();
            _carrierBillingPhoneInputPopup.Close();
            _carrierBillingPinInputPopup =
                WindowsManager.Instance.CreateCarrierBillingPinInputOrangePopup(ddd, phone, PinCodeInputSubmit, PinCodeNotReceived,
                ClosePinCodeInputPopup, true);
        }

        /// <summary>
        /// No retry here: the first restore failure is passed straight to the owner with its error
        /// text.
        /// </summary>
        private void PhoneInputPopupFail(String error)
        {
            RemovePhoneInputPopupActions();
            failEvent.Fire(error);
        }

        /// <summary>
        /// The success popup always uses the Orange template, whatever the caller's setup.
        /// </summary>
        public override void OnSubscribeSuccess()
        {
            _carrierBillingPhoneInputPopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(SubscriptionAction.SubscriptionPopupFlowTemplate.Orange, null);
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
        /// Only the success and fail slots are set, because the timeout slot was already cleared
        /// when this PIN stage began.
        /// </summary>
        private void PinCodeInputSubmit(String pinCode)
        {
            Debug.Log("[PartnerRestoreFlowPopup] PinCodeInptSubmit");
            CarrierIABManager.restoreSucceededEvent = PinCodeInputPopupSuccess;
            CarrierIABManager.restoreFailedEvent = PinCodeInputPopupFail;
            CarrierIAB.RestoreSubmitPinCode(pinCode);
        }

        private void PinCodeInputPopupSuccess()
        {
            Debug.Log("[PartnerRestoreFlowPopup] PinCodeInputPopupSuccess");
            RemovePinCodeInputPopupActions();
            successPinCodeEvent.Fire();
        }

        private void PinCodeInputPopupFail(String error)
        {
            Debug.Log("[PartnerRestoreFlowPopup] PinCodeInputPopupFail");
            RemovePinCodeInputPopupActions();
            failPinCodeEvent.Fire();
        }

        public override void OnSubscribeByPinCodeSuccess()
        {
            _carrierBillingPinInputPopup.Close();
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(SubscriptionAction.SubscriptionPopupFlowTemplate.Orange, null);
        }

        public override void OnSubscribeByPinCodeError()
        {
            _carrierBillingPinInputPopup.OnError(LocationProvider.Instance.GetString("ErrorOcurred"));
        }

		/// <summary>
		/// Opens on top of the PIN popup and leaves the PIN popup open.
		/// </summary>
		private void PinCodeNotReceived(string ddd, string phone)
		{
			_carrierBillingPinNotReceivedOrangePopup = WindowsManager.Instance.CreateCarrierBillingPinNotReceivedPopup(
                ddd, phone, ResendPincode, CorrectPhone, ClosePinCodeNotReceivedPopup, true);

		}

        /// <summary>
        /// Closes both PIN-stage popups and reopens the phone popup prefilled with the same
        /// numbers; submitting it sends a new restore request through PhoneInputPopupSubmit.
        /// </summary>
        private void CorrectPhone(String ddd, String phone)
        {
            if (_carrierBillingPinNotReceivedOrangePopup != null) {
                _carrierBillingPinNotReceivedOrangePopup.Close();
            }
            _carrierBillingPinInputPopup.Close();

            _carrierBillingPhoneInputPopup = WindowsManager.Instance.CreatePartnerRestorePhoneInputOrangePopup(_dddLength, ddd, _phoneLength, phone,
                _dddNineDigits, _linkText, _linkUrl, PhoneInputPopupSubmit, ClosePhoneInputPopup);
        }

        /// <summary>
        /// Only closes the not-received popup; no request is sent here, and the PIN popup stays
        /// open for entry.
        /// </summary>
        private void ResendPincode(String ddd, String phone)
        {
            if (_carrierBillingPinNotReceivedOrangePopup != null) {
                _carrierBillingPinNotReceivedOrangePopup.Close();
            }
        }

        private void RemovePinCodeInputPopupActions()
        {
            CarrierIABManager.restoreSucceededEvent = null;
            CarrierIABManager.restoreFailedEvent = null;
        }

        /// <summary>
        /// finishEvent lets the owner detach its handlers when the user abandons the flow.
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
