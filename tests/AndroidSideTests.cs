using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;

// The game's calls to the Android side (stubs/Android) and the answers coming back by UnitySendMessage.
public class AndroidSideTests : IDisposable
{
	public AndroidSideTests()
	{
		// xUnit builds a new instance for every test, so each test writes into its own fresh
		// folder.
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "android-tests-" + Guid.NewGuid().ToString("N"));
		Settings.Quiet = true;
		Player.Reset();
	}

	public void Dispose()
	{
		ContentServer.Stop();
		Player.Reset();
	}

	[Fact]
	public void MissingVideoFailsBackToEmptyAndLeavesNoFile()
	{
		ContentServer.Start();
		// Without the host mapping, Settings.MapUrl refuses content.example with
		// InvalidOperationException.
		ContentServer.MapHosts();
		DownloadManager downloads = new GameObject("DownloadManager").AddComponent<DownloadManager>();
		VideoData.Url url = new VideoData.Url { url = "http://content.example/bravavo_android/cn/videos/owl/none.mp4", hasSubtitle = false };
		string path = Path.Combine(Application.persistentDataPath, "Videos", "owl", "none.mp4");
		VideoManager.VideoStatus status = new VideoManager.VideoStatus { State = VideoManager.VideoState.Downloading };

		downloads.StartCoroutine(downloads.DownloadVideoAndSubtitles(url, path, status, null));

		// Up to 30 seconds of frame time; the file checks are only meaningful once the state has
		// reached Empty.
		Assert.True(Player.RunUntil(() => status.State == VideoManager.VideoState.Empty, 30));
		Assert.False(File.Exists(path));
		Assert.False(File.Exists(path + ".part"));
	}

	[Fact]
	public void AnalyticsEventIsLoggedWithItsMaskAndHashMapValues()
	{
		new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>().enabled = false;
		// The pair with empty key and value is written as "EmptyKey":"EmptyValue", and the two
		// type flags combine into the trailing mask 9.
		AnalyticsManager.Instance.LogEvent("Application Open", new Dictionary<string, string> { { "Network Connection", "WiFi" }, { "", "" } }, AnalyticsManager.TYPE_FLURRY | AnalyticsManager.TYPE_LOCALYTICS);

		string[] lines = File.ReadAllLines(Android.AnalyticsLogPath);
		Assert.Equal("{\"class\":\"com.syvelix.bravavo.analytics.AnalyticsManager\",\"method\":\"logEvent\",\"args\":[\"Application Open\",{\"Network Connection\":\"WiFi\",\"EmptyKey\":\"EmptyValue\"},9]}", lines.Last());
	}
}
