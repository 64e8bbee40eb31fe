/*
 * Pairs a scenario action with the trigger that fires it and holds the snake-case names of the
 * triggers. Fire logs the trigger and runs the action.
 */
using System;

namespace Syvelix.BravaVo
{
	public class ScenarioEvent
	{
		#region Enums

		public enum EventTrigger
	    {
	        FirstOpen,
	        Open,
			OpenExpired,
			OpenOffline,
			ClickLockedVideo,
			ClickSettingsSubscription,
			ClickLockedPuzzle,
			ClickLockedSkin,
			ClickShopCart,
	    }

		#endregion

		#region Public Properties

		/// <summary>
		/// Indexed by (int)EventTrigger, so it must keep the enum's order and length:
		/// ClickLockedPuzzle is 6 and maps to "click_locked_puzzle".
		/// </summary>
		public string[] _triggers = new string[] {
			"first_open",
			"open",
			"open_expired",
			"open_offline",
			"click_locked_video",
			"click_subscription_settings",
			"click_locked_puzzle",
			"click_locked_skin",
			"click_shop_cart"
		};

		public string[] Triggers {
			get { return _triggers; }
		}

		#endregion
		
		#region Private Properties

		private EventTrigger _trigger;
		private ScenarioAction _action;

		#endregion

		#region Constructors

		public ScenarioEvent(ScenarioAction action, EventTrigger trigger)
        {
            _trigger = trigger;
            _action = action;
        }

		#endregion

		#region Getters and Setters

		public EventTrigger Trigger
		{
			get { return _trigger; }
		}

		public ScenarioAction Action
		{
			get { return _action; }
		}

		/// <summary>
		/// Logs the enum name (for example "ClickShopCart"), not the snake-case string, then
		/// returns the result of the action's Execute. Without an action nothing is logged and it
		/// returns false.
		/// </summary>
		public bool Fire()
        {
            if (_action != null)
            {
                AnalyticsManager.Instance.LogEvent(_trigger.ToString(), 1);
				return _action.Execute();
            }
            return false;
        }

		#endregion

	}
}
