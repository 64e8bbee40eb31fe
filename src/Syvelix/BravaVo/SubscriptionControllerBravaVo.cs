/*
 * Decides whether a subscription can be offered and runs it. A carrier setup is valid when its
 * carrier SKU is a Fortumo or Boku SKU, or when it comes with area codes, waiting texts and, if
 * opt-in is on, opt-in texts. A valid carrier setup builds every carrier flow and saves its
 * settings to PlayerPrefs, while a non-carrier setup needs only a Google SKU. Subscribe logs
 * analytics, may show an opt-in confirmation, and then picks a path by location and SIM presence.
 * Every path except Boku attaches handlers before its flow starts and removes them when the flow
 * reports.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

namespace Syvelix.BravaVo
{
    /// <summary>
    /// Minimal contract: IsValid says whether Subscribe can run with the setup given.
    /// </summary>
    public abstract class SubscriptionController
    {
        public abstract bool IsValid();
        public abstract void Subscribe();
    }

    public class SubscriptionControllerBravaVo : SubscriptionController
    {
        /// <summary>
        /// The constructor writes its validated carrier settings under these PlayerPrefs keys.
        /// </summary>
        public static string DDD_NINE_DIGITS_KEY = "DDD_NINE_DIGITS_KEY";
        public static string CARRIER_SKU_KEY = "CARRIER_SKU_KEY";
        public static string WAITING_TITLE_KEY = "WAITING_TITLE_KEY";
        public static string WAITING_MESSAGE_KEY = "WAITING_MESSAGE_KEY";
		public static string FLOW_TEMPLATE_KEY = "FLOW_TEMPLATE_KEY";

        /// <summary>
        /// These carrier flows are all created together, and only in the valid carrier branch of
        /// the constructor; otherwise they stay null.
        /// </summary>
        private SubscriptionCarrierFlowAndroid _subscriptionCarrierFlowAndroid;
        private SubscriptionCarrierFlowSMS _subscriptionCarrierFlowSMS;
        private SubscriptionCarrierFlowPopup _subscriptionCarrierFlowPopup;
        /// <summary>
        /// Set in the non-carrier branch, or in the carrier branch only for a Fortumo or Boku SKU
        /// that comes with a Google SKU; FortumoNotSupported falls back to it when present.
        /// </summary>
        private SubscriptionGoogleFlow _subscriptionGoogleFlow;
        private SubscriptionFortumoFlow _subscriptionFortumoFlow;
        private SubscriptionBokuFlow _subscriptionBokuFlow;

        /// <summary>
        /// Stays false unless one of the two constructor branches sets it.
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// Created only on the SIM path; closed by Android success, by SMS success and by SMS
        /// failure.
        /// </summary>
        private WaitingPopup _waitingPopup;
        private String _waitingTitle;
        private String _waitingMessage;
        private bool _isCarrierFlow;
        private bool _hasOptin;
        private String _optinTitle;
        private String _optinMessage;
		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

        public SubscriptionControllerBravaVo(string carrierSku, string googleSku, List<string> dddNineDigits,
            string waitingTitle, string waitingMessage, bool isCarrierFlow, bool hasOptin, String optinTitle, String optinMessage, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
            // An invalid carrier setup leaves _isValid false, and the Google branch below does not
            // apply because it needs isCarrierFlow to be false. A carrier setup therefore never
            // falls back to Google here.
            if (isCarrierFlow && !string.IsNullOrEmpty(carrierSku)) {
                // A Fortumo or Boku SKU skips the other three checks. For example, with a null
                // area-code list and an empty waiting title the setup is still valid, and the null
                // list is passed to the flows and serialized as it is.
                if (FortumoManager.IsFortumoSKU(carrierSku) || BokuManager.IsBokuSKU(carrierSku) || (ValidateDDDNineDigits(dddNineDigits, carrierSku) && ValidateWaitingPopupParameters(waitingTitle, waitingMessage) &&
                    ValidateOptinPopupParameters(hasOptin, optinTitle, optinMessage))) {
                    _isValid = true;
                    _subscriptionCarrierFlowAndroid = new SubscriptionCarrierFlowAndroid(carrierSku, dddNineDigits);
                    _subscriptionCarrierFlowSMS = new SubscriptionCarrierFlowSMS(carrierSku);
                    _subscriptionCarrierFlowPopup = new SubscriptionCarrierFlowPopup(carrierSku, dddNineDigits, true, flowTemplate);
                    _subscriptionFortumoFlow = new SubscriptionFortumoFlow(carrierSku);
                    _subscriptionBokuFlow = new SubscriptionBokuFlow(carrierSku);
                    // Google is kept as a fallback only for Fortumo and Boku SKUs.
                    if (FortumoManager.IsFortumoSKU(carrierSku) || BokuManager.IsBokuSKU(carrierSku)) {
                        if (!string.IsNullOrEmpty(googleSku)) {
                            _subscriptionGoogleFlow = new SubscriptionGoogleFlow(googleSku);
                        }
                    }
                    _waitingTitle       = waitingTitle;
                    _waitingMessage     = waitingMessage;
                    _isCarrierFlow      = isCarrierFlow;
                    _hasOptin           = hasOptin;
                    _optinTitle         = optinTitle;
                    _optinMessage       = optinMessage;
                    _flowTemplate       = flowTemplate;
                    // The area-code list is stored as JSON and the template as its integer value.
                    string dddNineDigitsJson = Json.Serialize(dddNineDigits);
                    PlayerPrefs.SetString(DDD_NINE_DIGITS_KEY, dddNineDigitsJson);
                    PlayerPrefs.SetString(CARRIER_SKU_KEY, carrierSku);
                    PlayerPrefs.SetString(WAITING_TITLE_KEY, waitingTitle);
                    PlayerPrefs.SetString(WAITING_MESSAGE_KEY, waitingMessage);
                    PlayerPrefs.SetInt(FLOW_TEMPLATE_KEY, (int)flowTemplate);
                }
            }

            if (!isCarrierFlow && !string.IsNullOrEmpty(googleSku)) {
                _isValid = true;
                _subscriptionGoogleFlow = new SubscriptionGoogleFlow(googleSku);
            }
        }

        /// <summary>
        /// A null or empty list fails; the SKU argument plays no part in the result.
        /// </summary>
        private bool ValidateDDDNineDigits(List<String> dddNineDigits, string carrierSku)
        {
            if (dddNineDigits == null || dddNineDigits.Count <= 0) {
                return false;
            }
            return true;
        }

        private bool ValidateWaitingPopupParameters(String title, String message)
        {
            return !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// Opt-in texts are required only when opt-in is enabled.
        /// </summary>
        private bool ValidateOptinPopupParameters(bool hasOptin, String title, String message)
        {
            if (!hasOptin) {
                return true;
            }
            return !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message);
        }

        public override bool IsValid()
        {
            return _isValid;
        }

        /// <summary>
        /// Precondition: IsValid() is true, because the flow fields used below are set only in the
        /// constructor branches that set _isValid.
        /// </summary>
        public override void Subscribe()
        {
            AnalyticsManager.Instance.LogEvent("Subscribe button clicked");
            Dictionary<String, String> flowTemplateParam = new Dictionary<String, String> { { "name", _flowTemplate.ToString() } };
            AnalyticsManager.Instance.LogEvent("Scenario - Flow Template", flowTemplateParam, 1, true);
            if (_isCarrierFlow) {
                if (_hasOptin) {
                    // StartCarrierFlow runs only when the confirmation popup invokes it.
                    WindowsManager.Instance.ShowSubscriptionConfirmation(_optinTitle, _optinMessage, StartCarrierFlow, _flowTemplate);
                }
                else {
                    StartCarrierFlow();
                }
            }
            else {
                _subscriptionGoogleFlow.Start();
            }
        }

        /// <summary>
        /// The analytics name combines SIM and connection state; for example, a SIM with no
        /// connection gives "CF2_HAS_CHIP_NO_INTERNET_CHECK_GOOGLE_API". Location is checked before
        /// the SIM, so an FR device with a SIM still takes the Fortumo path.
        /// </summary>
        private void StartCarrierFlow()
        {
            bool hasChip  = PlatformUtils.HasSimcard();
            string hasChipStr  = hasChip ? "_HAS_CHIP" : "_NO_CHIP";
            string hasInternetStr = PlatformUtils.IsConnected() ? "_HAS_INTERNET" : "_NO_INTERNET";
            AnalyticsManager.Instance.LogEvent("CF2" + hasChipStr + hasInternetStr + "_CHECK_GOOGLE_API");
            if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("FR")) {
                AnalyticsManager.Instance.LogEvent("Fortumo Flow - Started");
                _subscriptionFortumoFlow.successEvent = FortumoFlowSuccess;
                _subscriptionFortumoFlow.failEvent = FortumoFlowFail;
                _subscriptionFortumoFlow.notSupportedEvent = FortumoNotSupported;
                _subscriptionFortumoFlow.Start();
            }
            else if (LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("GB")) {
                AnalyticsManager.Instance.LogEvent("Boku Flow - Started");
                _subscriptionBokuFlow.Start();
            }
            else if (hasChip) {
                _waitingPopup = WindowsManager.Instance.CreateWaitingPopup(_waitingTitle, _waitingMessage, _flowTemplate);
                _subscriptionCarrierFlowAndroid.successEvent = AndroidFlowSuccess;
                _subscriptionCarrierFlowAndroid.failEvent = AndroidFlowFail;
                _subscriptionCarrierFlowAndroid.Start();
            }
            else {
                // Without a SIM, the popup flow starts directly with no waiting popup.
                AddPopupActions();
                _subscriptionCarrierFlowPopup.Start();
            }
        }

        private void AndroidFlowSuccess()
        {
            RemoveAndroidFlowActions();
            _waitingPopup.Close();
            WindowsManager.Instance.ShowAlertPopupOneButton(_flowTemplate);
            SubscriptionManager.Instance.SetSubscribed(true, false);
        }

        /// <summary>
        /// The waiting popup stays open while the SMS flow is tried.
        /// </summary>
        private void AndroidFlowFail(String error)
        {
            RemoveAndroidFlowActions();
            AnalyticsManager.Instance.LogEvent("CF2_AUTH_SEND_SMS_ERROR");
            _subscriptionCarrierFlowSMS.successEvent = SMSFlowSuccess;
            _subscriptionCarrierFlowSMS.failEvent = SMSFlowFail;
            _subscriptionCarrierFlowSMS.Start();
        }

        private void SMSFlowSuccess()
        {
            RemoveSMSFlowActions();
            AnalyticsManager.Instance.LogEvent("CF2_SEND_SMS_PROCESSING_SMS_SENT");
            _waitingPopup.Close();
            SubscriptionManager.Instance.SetSubscribed(true, false);
            WindowsManager.Instance.ShowAlertPopupOneButton(_flowTemplate);
        }

        /// <summary>
        /// Last step of the Android, then SMS, then popup chain: the waiting popup closes and the
        /// manual popup flow starts.
        /// </summary>
        private void SMSFlowFail(String error)
        {
            RemoveSMSFlowActions();
            AnalyticsManager.Instance.LogEvent("CF2_SEND_SMS_PHONE_SMS_ERROR");
            _waitingPopup.Close();
            AddPopupActions();
            _subscriptionCarrierFlowPopup.Start();
        }

        /// <summary>
        /// Handlers are detached first, then the user is marked subscribed, then the flow closes
        /// its popup and shows success.
        /// </summary>
        private void PopupSuccess()
        {
            RemovePopupActions();
            AnalyticsManager.Instance.LogEvent("CF2_WAITING_CHECK_AUTH_MANUAL_PIN_RECEIVED");
            AnalyticsManager.Instance.LogEvent("CF2_CHECK_AUTH_MANUAL_SUCCESS");
            SubscriptionManager.Instance.SetSubscribed(true, false);
            _subscriptionCarrierFlowPopup.OnSubscribeSuccess();
        }

        /// <summary>
        /// Handlers stay attached so the user can retry from the popup that is still open.
        /// </summary>
        private void PopupFail(String error)
        {
            AnalyticsManager.Instance.LogEvent("CF2_CHECK_AUTH_MANUAL_PIN_ERROR");
            _subscriptionCarrierFlowPopup.OnSubscribeError();
        }

        /// <summary>
        /// Only detaches handlers and logs; no subscription flag is set in this controller.
        /// </summary>
        private void FortumoFlowSuccess()
        {
            RemoveFortumoFlowActions();
            AnalyticsManager.Instance.LogEvent("Fortumo Flow - Success");
        }

        private void FortumoFlowFail(String error)
        {
            RemoveFortumoFlowActions();
            AnalyticsManager.Instance.LogEvent("Fortumo Flow - Fail");
        }

        /// <summary>
        /// Opens the Google flow when one was built for this SKU; otherwise shows a localized
        /// failure message.
        /// </summary>
        private void FortumoNotSupported(String error)
        {
            RemoveFortumoFlowActions();
            if (_subscriptionGoogleFlow != null) {
                _subscriptionGoogleFlow.Start();
            }
            else {
                WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("KiwiSubscriptionFailedTitle"),
                    LocationProvider.Instance.GetString("KiwiSubscriptionFailedMessage"));
            }
            Debug.Log("Fortumo Subscription not supported");
            AnalyticsManager.Instance.LogEvent("Fortumo Flow - NotSupported");
        }

        private void PopupSuccessByPincode()
        {
            RemovePopupActions();
            AnalyticsManager.Instance.LogEvent("CF2_CHECK_AUTH_MANUAL_SUCCESS");
            SubscriptionManager.Instance.SetSubscribed(true, false);
            _subscriptionCarrierFlowPopup.OnSubscribeByPinCodeSuccess();
        }

        private void PopupFailByPincode()
        {
            _subscriptionCarrierFlowPopup.OnSubscribeByPinCodeError();
        }

        /// <summary>
        /// Called from both the no-SIM path and the SMS-failure path; finishEvent is mapped to
        /// RemovePopupActions, so a user close detaches every handler.
        /// </summary>
        private void AddPopupActions()
        {
            _subscriptionCarrierFlowPopup.successEvent = PopupSuccess;
            _subscriptionCarrierFlowPopup.failEvent = PopupFail;
            _subscriptionCarrierFlowPopup.successPinCodeEvent = PopupSuccessByPincode;
            _subscriptionCarrierFlowPopup.failPinCodeEvent = PopupFailByPincode;
            _subscriptionCarrierFlowPopup.finishEvent = RemovePopupActions;
        }

        private void RemovePopupActions()
        {
            _subscriptionCarrierFlowPopup.successEvent = null;
            _subscriptionCarrierFlowPopup.failEvent = null;
            _subscriptionCarrierFlowPopup.successPinCodeEvent = null;
            _subscriptionCarrierFlowPopup.failPinCodeEvent = null;
            _subscriptionCarrierFlowPopup.finishEvent = null;
        }

        private void RemoveSMSFlowActions()
        {
            _subscriptionCarrierFlowSMS.successEvent = null;
            _subscriptionCarrierFlowSMS.failEvent = null;
        }

        private void RemoveAndroidFlowActions()
        {
            _subscriptionCarrierFlowAndroid.successEvent = null;
            _subscriptionCarrierFlowAndroid.failEvent = null;
        }

        private void RemoveFortumoFlowActions()
        {
            _subscriptionFortumoFlow.successEvent = null;
            _subscriptionFortumoFlow.failEvent = null;
            _subscriptionFortumoFlow.notSupportedEvent = null;
        }
    }
}
