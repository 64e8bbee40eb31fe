/*
 * Runs partner-carrier restores by wrapping a PartnerRestorePopupFlow. Restore attaches this
 * controller's handlers to the flow's events and starts it. On success the user is marked
 * subscribed before the flow shows the result. Handlers are removed on success or when the user
 * closes a popup, but kept after a failure so the user can retry in the open popups.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class RestoreControllerPartner : RestoreController
    {
        private RestoreByPinCodeFlow _restoreByPinCode;

        public RestoreControllerPartner(int dddLength, int phoneLength, string countryCode, string carrierId, string carrierSku,
            System.Collections.Generic.List<String> dddNineDigits, string linkText, string linkUrl)
        {
            _restoreByPinCode = new PartnerRestorePopupFlow(dddLength, phoneLength, countryCode, carrierSku, dddNineDigits,
                linkText, linkUrl, carrierId);
        }

        /// <summary>
        /// Reports valid with no configuration check.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        public override void Restore()
        {
            AddPopupActions();
            _restoreByPinCode.Start();
        }

        /// <summary>
        /// Handlers are detached first, then the subscription flag is set, then the flow closes its
        /// popup and shows success.
        /// </summary>
        private void PopupSuccess()
        {
            RemovePopupActions();
            SubscriptionManager.Instance.SetSubscribed(true, false);
            _restoreByPinCode.OnSubscribeSuccess();
        }

        /// <summary>
        /// Handlers stay attached so a further submit from the same popup still reaches this
        /// controller.
        /// </summary>
        private void PopupFail(String error)
        {
            _restoreByPinCode.OnSubscribeError();
        }

        private void PopupSuccessByPincode()
        {
            RemovePopupActions();
            SubscriptionManager.Instance.SetSubscribed(true, false);
            _restoreByPinCode.OnSubscribeByPinCodeSuccess();
        }

        private void PopupFailByPincode()
        {
            _restoreByPinCode.OnSubscribeByPinCodeError();
        }

        private void AddPopupActions()
        {
            _restoreByPinCode.successEvent = PopupSuccess;
            _restoreByPinCode.failEvent = PopupFail;
            _restoreByPinCode.successPinCodeEvent = PopupSuccessByPincode;
            _restoreByPinCode.failPinCodeEvent = PopupFailByPincode;
            // Closing a popup detaches every handler, finishEvent included.
            _restoreByPinCode.finishEvent = RemovePopupActions;
        }

        private void RemovePopupActions()
        {
            _restoreByPinCode.successEvent = null;
            _restoreByPinCode.failEvent = null;
            _restoreByPinCode.successPinCodeEvent = null;
            _restoreByPinCode.failPinCodeEvent = null;
            _restoreByPinCode.finishEvent = null;
        }
    }
}
