using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game's calls to the Android side (stubs/Android) and the answers coming back by UnitySendMessage.
public class AndroidSideTests : IDisposable
{
	public AndroidSideTests()
	{
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "android-tests-" + Guid.NewGuid().ToString("N"));
		Settings.Quiet = true;
		Player.Reset();
	}

	public void Dispose()
	{
		ContentServer.Stop();
		Player.Reset();
	}

	static void NewLocationProvider()
	{
		SupportedLocations locations = ScriptableObject.CreateInstance<SupportedLocations>();
		locations._locations = new[] { new LocationData { _locationCode = "US", _locationLanguage = "en", _locationGroup = "US" } };
		LocalizationData strings = ScriptableObject.CreateInstance<LocalizationData>();
		strings._supportedLanguages = new List<string> { "en" };
		strings._data = new List<LocalizationEntry>();
		GameObject prefab = Player.NewPrefab("LocationProvider");
		LocationProvider provider = prefab.AddComponent<LocationProvider>();
		provider._supportedLocations = locations;
		provider._localizationData = strings;
		Object.Instantiate(prefab);
	}

	static AnalyticsManager NewAnalytics()
	{
		AnalyticsManager analytics = new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
		analytics.enabled = false;
		return AnalyticsManager.Instance;
	}

	[Fact]
	public void VideoAndSubtitleDownloadThroughTheJavaDownloaderReachDownloaded()
	{
		ContentServer.Start();
		ContentServer.MapHosts();
		NewLocationProvider();
		NewAnalytics();
		DownloadManager downloads = new GameObject("DownloadManager").AddComponent<DownloadManager>();
		VideoData.Url url = new VideoData.Url { url = "http://content.example/bravavo_android/cn/videos/owl/owl1.mp4" };
		string path = Path.Combine(Application.persistentDataPath, "Videos", "owl", "owl1.mp4");
		VideoManager.VideoStatus status = new VideoManager.VideoStatus();
		int size = 0;

		downloads.StartCoroutine(downloads.DownloadVideoAndSubtitles(url, path, status, s => size = s));

		Assert.True(Player.RunUntil(() => status.State == VideoManager.VideoState.Downloaded, 30));
		Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ContentServer/data/bravavo_android/cn/videos/owl/owl1.mp4")), File.ReadAllBytes(path));
		Assert.True(File.Exists(Path.ChangeExtension(path, ".srt")));
		Assert.Equal(14, size);
		Assert.Equal(new[] { "Download", "Download" }, Android.Calls.Where(c => c.Class == "com.syvelix.bravavo.download.DownloadManager").Select(c => c.Method));
		Assert.Contains(File.ReadAllLines(Android.AnalyticsLogPath), l => l.StartsWith("{\"class\":\"com.syvelix.bravavo.analytics.AnalyticsManager\",\"method\":\"logEvent\",\"args\":[\"Video Download - ByteRate US\",{\"ByteRate\":") && l.EndsWith(",1]}"));
	}

	[Fact]
	public void MissingVideoFailsBackToEmptyAndLeavesNoFile()
	{
		ContentServer.Start();
		ContentServer.MapHosts();
		DownloadManager downloads = new GameObject("DownloadManager").AddComponent<DownloadManager>();
		VideoData.Url url = new VideoData.Url { url = "http://content.example/bravavo_android/cn/videos/owl/none.mp4", hasSubtitle = false };
		string path = Path.Combine(Application.persistentDataPath, "Videos", "owl", "none.mp4");
		VideoManager.VideoStatus status = new VideoManager.VideoStatus { State = VideoManager.VideoState.Downloading };

		downloads.StartCoroutine(downloads.DownloadVideoAndSubtitles(url, path, status, null));

		Assert.True(Player.RunUntil(() => status.State == VideoManager.VideoState.Empty, 30));
		Assert.False(File.Exists(path));
		Assert.False(File.Exists(path + ".part"));
	}

	[Fact]
	public void AnalyticsEventIsLoggedWithItsMaskAndHashMapValues()
	{
		NewAnalytics().LogEvent("Application Open", new Dictionary<string, string> { { "Network Connection", "WiFi" }, { "", "" } }, AnalyticsManager.TYPE_FLURRY | AnalyticsManager.TYPE_LOCALYTICS);

		string[] lines = File.ReadAllLines(Android.AnalyticsLogPath);
		Assert.Equal("{\"class\":\"com.syvelix.bravavo.analytics.AnalyticsManager\",\"method\":\"Init\",\"args\":[\"com.unity3d.player.UnityPlayerActivity\"]}", lines[0]);
		Assert.Equal("{\"class\":\"com.syvelix.bravavo.analytics.AnalyticsManager\",\"method\":\"logEvent\",\"args\":[\"Application Open\",{\"Network Connection\":\"WiFi\",\"EmptyKey\":\"EmptyValue\"},9]}", lines.Last());
	}

	[Fact]
	public void CarrierSubscribeIsRefusedUnlessATestApprovesThePin()
	{
		new GameObject("CarrierIABManager").AddComponent<CarrierIABManager>();
		List<string> seen = new List<string>();
		CarrierIABManager.getCarrierSuccess = id => seen.Add("carrier " + id);
		CarrierIABManager.getCarrierFailed = e => seen.Add("no carrier " + e);
		CarrierIABManager.subscribePinCodeCaptureTimedOutEvent = (ddd, number) => seen.Add("pin for " + ddd + number);
		CarrierIABManager.purchaseSucceededEvent = () => seen.Add("subscribed");
		CarrierIABManager.purchaseFailedEvent = e => seen.Add("failed " + e);

		CarrierIAB.GetCarrierId("11987654321");
		Player.RunFrames(2);
		Android.Billing.CarrierId = "7";
		CarrierIAB.GetCarrierId("11987654321");
		CarrierIAB.SubscribeSubmit("11", "987654321", "7", "sku", true);
		Player.RunFor(44);
		Assert.Equal(new[] { "no carrier CARRIER_NOT_FOUND", "carrier 7" }, seen);
		Player.RunFor(2);
		CarrierIAB.SubscribeSubmitPinCode("1234");
		Player.RunFrames(2);
		Android.Billing.ApproveCarrierPin = true;
		CarrierIAB.SubscribeSubmitPinCode("1234");
		Player.RunFrames(2);

		Assert.Equal(new[] { "no carrier CARRIER_NOT_FOUND", "carrier 7", "pin for 11987654321", "failed INVALID_PIN", "subscribed" }, seen);
		Assert.Equal("{\"ddd\":\"11\",\"number\":\"987654321\",\"carrierId\":\"7\"}", Android.Calls.Single(c => c.Method == "subscribe").Args[0]);
		Assert.Equal("7", PlayerPrefs.GetString("carrier.id"));
	}

	[Fact]
	public void UnknownJavaClassOrMethodThrowsAndMessagesArriveNextFrame()
	{
		Assert.Throws<AndroidJavaException>(() => new AndroidJavaClass("com.syvelix.bravavo.Nothing"));
		Assert.Throws<AndroidJavaException>(() => new AndroidJavaClass("com.syvelix.bravavo.KiwiPlugin").CallStatic<AndroidJavaObject>("instance").Call("nothing"));
		Assert.False(PlatformUtils.HasSimcard());
		Assert.Equal("", PlatformUtils.GetMsisdn());
		new GameObject("KiwiManager").AddComponent<KiwiManager>().enabled = false;
		new GameObject("SubscriptionManager").AddComponent<SubscriptionManager>();

		KiwiManager.Instance.CheckSubscriptions();
		Assert.False(SubscriptionManager.Instance.CarrierFinished);
		Player.Frame();

		Assert.True(SubscriptionManager.Instance.CarrierFinished);
		Assert.False(SubscriptionManager.Instance.CarrierValue);
		Assert.Equal("None", KiwiManager.Instance.getSubscriptionType());
	}
}
