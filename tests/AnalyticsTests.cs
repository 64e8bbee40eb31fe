using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Analytics from the host's start as the plugin stand-ins (the app's analytics class and
// FlurryAgent) record them, one JSON line a call.
public class AnalyticsTests : IDisposable
{
	/// <summary>
	/// Common prefix of every line the app's analytics class writes; the tests append the quoted
	/// method name and the args array.
	/// </summary>
	const string Plugin = "{\"class\":\"com.syvelix.bravavo.analytics.AnalyticsManager\",\"method\":";

	public void Dispose()
	{
		Ui.Close();
	}

	static string[] Log()
	{
		return File.ReadAllLines(Android.AnalyticsLogPath);
	}

	static string Arg(string method, int index = 0)
	{
		// Takes the most recent matching call, so a repeated call gives its latest argument; with
		// no such call Enumerable.Last throws InvalidOperationException.
		return (string)Android.Calls.Last(c => c.Method == method).Args[index];
	}

	// The "k/v;" pairs the game sends as Mixpanel super properties.
	static Dictionary<string, string> SuperProperties()
	{
		// Allows at most 5 seconds of frame time; a false result fails the test here rather than
		// in the parsing below.
		Assert.True(Player.RunUntil(() => Android.Calls.Exists(c => c.Method == "setMixpanelSuperProperty"), 5f));
		// Splits on ';' dropping empty entries, then each pair on '/', key first:
		// "account_type/subscribed;session_number/0;" gives account_type=subscribed and
		// session_number=0. A key sent twice makes ToDictionary throw.
		return Arg("setMixpanelSuperProperty").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('/')).ToDictionary(p => p[0], p => p[1]);
	}

	[Fact]
	public void StartSendsSuperPropertiesDimensionsInstallAndOneFlurrySessionPerForegroundStay()
	{
		Ui.Open();
		Dictionary<string, string> properties = SuperProperties();
		AnalyticsManager analytics = AnalyticsManager.Instance;
		// Assert.Equal compares the keys as a sequence, so the order they come back in matters as
		// well as the set.
		Assert.Equal(new[] { "account_type", "session_number", "scenario_id", "skin", "free_videos_amount", "days_since_install", "streaming_on", "test_version" }, properties.Keys);
		// free_videos_amount and streaming_on are left out of this fixed-value check; streaming_on
		// depends on VideoManager and is compared on the next line.
		Assert.Equal(new[] { "subscribed", "0", "107", SkinManager.Instance.CurrentSkin.ToString().ToLower(), "0", "3" }, new[] { "account_type", "session_number", "scenario_id", "skin", "days_since_install", "test_version" }.Select(k => properties[k]));
		Assert.Equal(VideoManager.Instance.StreamVideos.ToString(), properties["streaming_on"]);
		// Day and month are written with no zero padding, so the expected text is built from the
		// install date's parts rather than formatted.
		Assert.Equal("install_date/" + analytics.InstallDate.Day + "." + analytics.InstallDate.Month + "." + analytics.InstallDate.Year + ";", Arg("setMixpanelSuperPropertyOnce"));
		string[] log = Log();
		Assert.StartsWith(Plugin + "\"Init\"", log[0]);
		Assert.Single(log, Plugin + "\"logEvent\",\"args\":[\"install\",{},2]}");
		// Dimension 0 must carry "107", dimension 1 may carry any value, and dimension 2 carries
		// the streaming flag as text; each must appear exactly once.
		foreach (string dimension in new[] { "0,\"107\"]", "1,", "2,\"" + VideoManager.Instance.StreamVideos + "\"]" })
			Assert.Single(log, l => l.StartsWith(Plugin + "\"setCustomDimension\",\"args\":[" + dimension));
		Assert.Contains("{\"class\":\"com.flurry.android.FlurryAgent\",\"method\":\"onStartSession\",\"args\":[\"com.unity3d.player.UnityPlayerActivity\",\"YOUR_FLURRY_API_KEY\"]}", log);
		// The trailing 9 is the same mask value that AndroidSideTests gets from TYPE_FLURRY |
		// TYPE_LOCALYTICS.
		Assert.Single(log, l => l.StartsWith(Plugin + "\"logEvent\",\"args\":[\"StartSession\",{\"freeDiskSpace\":") && l.Contains("\"videoStreaming\":") && l.EndsWith(",9]}"));
		Assert.Single(log, Plugin + "\"logEvent\",\"args\":[\"Application Installed\",1]}");
		Assert.Contains(Plugin + "\"logEvent\",\"args\":[\"Application Open\",{\"Network Connection\":\"WiFi\"},1]}", log);

		// Pausing, resuming and quitting must end the first Flurry session, start a second one and
		// end that too: four calls in that order, and a second StartSession line.
		Player.Pause(true);
		Player.Pause(false);
		Player.Quit();
		Assert.Equal(new[] { "onStartSession", "onEndSession", "onStartSession", "onEndSession" }, Android.Calls.Where(c => c.Class == "com.flurry.android.FlurryAgent").Select(c => c.Method));
		Assert.Equal(2, Log().Count(l => l.Contains("[\"StartSession\"")));
	}

	[Theory]
	[InlineData(60, "4")]
	[InlineData(600, "5")]
	public void SessionNumberCountsLaunchesMoreThanFiveMinutesApart(int secondsSinceLastLogin, string session)
	{
		// 60 seconds since the last login keeps the stored count of 4; 600 seconds, more than five
		// minutes, raises it to 5, both in the super property and in PlayerPrefs.
		Ui.Open(before: () =>
		{
			PlayerPrefs.SetInt("SessionNumber", 4);
			// DateTime.ToString uses the current culture, so the stored text is in whatever format
			// the running process reads back.
			PlayerPrefs.SetString("LastLogin", DateTime.Now.AddSeconds(-secondsSinceLastLogin).ToString());
		});
		Assert.Equal(session, SuperProperties()["session_number"]);
		Assert.Equal(session, PlayerPrefs.GetInt("SessionNumber").ToString());
	}

	// A relaunch after an update (version code over 50) of a device left out at a 100 % rate for
	// scenario 107, whose shipped scenario now samples every device.
	[Theory]
	[InlineData(107, 1f, 0)]
	[InlineData(101, 1f, 255)]
	public void MixpanelSamplingIsDrawnAgainOnlyForANewScenarioOrRateAndGatesExtraProperties(int storedScenario, float storedRate, int selected)
	{
		Ui.Open(before: () =>
		{
			// Rewrites every embedded scenario so its sampling rate of 0.05 becomes 1; a device
			// that is drawn again is then always selected.
			foreach (SupportedLocations locations in Resources.FindObjectsOfTypeAll(typeof(SupportedLocations)))
				foreach (LocationData location in locations.Locations)
					location._embeddedScenario = new TextAsset(location.EmbeddedScenario.text.Replace("\"mixpanel_sampling_rate\": 0.05", "\"mixpanel_sampling_rate\": 1"));
			Android.VersionCode = 60;
			PlayerPrefs.SetInt("LastVersionCodeKey", 60);
			// With 107 and rate 1 stored, the scenario and rate match the shipped ones and the
			// stored 0 stays; with 101 stored the scenario differs, so it is drawn again at rate 1
			// and gives 255.
			PlayerPrefs.SetInt("MixPanelScenario", storedScenario);
			PlayerPrefs.SetFloat("MixPanelSampling", storedRate);
			PlayerPrefs.SetInt("MixPanelDeviceSelected", 0);
		});
		Assert.Equal(selected, PlayerPrefs.GetInt("MixPanelDeviceSelected"));
		Assert.Equal(107, PlayerPrefs.GetInt("MixPanelScenario"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("MixPanelSampling"));
		Assert.Equal(selected, (int)Android.Calls.Last(c => c.Method == "SetMixpanelSampling").Args[0]);

		// Cleared so the comparison below sees only the calls made by this one LogEvent.
		Android.Calls.Clear();
		AnalyticsManager.Instance.LogEvent("opens_playground", new Dictionary<string, string> { { "hour", "9" } }, MixpanelTool.Channel.mixpanel);
		// Only a selected device (255) gets the extra ResetMixPanelExtraProperties call between
		// the sampling call and the event.
		Assert.Equal(selected == 255 ? new[] { "SetMixpanelSampling", "ResetMixPanelExtraProperties", "logEvent" } : new[] { "SetMixpanelSampling", "logEvent" }, Android.Calls.Select(c => c.Method));
	}
}
