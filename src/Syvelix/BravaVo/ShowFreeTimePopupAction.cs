/*
 * Reads free-minute settings from a context dictionary for use with FreeTimeManager. IsValid
 * always returns false, so Execute returns false without calling FreeTimeManager.
 */
namespace Syvelix.BravaVo
{
	using System.Collections.Generic;
	using UnityEngine;
	
	public class ShowFreeTimePopupAction : ScenarioAction
	{		
		public enum Mode { PerDay, OneShot };
		
		private const string FreeMinutesModeKey = "free_minutes_mode";		
		private const string FreeMinutesKey = "free_minutes";
		private const string BonusForEachInviteKey = "bonus_for_each_invite";

		private const string FreeMinutesModePerDay = "per_day";
		private const string FreeMinutesModeOneShot = "one_shot";

		private Mode _mode;

		private int _freeMinutes;
		private int _bonusForEachInvite;
		
		public ShowFreeTimePopupAction(Dictionary<string, object> context) : base()
		{
			_type = ActionType.ShowFreeTimePopup;
			// A missing or unrecognised mode string falls back to PerDay.
			_mode = GetModeByString(DictionaryUtils.GetString(context, FreeMinutesModeKey));
			// Both counts are read as long from the context and narrowed to int.
			_freeMinutes = (int)DictionaryUtils.GetLong(context, FreeMinutesKey);
			_bonusForEachInvite = (int)DictionaryUtils.GetLong(context, BonusForEachInviteKey); 
		}

		private Mode GetModeByString(string mode)
		{
			Mode modeType = Mode.PerDay;

			switch(mode)
			{
				case FreeMinutesModePerDay:
					modeType = Mode.PerDay;
					break;
				case FreeMinutesModeOneShot:
					modeType = Mode.OneShot;
					break;	
			}

			return modeType;
		}

	    public override bool IsValid()
	    {
	        Debug.Log("Free Time scenario invalid in UNITY 5 due to facebook sdk limitations");
	        return false;
	    }

	    public override bool Execute()
	    {
			// The && short-circuits, so Init runs only when IsValid returns true.
			return IsValid() && FreeTimeManager.Instance.Init(_freeMinutes, _bonusForEachInvite, _mode);
		}
	}
}
