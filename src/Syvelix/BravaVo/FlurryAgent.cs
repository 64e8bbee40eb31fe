/*
 * Forwards Flurry session start and end to the Java class com.flurry.android.FlurryAgent through
 * static calls, passing Unity's current activity each time. Each call opens and disposes its own
 * AndroidJavaClass handles, so no state is kept between calls.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
	/// <summary>
	/// Flurry sessions through the Android Flurry SDK, on the current activity.
	/// </summary>
	public class FlurryAgent
	{
		private const string FlurryAgentClass = "com.flurry.android.FlurryAgent";

		public void StartSession(string apiKey)
		{
			using (AndroidJavaClass flurry = new AndroidJavaClass(FlurryAgentClass))
			{
				flurry.CallStatic("onStartSession", GetActivity(), apiKey);
			}
		}

		public void EndSession()
		{
			using (AndroidJavaClass flurry = new AndroidJavaClass(FlurryAgentClass))
			{
				flurry.CallStatic("onEndSession", GetActivity());
			}
		}

		private static AndroidJavaObject GetActivity()
		{
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				return player.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}
	}
}
