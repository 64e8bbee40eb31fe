/*
 * Restore operations that run a popup flow and tie its outcome to subscription state. Restore
 * attaches handlers to the flow and starts it. A success handler detaches the handlers, marks the
 * user subscribed through SubscriptionManager and tells the flow it succeeded; a failure only
 * forwards the error to the flow. The carrier variant also handles pin code outcomes and detaches
 * when the flow finishes, while the Kiwi variant attaches success and failure only.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public abstract class RestoreController
    {
        public abstract bool IsValid();
        public abstract void Restore();
    }

    public class RestoreControllerCarrier : RestoreController
    {
        private RestoreByPinCodeFlow _restoreByPinCode;
        public RestoreControllerCarrier(string carrierSku, List<string> dddNineDigits, bool tryInterceptSMS, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
			_restoreByPinCode = new RestoreCarrierPopupFlow(carrierSku, dddNineDigits, tryInterceptSMS, flowTemplate);

        }

        public override bool IsValid()
		{
			return true;
		}
		
        public override void Restore()
        {
            AddPopupActions();
            _restoreByPinCode.Start();
        }


        private void PopupSuccess()
        {
            // Handlers are removed before success is reported, so later flow events no longer
            // reach this controller.
            RemovePopupActions();
            SubscriptionManager.Instance.SetSubscribed(true, false);

            _restoreByPinCode.OnSubscribeSuccess();
        }

	    /// <summary>
	    /// Failures keep the handlers attached, so a later outcome from the same flow is still
	    /// handled.
	    /// </summary>
	    private void PopupFail(string error)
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
			// Finishing the flow detaches all five handlers, whatever the outcome.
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

    public class RestoreControllerKiwi : RestoreController
    {
        private RestoreFlow _restoreFlow;
        public RestoreControllerKiwi(string[] skusToRestore, SubscriptionAction.SubscriptionPopupFlowTemplate flowTemplate)
        {
            _restoreFlow = new RestoreKiwiFlow(skusToRestore, flowTemplate);
        }

        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// No finish handler is attached, so the handlers stay on the flow until a success arrives.
        /// </summary>
        public override void Restore()
        {
            AddPopupActions();
            _restoreFlow.Start();
        }


        private void PopupSuccess()
        {
            RemovePopupActions();
            SubscriptionManager.Instance.SetSubscribed(true, false);

            _restoreFlow.OnSubscribeSuccess();
        }

        private void PopupFail(string error)
        {
            _restoreFlow.OnSubscribeError();
        }

        private void PopupSuccessByPincode()
        {
            RemovePopupActions();
            SubscriptionManager.Instance.SetSubscribed(true, false);
        }

        private void AddPopupActions()
        {
            _restoreFlow.successEvent = PopupSuccess;
            _restoreFlow.failEvent = PopupFail;
        }

        private void RemovePopupActions()
        {
            _restoreFlow.successEvent = null;
            _restoreFlow.failEvent = null;
        }

    }
}
