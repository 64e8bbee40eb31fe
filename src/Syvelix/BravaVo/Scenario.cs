using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using UnityEngine;

namespace Syvelix.BravaVo
{
	/// <summary>
	/// A scenario JSON: {"id", "version", "mixpanel_sampling_rate", "lock_new_skins", "free_videos": [video ids],
	/// "events": [{"trigger": "open", "action": "start_trial", "context": {...}}]}. Triggers and actions use the
	/// snake_case names of ScenarioEvent and ScenarioAction. The remote JSON is used when it holds an object,
	/// else the embedded one.
	/// </summary>
	public class Scenario
	{
		private static readonly string[] TriggerNames = new ScenarioEvent(null, ScenarioEvent.EventTrigger.FirstOpen).Triggers;

		private int _id;
		private int _version;
		private bool _isEmbedded;
		private float _mixpanelSamplingRate = -1f;
		private bool _lockNewSkins;
		private List<string> _freeVideos = new List<string>();
		private List<ScenarioEvent> _events = new List<ScenarioEvent>();

		public Scenario(string embeddedJson, string remoteJson)
		{
			Dictionary<string, object> data = Parse(remoteJson);
			_isEmbedded = (data == null);
			if (_isEmbedded)
			{
				data = Parse(embeddedJson) ?? new Dictionary<string, object>();
			}

			_id = (int)DictionaryUtils.GetLong(data, "id");
			_version = (int)DictionaryUtils.GetLong(data, "version");
			_lockNewSkins = DictionaryUtils.GetBool(data, "lock_new_skins", false);
			// A negative rate (the default) lets AnalyticsManager use its own.
			if (data.ContainsKey("mixpanel_sampling_rate"))
			{
				_mixpanelSamplingRate = Convert.ToSingle(data["mixpanel_sampling_rate"], CultureInfo.InvariantCulture);
			}

			List<object> freeVideos = data.ContainsKey("free_videos") ? data["free_videos"] as List<object> : null;
			if (freeVideos != null)
			{
				foreach (object video in freeVideos)
				{
					_freeVideos.Add(Convert.ToString(video, CultureInfo.InvariantCulture));
				}
			}

			List<object> events = data.ContainsKey("events") ? data["events"] as List<object> : null;
			if (events != null)
			{
				foreach (object item in events)
				{
					AddEvent(item as Dictionary<string, object>);
				}
			}
		}

		public int Id
		{
			get { return _id; }
		}

		public int Version
		{
			get { return _version; }
		}

		public bool IsEmbedded
		{
			get { return _isEmbedded; }
		}

		public float MixpanelSamplingRate
		{
			get { return _mixpanelSamplingRate; }
		}

		public bool LockNewSkins
		{
			get { return _lockNewSkins; }
		}

		public bool IsVideoFree(string videoId)
		{
			return _freeVideos.Contains(videoId);
		}

		/// <summary>
		/// The events of one trigger in scenario order, as a new list, so callers may remove events while
		/// going through it.
		/// </summary>
		public List<ScenarioEvent> GetEvents(ScenarioEvent.EventTrigger trigger)
		{
			return _events.FindAll(scenarioEvent => scenarioEvent.Trigger == trigger);
		}

		public void RemoveEvent(ScenarioEvent scenarioEvent)
		{
			_events.Remove(scenarioEvent);
		}

		private static Dictionary<string, object> Parse(string json)
		{
			return string.IsNullOrEmpty(json) ? null : Json.Deserialize(json) as Dictionary<string, object>;
		}

		/// <summary>
		/// Events with an unknown trigger, or an action that is unknown or cannot be built, are left out, so
		/// every kept event has an action.
		/// </summary>
		private void AddEvent(Dictionary<string, object> item)
		{
			int trigger = Array.IndexOf(TriggerNames, DictionaryUtils.GetString(item, "trigger"));
			if (trigger < 0)
			{
				Debug.LogWarning("[Scenario] Unknown trigger in scenario " + _id);
				return;
			}

			try
			{
				Dictionary<string, object> context = DictionaryUtils.GetDictionary(item, "context") ?? new Dictionary<string, object>();
				ScenarioAction action = ScenarioAction.BuildAction(DictionaryUtils.GetString(item, "action"), context);
				if (action != null)
				{
					_events.Add(new ScenarioEvent(action, (ScenarioEvent.EventTrigger)trigger));
				}
			}
			catch (Exception ex)
			{
				Debug.LogWarning("[Scenario] Could not build an action of scenario " + _id + ": " + ex.Message);
			}
		}
	}
}
