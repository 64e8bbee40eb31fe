/*
 * Restores subscriptions through KiwiManager for a set of SKUs. Start hands the SKU array over as
 * given, and RestoreSuccess and RestoreFail forward results to the base events. OnSubscribeSuccess
 * shows the success popup in the configured template, and OnSubscribeError shows a one-button
 * alert built from fixed title, message and button strings.
 */
using UnityEngine;
using System;

namespace Syvelix.BravaVo
{
    public class RestoreKiwiFlow : RestoreFlow
    {
		private string[] _skus;
		private SubscriptionAction.SubscriptionPopupFlowTemplate _flowTemplate;

		public RestoreKiwiFlow(string[] skus, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
			_skus = skus;
			_flowTemplate = flowTemplate;
        }

        public override void Start()
        {
			KiwiManager.Instance.RestoreSubscription(_skus);
        }

        private void RestoreSuccess()
        {
            successEvent.Fire();
        }

        private void RestoreFail(String error)
        {
            failEvent.Fire(error);
        }

        public override void OnSubscribeSuccess()
        {
            WindowsManager.Instance.ShowCarrierBillingSuccessPopup(_flowTemplate, null);
        }

        public override void OnSubscribeError()
        {
            WindowsManager.Instance.ShowAlertPopupOneButton("AlertPopupOneButtonSubscriptionErrorTitle",
                                                            "AlertPopupOneButtonSubscriptionErrorMsg", "OK",
                                                            null);
        }
    }
}
