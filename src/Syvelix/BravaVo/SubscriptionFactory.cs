/*
 * Builds the subscription controller from the carrier and Google SKUs, the nine-digit area code
 * list, the waiting and opt-in texts and flags, and the popup template.
 */
namespace Syvelix.BravaVo {
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Always builds the BravaVo controller. parentalGate is accepted but not passed on, and an
	/// invalid result comes back as null.
	/// </summary>
	public class SubscriptionFactory {

		/// <summary>
		/// Nothing is checked before construction. All validation is left to the controller's
		/// IsValid.
		/// </summary>
		public static SubscriptionController CreateSubscriptionController(string carrierSku,
		                                                                  string googleSku,
		                                                                  string parentalGate,
		                                                                  List<string> dddNineDigits,
		                                                                  string waitingTitle,
		                                                                  string waitingMessage,
		                                                                  bool isCarrierFlow, bool hasOptin,
		                                                                  string optinTitle,
		                                                                  string optinMessage,
		                                                                  SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate) {

			SubscriptionController subscriptionController = null;
			// The remaining arguments are forwarded in their declared order, so the constructor's
			// parameter order must stay in step with this signature.
			subscriptionController = new SubscriptionControllerBravaVo(carrierSku, googleSku, dddNineDigits, waitingTitle, waitingMessage, isCarrierFlow, hasOptin, optinTitle, optinMessage, flowTemplate);
			return subscriptionController.IsValid() ? subscriptionController : null;
		}
	}
}
