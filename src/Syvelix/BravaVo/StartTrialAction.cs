/*
 * Grants free subscription days through SubscriptionManager, with the day count given directly or
 * read as text from a context.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public class StartTrialAction : ScenarioAction 
	{
		private const string FreeDaysKey = "trial_days";
			
		private int _freeDays;

		public StartTrialAction (int freeDays) : base()
		{
			_type = ActionType.StartTrial;
			this._freeDays = freeDays;
		}

		public StartTrialAction (Dictionary<string, object> context) : base()
		{
			_type = ActionType.StartTrial;
			// Starts at -1, so a missing key, a non-string value or unparsable text (each parse
			// failure is caught and logged) leaves the action invalid; "7" gives seven days.
			_freeDays = -1;
			if (context.ContainsKey (FreeDaysKey)) {
				try 
				{
					string s = context[FreeDaysKey] as string;
					_freeDays = int.Parse (s);
				} 
				catch (Exception ex) 
				{
					Debug.Log ("Could not parse free days: " + ex.Message);
				}
			}
		}

		public int FreeDays {get {return _freeDays;}}

		public override bool IsValid ()
		{
			// We require at least 1 day to start a trial
			return (_freeDays > 0);
		}

		public override bool Execute ()
		{
			if (IsValid()) {
				SubscriptionManager.Instance.AddFreeDays (_freeDays);
				return true;
			}
			
			return false;
		}
	}
}
