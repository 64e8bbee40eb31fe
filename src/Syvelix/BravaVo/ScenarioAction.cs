/*
 * Base type for scenario actions, with a factory that turns an action string into the matching
 * subclass built from its context dictionary. Subclasses set _type in their own constructors, and
 * each decides in IsValid and Execute whether it can run.
 */
namespace Syvelix.BravaVo
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	public abstract class ScenarioAction
	{
		public enum ActionType { StartTrial, ShowNativeSubscription, ShowSubscriptionPopup, ShowMessagePopup, ShowFreeTimePopup };

		private const string StartTrialType = "start_trial";
		private const string NativeSubscriptionType = "native_subscription";
		private const string ShowSubscriptionPopupType = "show_subscription_popup";
		private const string ShowMessagePopupType = "show_message_popup";
		private const string ShowFreeTimePopupType = "show_free_time_popup";

		protected ActionType _type;
		
		public ActionType Type { get { return _type; } }
	
		public abstract bool Execute();
		public abstract bool IsValid();

		protected ScenarioAction()
		{
		}

		/// <summary>
		/// Returns null, after logging a warning, for any string not matched below, so callers must
		/// handle null. Subscription popups go through ShowSubscriptionPopupAction's own builder
		/// rather than a constructor.
		/// </summary>
		public static ScenarioAction BuildAction(string action, Dictionary<string, object> context)
		{			
			ScenarioAction builtAction = null;
			switch (action)
			{
				case StartTrialType:
					builtAction = new StartTrialAction(context);
					break;
				case NativeSubscriptionType:
					builtAction = new SubscriptionAction(context, string.Empty, true);
					break;
				case ShowSubscriptionPopupType:
					builtAction =  ShowSubscriptionPopupAction.BuildShowSubscriptionPopupAction(context);
					break;
				case ShowFreeTimePopupType:
					builtAction = new ShowFreeTimePopupAction(context);
					break;
				default:
					Debug.LogWarning("Action: " +  action + " not supported.");
					break;
			}

			return builtAction;
		}
	}
}
