// Stand-in for the app's Android activity (com.unity3d.player.UnityPlayer.currentActivity): device
// facts from this machine or StandIn.Android/Settings, the native video player (records and prints
// the playlist), and the screens it opens (printed).
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn.Java.com.unity3d.player
{
	public static class UnityPlayer
	{
		public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
	}

	public class UnityPlayerActivity
	{
		public bool isConnected() { return Settings.InternetReachability != NetworkReachability.NotReachable; }
		public bool isConnectedViaWifi() { return Settings.InternetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
		public bool isConnectedVia3G() { return Settings.InternetReachability == NetworkReachability.ReachableViaCarrierDataNetwork; }
		public long getFreeSpace() { return Android.FreeSpace ?? new DriveInfo(Settings.DataPath).AvailableFreeSpace; }
		public int getVersionCode() { return Android.VersionCode; }
		public string getMsisdn() { return Android.Msisdn; }
		public bool hasSimcard() { return !string.IsNullOrEmpty(Android.Msisdn); }
		public bool hasSNISupport() { return true; }

		/// <summary>Storage is short when it is under both the megabytes and the percent of the drive.</summary>
		public bool hasSufficientMemory(int percent, int megabytes)
		{
			long free = getFreeSpace();
			return free >= megabytes * 1048576L || free * 100 >= percent * new DriveInfo(Settings.DataPath).TotalSize;
		}

		public void addVideoToPlayList(string characterId, string videoId, string videoName, string url, string path, bool hasSubtitle, bool isStream, bool isNewVideo, string videoType, string source)
		{
			Android.Playlist.Add(isStream ? url : path);
		}

		public void playVideo(int autoRepeat, int babyMode, int startIndex)
		{
			Android.PlayedVideos.Clear();
			Android.PlayedVideos.AddRange(Android.Playlist);
			Android.Playlist.Clear();
			Debug.Log("[Video player] auto repeat " + autoRepeat + ", baby mode " + babyMode + ", from " + startIndex + ": " + string.Join(", ", Android.PlayedVideos.Select(Path.GetFileName)));
		}

		public void setVideoScreenNormal()
		{
			Debug.Log("[Video player] normal screen");
		}

		public void rateApp()
		{
			Debug.Log("[Activity] rate app");
		}

		public void openSecretScreen(string location, string scenarioId, string subscription, string scenarioPath, string freeDaysExpiration)
		{
			Debug.Log("[Activity] secret screen: " + string.Join(", ", location, scenarioId, subscription, scenarioPath, freeDaysExpiration));
		}

		public void startLearnToDrawActivity(string json)
		{
			Debug.Log("[Activity] learn to draw: " + json);
		}

		public void checkIfReceivedFreeDays()
		{
			if (Android.Billing.FreeDays > 0)
				Android.Send("SubscriptionManager", "ReceivedFreeDaysCallback", Android.Billing.FreeDays.ToString(), 0f);
			Android.Billing.FreeDays = 0;
		}
	}
}
