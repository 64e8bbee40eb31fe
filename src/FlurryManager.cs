/*
 * Ties a Flurry session to the app's lifetime and focus, and logs startup events through
 * AnalyticsManager. The first instance to wake becomes the singleton and survives scene loads. A
 * session starts on Awake or resume and ends on pause or quit. Start logs a one-time install event
 * gated by a PlayerPrefs flag and an app-open event carrying the connection type.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryManager : MonoBehaviour {
	const string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";
	const string FlurryInstallKey = "FlurryInstallKey";

	private Syvelix.BravaVo.FlurryAgent _flurryAgent;
	private static FlurryManager _instance;
		
	public static FlurryManager Instance
	{
		get
		{
			if (_instance == null) 
			{
				_instance = (FlurryManager)FindObjectOfType(typeof(FlurryManager));
				if(_instance != null)	
				{
					_instance.StartSession();
				}else{
					Debug.LogWarning("FlurryManager: Something is realy wrong here!");
				}
			}
			
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
			StartSession();
		}
		DontDestroyOnLoad (this);
	}

	void OnApplicationQuit() {
		EndSession();
	}

	// Use this for initialization
	void Start() {


		// The flag is set and saved before logging, so a failed log still prevents a repeat
		// install event.
		if (PlayerPrefs.GetInt(FlurryInstallKey, 0) == 0) {
			PlayerPrefs.SetInt(FlurryInstallKey, 1);
			PlayerPrefs.Save();
			AnalyticsManager.Instance.LogEvent("Application Installed", AnalyticsManager.TYPE_FLURRY);
		}

		var parameters = new Dictionary<string, string>();
		var connectionType = "NoConnection";
		if (Syvelix.BravaVo.PlatformUtils.IsConnected())
		{
			// Connection is "NoConnection" when offline, otherwise "WiFi" or "Other".
			connectionType = Syvelix.BravaVo.PlatformUtils.IsConnectedViaWifi() ? "WiFi" : "Other";
		}
		parameters.Add("Network Connection", connectionType);
		AnalyticsManager.Instance.LogEvent("Application Open", parameters, AnalyticsManager.TYPE_FLURRY);
	}

	void OnApplicationPause(bool pause) {
		if (pause) {
			EndSession();
		} else {
			StartSession();
		}
	}

	/// <summary>
	/// The null check keeps repeated calls from opening a second session. Its first use also
	/// triggers AnalyticsManager's lazy Init. Disk space and days since install are also sent
	/// bucketed by AnalyticsHelper, in steps of 100 and 5. The event goes to Flurry and Localytics
	/// (mask 9).
	/// </summary>
	void StartSession() {
		if (_flurryAgent == null) {
			_flurryAgent = new Syvelix.BravaVo.FlurryAgent();
			_flurryAgent.StartSession(FLURRY_API_KEY);

			var parameters = new Dictionary<string, string>();
			parameters.Add("freeDiskSpace", AnalyticsHelper.GetValueRange(Syvelix.BravaVo.PlatformUtils.GetFreeMBSpace(), 100f));
			parameters.Add("daysSinceInstall", AnalyticsManager.Instance.DaysSinceInstall.ToString());
			parameters.Add("rangeOfDaysSinceInstall", AnalyticsHelper.GetValueRange(AnalyticsManager.Instance.DaysSinceInstall, 5));
			parameters.Add("videoStreaming", VideoManager.Instance.StreamVideos.ToString());
			parameters.Add("subscription", SubscriptionManager.Instance.Subscribed.ToString());
			parameters.Add("subscriptionExpired", SubscriptionManager.Instance.SubscriptionExpired.ToString());
			parameters.Add("device/gpu/npot", SystemInfo.deviceModel + " / " + SystemInfo.graphicsDeviceName + " / " + SystemInfo.npotSupport);
			parameters.Add("os", SystemInfo.operatingSystem);
			AnalyticsManager.Instance.LogEvent("StartSession", parameters, AnalyticsManager.TYPE_FLURRY | AnalyticsManager.TYPE_LOCALYTICS, true);
		}
	}
	
	/// <summary>
	/// Clearing the agent lets the next StartSession open a new session after a resume.
	/// </summary>
	void EndSession() {
		if (_flurryAgent != null) {
			_flurryAgent.EndSession();
			_flurryAgent = null;
		}
	}
}
