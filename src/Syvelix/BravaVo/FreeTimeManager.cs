using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
	/// <summary>
	/// Free minutes from the scenario: content is unlocked while they last, counted in play time. PerDay gives
	/// the minutes again each day; OneShot gives them once.
	/// </summary>
	public class FreeTimeManager : MonoBehaviour
	{
		private const string UsedSecondsKey = "FreeMinutesUsedSeconds";
		private const string DayKey = "FreeMinutesDay";

		private static FreeTimeManager _instance;

		private int _freeMinutes;
		private int _bonusForEachInvite;
		private ShowFreeTimePopupAction.Mode _mode;
		private float _usedSeconds;
		private bool _running;

		public static FreeTimeManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = (FreeTimeManager)FindObjectOfType(typeof(FreeTimeManager));
					if (_instance == null)
					{
						_instance = new GameObject("FreeTimeManager").AddComponent<FreeTimeManager>();
						DontDestroyOnLoad(_instance);
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Starts the free minutes left for today (PerDay) or ever (OneShot). False, and nothing unlocked, for
		/// a subscribed user or when no minutes are left.
		/// </summary>
		public bool Init(int freeMinutes, int bonusForEachInvite, ShowFreeTimePopupAction.Mode mode)
		{
			if (_running || freeMinutes <= 0 || SubscriptionManager.Instance.Subscribed)
			{
				return false;
			}

			string today = DateTime.Today.ToString("yyyy-MM-dd");
			if (mode == ShowFreeTimePopupAction.Mode.PerDay && PlayerPrefs.GetString(DayKey, string.Empty) != today)
			{
				PlayerPrefs.SetString(DayKey, today);
				PlayerPrefs.SetFloat(UsedSecondsKey, 0f);
				PlayerPrefs.Save();
			}

			_usedSeconds = PlayerPrefs.GetFloat(UsedSecondsKey, 0f);
			if (_usedSeconds >= freeMinutes * 60f)
			{
				return false;
			}

			_freeMinutes = freeMinutes;
			_bonusForEachInvite = bonusForEachInvite;
			_mode = mode;
			_running = true;
			SubscriptionManager.Instance.Unlock();
			WindowsManager.Instance.ShowWonFreeMinutesPopup(freeMinutes);
			AnalyticsManager.Instance.LogEvent("won_minutes_popup", MixpanelTool.BuildWonMinutesPopupEvent(_mode.ToString(), _freeMinutes, _bonusForEachInvite), 2, false);
			return true;
		}

		private void Update()
		{
			if (!_running)
			{
				return;
			}

			// A purchase or free days taken meanwhile replace the free minutes.
			if (SubscriptionManager.Instance.CurrentSubscriptionType != SubscriptionManager.SubscriptionType.FreeMinutes)
			{
				_running = false;
				return;
			}

			_usedSeconds += Time.deltaTime;
			PlayerPrefs.SetFloat(UsedSecondsKey, _usedSeconds);
			if (_usedSeconds >= _freeMinutes * 60f)
			{
				_running = false;
				PlayerPrefs.Save();
				SubscriptionManager.Instance.Lock();
				// No invites are recorded, so no bonus days were rewarded.
				WindowsManager.Instance.ShowFreeMinutesOverPopup(_freeMinutes, 0);
				AnalyticsManager.Instance.LogEvent("free_minutes_over", MixpanelTool.BuildFreeMinutesOverEvent(_mode.ToString(), _freeMinutes, _bonusForEachInvite), 2, false);
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				PlayerPrefs.Save();
			}
		}
	}
}
