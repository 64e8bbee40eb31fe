/*
 * Turns a context dictionary into one purchase flow. The constructor reads SKUs, opt-in texts,
 * waiting texts, the parental-gate value, the payment type and the flow template, and passes them
 * all to SubscriptionFactory to build a SubscriptionController. Execute then runs the controller's
 * Subscribe, either at once or through a parental gate popup, depending on the game origin. The
 * constructor also writes carrier and opt-in flags onto AnalyticsManager, so the most recently
 * built action decides them.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Syvelix.P31;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public class SubscriptionAction : ScenarioAction
	{
		private const string DddNineDigitsKey = "ddd_nine_digits";
		private const string ExchangePaymentMethodTitleKey = "exchange_payment_method_title";
		private const string ExchangePaymentMethodMessageKey = "exchange_payment_method_message";
		private const string OptinMessageKey = "optin_message";
		private const string OptinTitleKey = "optin_title";
		private const string CarrierSkuKey = "product_carrier_sku";
		private const string GoogleSkuKey = "product_sku";
		private const string WaitingTitleKey = "waiting_title";
		private const string WaitingMessageKey = "waiting_message";
		private const string PaymentTypeKey = "payment_type";
		private const string FlowTemplateKey = "flow_template";
		private const string ParentalGateKey = "parental_gate";
		private const string PaymentTypeGoogle = "payment_google";
		private const string PaymentTypeCarrier = "payment_carrier";
		private const string FlowTemplateBlue = "blue";
		private const string FlowTemplateOrange = "orange";

		public enum SubscriptionPopupFlowTemplate
		{
			Blue,
			Orange,
		}

		private SubscriptionController _subscriptionController;
		private string _carrierSku;
		private List <string> _dddNineDigits;
		private string _googleSku;
		private SubscriptionPopupFlowTemplate _flowTemplate;
		private bool _hasOptin;
		private string _optinTitle;
		private string _optinMessage;
		private string _waitingTitle;
		private string _waitingMessage;
		private bool _isCarrierFlow;
		private string _parentalGate;
		private bool _nativeCall;

		/// <summary>
		/// nativeCall marks an action started outside the popup; its only effect is an extra
		/// analytics event before subscribing.
		/// </summary>
		public SubscriptionAction (Dictionary<string, object> context, string sku = "", bool nativeCall = false)
		{
			_type = ActionType.ShowNativeSubscription;
			_nativeCall = nativeCall;

			_dddNineDigits = new List <string> ();
			// ddd_nine_digits is a comma-separated string, so "11,21" becomes ["11", "21"];
			// without the key the list stays empty.
			if (context.ContainsKey (SubscriptionAction.DddNineDigitsKey)) {
				string s = (string)context[SubscriptionAction.DddNineDigitsKey];
				_dddNineDigits = new List <string> (s.Split (new char[]{','}));
			}

			_optinTitle = DictionaryUtils.GetString (context, SubscriptionAction.OptinTitleKey);
			_optinMessage = DictionaryUtils.GetString (context, SubscriptionAction.OptinMessageKey);

			_carrierSku = DictionaryUtils.GetString (context, SubscriptionAction.CarrierSkuKey);
			_googleSku = DictionaryUtils.GetString (context, SubscriptionAction.GoogleSkuKey);

			_waitingTitle = DictionaryUtils.GetString (context, SubscriptionAction.WaitingTitleKey);
			_waitingMessage = DictionaryUtils.GetString (context, SubscriptionAction.WaitingMessageKey);

			_parentalGate = DictionaryUtils.GetString (context, SubscriptionAction.ParentalGateKey);

			// Only an empty payment type or exactly payment_google selects the Google flow;
			// payment_carrier and any other value select the carrier flow.
			_isCarrierFlow = true;
			string paymentType = DictionaryUtils.GetString (context, SubscriptionAction.PaymentTypeKey);
			if (string.IsNullOrEmpty (paymentType) || string.Equals (paymentType, SubscriptionAction.PaymentTypeGoogle)) {
				_isCarrierFlow = false;
			}

			// Opt-in needs both title and message; if either is empty, it is off.
			_hasOptin = !string.IsNullOrEmpty (_optinMessage) && !string.IsNullOrEmpty (_optinTitle);

			_flowTemplate = this.GetFlowTemplate (context);
				
			_subscriptionController = SubscriptionFactory.CreateSubscriptionController (_carrierSku, _googleSku, _parentalGate, _dddNineDigits, _waitingTitle,
				_waitingMessage, _isCarrierFlow, _hasOptin, _optinTitle, _optinMessage, _flowTemplate);

			// These flags live on a shared singleton, so when a popup builds three actions, the
			// values of the third one remain.
			AnalyticsManager.Instance.IsCarrierFlow = this._isCarrierFlow;
			AnalyticsManager.Instance.HasOptin = this._hasOptin;
		}

		public string CarrierSku {
			get { return _carrierSku; }
		}

		public List <string> DddNineDigits {
			get { return _dddNineDigits; }
		}

		public string GoogleSku {
			get { return _googleSku; }
		}

		public SubscriptionPopupFlowTemplate FlowTemplate {
			get { return _flowTemplate; }
		}

		/// <summary>
		/// Returns true as soon as the flow starts, before any purchase happens. With origin BR3 it
		/// subscribes immediately; otherwise OnSubscrible is handed to the parental gate popup as
		/// its callback.
		/// </summary>
		public override bool Execute ()
		{
			if (_subscriptionController != null) {
				if (SubscriptionUtils.Origin == P31.GameOrigin.BR3) { // Para compras diretas
					OnSubscrible();
				} else {
					WindowsManager.Instance.ShowParentalGateOrangePopup(
						new Action(this.OnSubscrible)
					);
				}
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// For native calls, this flags the flow as native and logs the banner event with template
		/// name "native" before starting the purchase.
		/// </summary>
		private void OnSubscrible() {
			if (this._nativeCall) {
				AnalyticsManager.Instance.NativePopupFlow = true;
				AnalyticsManager.Instance.LogEvent ("show_subscription_banner",
					MixpanelTool.BuildShowSubscriptionBannerEvent ("native", false), 
					2, false);
			}

			_subscriptionController.Subscribe ();
		}
		
		/// <summary>
		/// Google flows need only a controller; carrier flows also need carrier billing enabled on
		/// ScenarioManager.
		/// </summary>
		public override sealed bool IsValid ()
		{
			return (_subscriptionController != null) && ((!_isCarrierFlow) || (ScenarioManager.Instance.enableCarrierBilling));
		}

		public bool IsCarrier() {
			return _isCarrierFlow;
		}

		/// <summary>
		/// Returns Orange only for a string value exactly equal to "orange". A missing key, other
		/// text, or a non-string value (which the as-cast turns into null) stays Blue.
		/// </summary>
		private SubscriptionPopupFlowTemplate GetFlowTemplate (Dictionary<string, object> context)
		{
			SubscriptionPopupFlowTemplate template = SubscriptionPopupFlowTemplate.Blue;
			if (context.ContainsKey(SubscriptionAction.FlowTemplateKey) && String.Equals(context[SubscriptionAction.FlowTemplateKey] as string, SubscriptionAction.FlowTemplateOrange)) {
				template = SubscriptionPopupFlowTemplate.Orange;
			}
			return template;
		}
	}
}
