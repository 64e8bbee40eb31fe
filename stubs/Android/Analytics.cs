// Stand-in for the app's Java analytics plugin (com.syvelix.bravavo.analytics.AnalyticsManager),
// the Flurry SDK class (com.flurry.android.FlurryAgent) and java.util.HashMap. The two analytics
// classes are [Logged]: the Java VM stand-in writes each call with its arguments (a HashMap as a
// JSON object) as a line of Android.AnalyticsLogPath; the calls themselves send nothing.
using System;
using System.Collections.Generic;
using System.IO;
using StandIn.Java.com.unity3d.player;

namespace StandIn.Java.com.syvelix.bravavo.analytics
{
	[Logged]
	public static class AnalyticsManager
	{
		public static void Init(UnityPlayerActivity activity) { }

		/// <summary>Milliseconds since 1970 of the install: the creation of the data folder.</summary>
		public static float GetInstallDate()
		{
			Directory.CreateDirectory(Settings.DataPath);
			return (float)(Directory.GetCreationTimeUtc(Settings.DataPath) - DateTime.UnixEpoch).TotalMilliseconds;
		}

		public static void logEvent(string eventId, int typeMask) { }
		public static void logEvent(string eventId, java.util.HashMap parameters, int typeMask) { }
		public static void ResetMixPanelExtraProperties() { }
		public static void logFlurryTimedEvent(string eventId) { }
		public static void logFlurryTimedEvent(string eventId, java.util.HashMap parameters) { }
		public static void logFlurryEndTimedEvent(string eventId) { }
		public static void logLocalyticsScreen(string screen) { }
		public static void ResetExtraProperties() { }
		public static void setMixpanelExtraProperties(string properties) { }
		public static void setMixpanelSuperProperty(string properties) { }
		public static void setMixpanelSuperPropertyOnce(string properties) { }
		public static void flushMixpanel() { }
		public static void setContentCountryCode(string countryCode) { }
		public static void setSubscriptionType(string subscriptionType) { }
		public static void SetMixpanelSampling(int sample) { }
		public static void setCurrentSkin(string skin) { }
		public static void setCustomDimension(int index, string value) { }
	}
}

namespace StandIn.Java.com.flurry.android
{
	[Logged]
	public static class FlurryAgent
	{
		public static void onStartSession(UnityPlayerActivity context, string apiKey) { }
		public static void onEndSession(UnityPlayerActivity context) { }
	}
}

namespace StandIn.Java.java.util
{
	public class HashMap : Dictionary<object, object>
	{
		public object put(object key, object value)
		{
			TryGetValue(key, out object previous);
			this[key] = value;
			return previous;
		}
	}
}
