/*
 * Starts the host against a local content server and follows the content it brings in. That covers
 * the loader's errors, bundle fetches, catalogue refreshes, video shelves, downloads, playback
 * lists, badges, location and music. Tests that alter server files first take a private copy with
 * CopyServerData and serve that; the others serve the shipped data. The frames are run with
 * Player.RunUntil under a frame-time limit. The checks then read loader labels, files under
 * Settings.DataPath, ContentServer.Requests and the recorded Android calls. Badges live in a
 * static dictionary, so NewProcess clears it to simulate a restart. Dispose restores the static
 * Settings that the tests change.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BravaVo.Host;
using static WorldTests;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The content from the host's start (its shelf scenes): bundles, catalogue, shelves, video downloads
// and playback, badges, location and music, each test with its own data folder and content server.
public class ContentTests : IDisposable
{
	/// <summary>
	/// Bundle folder under the server's data root; tests add "/" in front to match request paths or
	/// combine it with a copied data folder.
	/// </summary>
	const string Bundles = "bravavo_unity/bundles/android/2.2.5.unity5.0China";
	const string Cn = "bravavo_android/cn";

	public ContentTests()
	{
		// A unique folder per test, since xUnit builds one instance per test; CopyServerData
		// derives its folder from this path too.
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "bravavo-content-" + Guid.NewGuid().ToString("N"));
		Settings.Quiet = true;
		// Clears the badge dictionary that an earlier test in the process may have filled.
		NewProcess();
	}

	public void Dispose()
	{
		ContentServer.Stop();
		Player.Reset();
		// Settings holds these in static properties, so a test that changes them would otherwise
		// leak into the next.
		Settings.SystemLanguage = SystemLanguage.English;
		Settings.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	[Fact]
	public void LoaderShowsItsErrorsThenOpensTheWorldAndFetchesTheRestInTheBackground()
	{
		string data = CopyServerData();
		string world = Path.Combine(data, Bundles, "bravavoWorldClassic_none_normal.unity3d");
		byte[] bundle = File.ReadAllBytes(world);
		// With no network the loader first shows its no-connection error; restoring reachability
		// lets it go on to request the catalogue.
		Settings.InternetReachability = NetworkReachability.NotReachable;
		Serve(data);
		Start.Open();
		Assert.True(Player.RunUntil(() => LoaderError() == "没有网络连接。", 30));
		Settings.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.True(Player.RunUntil(() => ContentServer.Requests.Contains("/" + Cn + "/data/bravavo_main_v2.json"), 30));
		// Appending one zero byte keeps the name but changes the content, which the loader reports
		// as a corrupted download; writing the original bytes back lets the retry succeed.
		File.WriteAllBytes(world, bundle.Concat(new byte[] { 0 }).ToArray());
		Assert.True(Player.RunUntil(() => LoaderError() == "下载的文件已损坏。", 30));
		File.WriteAllBytes(world, bundle);
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType<LoaderManager>() != null && LoaderError() == null, 10));
		Assert.True(Player.RunUntil(() => Player.LoadedScenes.Contains("WorldSubmarine"), 60));

		// Once the world is open, the remaining bundles are still fetched in the background, as
		// the puzzles request shows.
		Assert.True(Player.RunUntil(() => ContentServer.Requests.Contains("/" + Bundles + "/bravavoPuzzlesGame_none_normal.unity3d"), 30));
		Assert.True(BundlesManager.Instance.IsVideoWagonBundlesChainReady() && BundlesManager.Instance.IsPlaygroundBundleReady() && BundlesManager.Instance.IsLullabyBundleReady());
		Assert.True(Player.RunUntil(() => File.Exists(Path.Combine(Settings.DataPath, "WagonTextures", "owl.jpg")), 10));
	}

	[Fact]
	public void TheLoaderShowsNoErrorWhileTheBundlesComeIn()
	{
		Serve(null);
		Start.Open();
		bool shown = false;
		// Checked at the end of every frame so a briefly shown error is not missed; the finally
		// removes the handler from the static event even if RunToWorld fails.
		Action watch = () => shown |= LoaderError() != null;
		Player.EndOfFrame += watch;
		try { Assert.True(Start.RunToWorld()); } finally { Player.EndOfFrame -= watch; }
		Assert.False(shown);
	}

	[Fact]
	public void ABundleUpdatedOnTheServerIsFetchedAgainOnTheNextStart()
	{
		string data = CopyServerData();
		OpenWorld(data);
		string world = Path.Combine(Bundles, "bravavoWorldSubmarine_none_normal.unity3d");
		// Appending to the served bundle changes it on the server, so the next start, with the
		// same data folder, must request it again.
		File.AppendAllText(Path.Combine(data, world), " 2");

		NewProcess();
		OpenWorld(data);
		Assert.Contains("/" + world, ContentServer.Requests);
	}

	[Fact]
	public void VideoShelfShowsTheCollectionWithItsStatesBadgesAndThumbnails()
	{
		// A file placed before the start counts as already downloaded, so tile 0 shows play and no
		// add icon, while the other two show add icons.
		Place("owl", "owl1.mp4");
		OpenWorld();
		VideoBoxController[] boxes = OpenShelf("owl");

		Assert.Equal(new[] { false, true, true }, boxes.Select(b => b._addIcon.activeSelf));
		Assert.True(boxes[0]._playIcon.activeSelf);
		Assert.Equal(new[] { true, false, false }, boxes.Select(b => b._badgeController._badgeNew.activeSelf));
		Assert.Equal(Ui.Text("BadgeNewVideoKey"), boxes[0]._badgeController._badgeLabel.text);
		Assert.True(Player.RunUntil(() => boxes.All(b => b.Preview.material != null), 10));
		Assert.Contains("/" + Cn + "/images/thumbs/owl3.jpg", ContentServer.Requests);
		// The grid lays the tiles in two rows of cells a thumb plus the gap wide: 0 and 2 on top, 1 under 0.
		UIGrid grid = boxes[0].transform.parent.GetComponent<UIGrid>();
		// A cell is as wide as a tile's thumbnail sprite plus the configured gap between boxes.
		Assert.Equal(boxes[0].Thumb.GetComponent<UISprite>().width + WagonManager.Instance._distanceBetweenVideoBoxes, grid.cellWidth);
		Assert.Equal(new[] { Vector3.zero, new Vector3(0f, -grid.cellHeight, 0f), new Vector3(grid.cellWidth, 0f, 0f) }, boxes.Select(b => b.transform.localPosition - boxes[0].transform.localPosition));
		Player.Click(WagonManager.Instance._backButton.gameObject);
		// The back button must return to the world scene and finish loading within 10 seconds.
		Assert.True(Player.RunUntil(() => SceneManager.Instance.CurrentSceneName == "WorldSubmarine" && !SceneManager.IsLoading, 10));
	}

	[Fact]
	public void GroupShelfOpensTheFilteredShelfOfTheTappedGroup()
	{
		OpenWorld();
		OpenWagon("dino");
		// The dino wagon opens a group shelf of two groups; VideoIndex 1 is the one checked here.
		Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<VideoGroupBoxController>().Length == 2, 10));
		VideoGroupBoxController cat = Object.FindObjectsOfType<VideoGroupBoxController>().Single(b => b.VideoIndex == 1);
		Assert.True(cat._badgeController._badgeNew.activeSelf);
		Assert.True(Player.RunUntil(() => cat.Preview.mainTexture != null, 10));

		Player.Click(cat.gameObject);
		Assert.True(Player.RunUntil(() => SceneManager.Instance.CurrentSceneName == "VideoChest" && Boxes().Length == 2, 10));
		// Only the tapped group's videos make up the shelf list.
		Assert.Equal(new[] { "cat1", "cat2" }, WagonManager.VideoList);
		Player.Click(WagonManager.Instance._backButton.gameObject);
		Assert.True(Player.RunUntil(() => SceneManager.Instance.CurrentSceneName == "VideoGroupWagonSubmarine" && !SceneManager.IsLoading, 10));
	}

	[Fact]
	public void TappingATileDownloadsTheVideoAndItsSubtitleAndTheBadgeBecomesReady()
	{
		OpenWorld();
		VideoBoxController owl1 = OpenShelf("owl")[0];
		Player.Click(owl1.gameObject);

		Assert.True(Player.RunUntil(() => owl1._playIcon.activeSelf, 30));
		Assert.True(File.Exists(VideoFile("owl", "owl1.srt")));
		// The downloaded video must match the server's copy byte for byte, so a truncated or
		// altered transfer fails here.
		Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ContentServer", "data", Cn, "videos", "owl", "owl1.mp4")), File.ReadAllBytes(VideoFile("owl", "owl1.mp4")));
		// Two Download calls: one for the video and one for its subtitle file.
		Assert.Equal(new[] { "Download", "Download" }, StandIn.Android.Calls.Where(c => c.Class == "com.syvelix.bravavo.download.DownloadManager").Select(c => c.Method));
		Assert.Contains(File.ReadAllLines(StandIn.Android.AnalyticsLogPath), l => l.Contains("\"Video Download - ByteRate CN\",{\"ByteRate\":") && l.EndsWith(",1]}"));
		Assert.Equal(Ui.Text("BadgeVideoReadyKey"), owl1._badgeController._badgeLabel.text);
		// The badge state is persisted to badge.info, where owl1 is stored with state 1.
		Assert.Contains("{\"id\":\"owl1\",\"state\":1}", File.ReadAllText(Path.Combine(Settings.DataPath, "Data", "badge.info")));
	}

	[Fact]
	public void PlaySendsTheDownloadedVideosToThePlayerAndStreamsTheRestWhenStreamingIsOn()
	{
		Place("owl", "owl1.mp4");
		OpenWorld();
		VideoBoxController[] boxes = OpenShelf("owl");
		Player.Click(boxes[0].gameObject);
		Assert.True(Player.RunUntil(() => StandIn.Android.PlayedVideos.Count > 0, 5));
		// Argument positions 3 and 4 are skipped; the rest of the single playlist entry is
		// compared exactly.
		Assert.Equal(new object[] { "owl", "owl1", "Owl 1", true, false, true, "Paid", "car" }, Playlist().Single().Where((a, i) => i != 3 && i != 4));
		// GetFullPath normalises the played paths so they compare equal to the Path.Combine form.
		Assert.Equal(new[] { VideoFile("owl", "owl1.mp4") }, StandIn.Android.PlayedVideos.Select(Path.GetFullPath));

		// Streaming on: the videos not downloaded are streamed.
		VideoManager.Instance.StreamVideos = true;
		Player.Click(boxes[2].gameObject);
		Assert.True(Player.RunUntil(() => StandIn.Android.PlayedVideos.Count == 3, 5));
		Assert.Equal("http://content.example/" + Cn + "/videos/owl/owl3.mp4", StandIn.Android.PlayedVideos[2]);
		// Position 6 of the playlist entries is false for the first one and true for the two not
		// downloaded.
		Assert.Equal(new object[] { false, true, true }, Playlist().Skip(1).Select(a => a[6]));
	}

	[Fact]
	public void RandomTvPlaysTheAvailableDownloadedVideos()
	{
		Place("owl", "owl1.mp4");
		Place("owl", "owl2.enc");
		Place("dino", "dino2.mp4");
		OpenWorld();
		Player.Click(RandomTvButton.Instance.gameObject);
		Assert.True(Player.RunUntil(() => StandIn.Android.PlayedVideos.Count > 0, 5));

		// owl2 is premium: open during the trial the scenario starts on the first open.
		object[][] items = Playlist().OrderBy(a => (string)a[1]).ToArray();
		// Sorted by video id because the order in which the playlist is sent is not checked.
		Assert.Equal(new[] { "dino2", "owl1", "owl2" }, items.Select(a => a[1]));
		Assert.All(items, a => Assert.Equal("tv", a[9]));
		Assert.Equal(new object[] { "Free", "Paid", "Paid" }, items.Select(a => a[8]));
		Assert.Equal(new object[] { false, true, false }, items.Select(a => a[7]));
		Assert.Equal(3, StandIn.Android.PlayedVideos.Count);
	}

	[Fact]
	public void EraseAllVideosDeletesEveryFileAndStopsTheDownloads()
	{
		Place("owl", "owl1.mp4");
		Place("owl", "owl1.srt");
		Place("dino", "dino1.mp4");
		OpenWorld();
		Assert.Equal(VideoManager.VideoState.Downloaded, VideoManager.Instance.GetVideoStateById("owl", "owl1"));

		VideoManager.Instance.EraseAllVideos();
		// No file may remain anywhere under Videos, subtitles included.
		Assert.Empty(Directory.GetFiles(Path.Combine(Settings.DataPath, "Videos"), "*", SearchOption.AllDirectories));
		Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoStateById("dino", "dino1"));
		Assert.Contains(StandIn.Android.Calls, c => c.Method == "StopAllDownloads");
	}

	[Fact]
	public void RefreshErasesAVideoRemovedFromItsCharacter()
	{
		string data = CopyServerData();
		Place("owl", "owl1.mp4");
		Place("owl", "owl3.mp4");
		OpenWorld(data);
		// Remembered so the refresh can be shown to leave the free-video count unchanged.
		int free = VideoManager.Instance.GetNumberOfFreeVideos();
		// The next catalogue: owl's version moves on, its collection loses owl3 and gains owl4.
		Edit(Path.Combine(data, Cn, "data", "bravavo_main_v2.json"), "\"id\":\"owl\",\"version\":\"1\"", "\"id\":\"owl\",\"version\":\"2\"");
		Edit(Path.Combine(data, Cn, "data", "collections", "owl.json.tmpl"), "\"id\":\"owl3\"", "\"id\":\"owl4\"");

		WindowsManager.Instance.ShowLoadNewDataScreen();
		// The refresh runs over frames; owl3, dropped from the collection, goes while owl1, still
		// listed, stays.
		Assert.True(Player.RunUntil(() => !File.Exists(VideoFile("owl", "owl3.mp4")), 30));
		Assert.True(File.Exists(VideoFile("owl", "owl1.mp4")));
		Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoStateById("owl", "owl4"));
		Assert.Equal(free, VideoManager.Instance.GetNumberOfFreeVideos());
	}

	[Fact]
	public void BadgesAreKeptInBadgeInfoAcrossARestart()
	{
		Place("owl", "owl1.mp4");
		OpenWorld();
		// A character with a placed video starts as New; playing a video must clear both badges so
		// that they stay cleared after the restart.
		Assert.Equal(WagonBadgeInfo.FlagState.New, BadgeManager.GetWagonState("owl"));
		Player.Click(OpenShelf("owl")[0].gameObject);
		Assert.True(Player.RunUntil(() => StandIn.Android.PlayedVideos.Count > 0, 5));

		NewProcess();
		OpenWorld();
		Assert.Equal(VideoBadgeInfo.BadgeState.None, VideoManager.Instance.GetVideoBadgeStateById("owl", "owl1"));
		Assert.Equal(WagonBadgeInfo.FlagState.None, BadgeManager.GetWagonState("owl"));
	}

	[Fact]
	public void LocationComesFromTheSystemLanguageThenFromTheCountry()
	{
		// A French system language decides the location on the first frame; once the content
		// location resolves, the server's country, CN, wins and the texts follow it.
		Settings.SystemLanguage = SystemLanguage.French;
		Serve(null);
		Start.Open();
		Player.Frame();
		Assert.Equal("FR", LocationProvider.Instance.LocationCode);
		Assert.Equal("Pas de connexion internet.", Ui.Text("InternetNotFoundKey"));
		Assert.True(Player.RunUntil(() => LocationProvider.Instance.ContentLocationResolved, 10));
		Assert.Equal("CN", PlayerPrefs.GetString("CountryCodeKey"));
		Assert.Equal("没有网络连接。", Ui.Text("InternetNotFoundKey"));

		// The next start uses the saved country.
		Start.Open();
		// Set after Start.Open and before running any frame, so this start reads DE as the saved
		// country.
		PlayerPrefs.SetString("CountryCodeKey", "DE");
		Assert.True(Start.RunToWorld());
		Assert.Equal("Keine Internetverbindung.", Ui.Text("InternetNotFoundKey"));
		Assert.Contains("LocalizedAudio_de-de", Player.LoadedScenes);
		Assert.Contains("ContentDE", Player.LoadedScenes);
		// An unknown code falls back to GLOBAL.
		LocationProvider.Instance.SetContentLocation("xx");
		Assert.Equal("GLOBAL", LocationProvider.Instance.LocationCode);
	}

	[Fact]
	public void WorldMusicFollowsDayAndNightAndMuteSilencesIt()
	{
		OpenWorld();
		AudioManager audio = AudioManager.Instance;
		AudioSource music = audio.GetComponent<AudioSource>();
		// Read at the start, because the day-or-night flag decides which clip plays first; the
		// test then switches to the other one.
		bool night = DayCycleManager.CachedIsNight;
		Assert.True(Player.RunUntil(() => music.isPlaying && music.volume >= 1f, 10));
		Assert.Equal(night ? "Night" : "Day", music.clip.name);
		Player.RunFor(0.5f);

		if (night)
			audio.PlayDay();
		else
			audio.PlayNight();
		Assert.True(Player.RunUntil(() => music.clip.name == (night ? "Day" : "Night") && music.volume >= 1f, 15));

		// A second AudioManager must not replace the existing instance after a frame.
		new GameObject("AudioManager").AddComponent<AudioManager>();
		Player.Frame();
		Assert.Same(audio, AudioManager.Instance);
		audio.SetMute(true);
		Assert.True(music.mute && audio.GetAudioSource().mute);
		audio.StopBackgroundWithFade();
		Assert.True(Player.RunUntil(() => !music.isPlaying, 5));
		// The train's motor sound loops through its end notification without an error.
		Assert.Empty(Logged("Exception"));
	}

	[Fact]
	public void AMissingResourceBundleEndsItsDownloadSoTheNextTapRetries()
	{
		string data = CopyServerData();
		OpenWorld(data);
		string file = Path.Combine(data, Bundles, "resources", "bravavo_animalsgameresource_etc_normal.unity3d");
		byte[] bytes = File.ReadAllBytes(file);
		// Deleting the served resource bundle makes its download fail, which must report false and
		// leave no download in progress.
		File.Delete(file);
		bool? finished = null;
		// Replaces the callback so the test can see the result of the failed download.
		BundlesManager.Instance.AnimalsResource.NotifyDownloadFinished = ok => finished = ok;

		BundlesManager.Instance.Load(SceneData.SceneCategory.AnimalsGame);
		Assert.True(Player.RunUntil(() => finished == false, 10));
		Assert.False(BundlesManager.Instance.ExecutingDownload(SceneData.SceneCategory.AnimalsGame));
		File.WriteAllBytes(file, bytes);
		// With the file back, the same Load call must start a new download instead of being
		// blocked by the failed one.
		BundlesManager.Instance.Load(SceneData.SceneCategory.AnimalsGame);
		Assert.True(Player.RunUntil(() => BundlesManager.Instance.IsResourcesBundleReady(SceneData.SceneCategory.AnimalsGame), 10));
	}

	[Fact]
	public void ABundleMissingOnTheServerShowsTheGenericDownloadError()
	{
		string data = CopyServerData();
		string world = Path.Combine(data, Bundles, "bravavoWorldClassic_none_normal.unity3d");
		byte[] bundle = File.ReadAllBytes(world);
		// A missing world bundle leads to the loader's generic download error; restoring the file
		// lets the loader reach the world.
		File.Delete(world);
		Serve(data);
		Start.Open();
		Assert.True(Player.RunUntil(() => LoaderError() == "下载失败。", 30));
		File.WriteAllBytes(world, bundle);
		Assert.True(Player.RunUntil(() => Player.LoadedScenes.Contains("WorldSubmarine"), 60));
	}

	[Fact]
	public void ALockedTileTapGoesToTheScenarioAndDownloadsNothing()
	{
		// An earlier launch ran this scenario's first-open trial; Google's inventory holds no purchase.
		PlayerPrefs.SetInt("c107v1FirstOpenKey", 1);
		PlayerPrefs.Save();
		OpenWorld();
		// An inventory with no purchases leaves the player unsubscribed; two frames let the
		// message be delivered and handled.
		StandIn.Android.UnitySendMessage("GoogleIABManager", "queryInventorySucceeded", "{\"purchases\": []}");
		Player.RunFrames(2);
		Assert.False(SubscriptionManager.Instance.Subscribed);
		VideoBoxController owl2 = OpenShelf("owl")[1];
		Assert.True(owl2._lockIcon.activeSelf);

		Player.Click(owl2.gameObject);
		Player.RunFrames(2);
		// dynamic reaches the popup's private layout components to read its title.
		Assert.Equal("Unlock every video", ((dynamic)Object.FindObjectsOfType<SubscriptionPopup>().Single())._layoutComponents._title.text);
		Assert.DoesNotContain(StandIn.Android.Calls, c => c.Method == "SVMDownload" || c.Method == "Download");
		Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoStateById("owl", "owl2"));
	}

	[Fact]
	public void AVideoOfACharacterIdWithASpaceDownloadsIntoTheFolderWithoutIt()
	{
		string data = CopyServerData();
		// Both the catalogue entry and the collection's data id are renamed, so the character id
		// contains a space.
		Edit(Path.Combine(data, Cn, "data", "bravavo_main_v2.json"), "\"id\":\"owl\"", "\"id\":\"big owl\"");
		Edit(Path.Combine(data, Cn, "data", "collections", "owl.json.tmpl"), "\"data\":{\"id\":\"owl\"", "\"data\":{\"id\":\"big owl\"");
		OpenWorld(data);
		VideoBoxController owl1 = OpenShelf("big owl")[0];
		Player.Click(owl1.gameObject);

		Assert.True(Player.RunUntil(() => owl1._playIcon.activeSelf, 30));
		// The space is dropped from the folder name, so the file lands in "bigowl".
		Assert.True(File.Exists(VideoFile("bigowl", "owl1.mp4")));
		Assert.False(Directory.Exists(Path.Combine(Settings.DataPath, "Videos", "big owl")));
	}

	[Fact]
	public void DownloadsAreRefusedOnMobileDataWhenOffOnLowMemoryAndPastThreeAtOnce()
	{
		string data = CopyServerData();
		// owl gains a fourth free video.
		Edit(Path.Combine(data, Cn, "data", "collections", "owl.json.tmpl"), "]}}", ",{\"id\":\"owl4\",\"name\":\"Owl 4\",\"accountType\":\"free\",\"publishDate\":\"@days:30\",\"duration\":60,"
			+ "\"videoDownloadUrl\":\"http://content.example/" + Cn + "/videos/owl/owl3.mp4\",\"videoHQDownloadUrl\":\"http://content.example/" + Cn + "/videos/owl/owl3.mp4\",\"hasSubtitle\":false}]}}");
		OpenWorld(data);
		VideoBoxController[] boxes = OpenShelf("owl");
		// On mobile data the tap shows the information popup and leaves the video Empty.
		Settings.InternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Player.Click(boxes[0].gameObject);
		Player.RunFrames(2);
		Assert.Equal(Ui.Text("NoDataProviderEnabledText"), Ui.Open<InformationPopup>()._message.text);
		Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoStateById("owl", "owl1"));

		Settings.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Player.RunFor(2f);
		StandIn.Android.FreeSpace = 0;
		Player.Click(boxes[0].gameObject);
		Player.RunFrames(2);
		Assert.Equal(Ui.Text("LowMemoryMessageKey"), Ui.Open<InformationPopup>()._message.text);
		Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoStateById("owl", "owl1"));
		StandIn.Android.FreeSpace = null;
		Player.RunFor(11f);
		foreach (VideoBoxController box in boxes)
			Player.Click(box.gameObject);
		// With all four tiles tapped, only the first three finish, and owl4 never reaches any
		// Android call.
		Assert.True(Player.RunUntil(() => boxes.Take(3).All(b => b._playIcon.activeSelf), 30));
		Assert.Equal(VideoManager.VideoState.Empty, VideoManager.Instance.GetVideoStateById("owl", "owl4"));
		Assert.DoesNotContain(StandIn.Android.Calls, c => c.Args.Any(a => a is string s && s.Contains("owl4")));
	}

	[Fact]
	public void VideosOfACharacterRemovedFromTheCatalogueAreErasedOnRefresh()
	{
		string data = CopyServerData();
		Place("owl", "owl1.mp4");
		Place("dino", "dino1.mp4");
		OpenWorld(data);
		string catalogue = Path.Combine(data, Cn, "data", "bravavo_main_v2.json");
		// Removes the owl entry, from its opening brace to the first closing brace and the comma
		// after it, so the character vanishes from the catalogue.
		File.WriteAllText(catalogue, Regex.Replace(File.ReadAllText(catalogue), "{\"id\":\"owl\"[^}]*},", ""));

		WindowsManager.Instance.ShowLoadNewDataScreen();
		Assert.True(Player.RunUntil(() => !File.Exists(VideoFile("owl", "owl1.mp4")), 30));
		Assert.True(File.Exists(VideoFile("dino", "dino1.mp4")));
	}

	// A new app process: the badges it held in memory are gone.
	static void NewProcess()
	{
		((IDictionary)typeof(BadgeManager).GetField("_wagons", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}

	static void Serve(string data)
	{
		ContentServer.Start(data);
		ContentServer.MapHosts();
	}

	// Taps a wagon once its pictures, videos and scene bundles are in, and waits for the scene it opens.
	static void OpenWagon(string id)
	{
		SkinnableVideoWagonController wagon = Object.FindObjectsOfType<SkinnableVideoWagonController>().Single(w => w.WagonId == id);
		// Waits until the wagon's _spinObject is null, then taps and waits for a scene other than
		// the world to finish loading.
		Assert.True(Player.RunUntil(() => wagon._spinObject == null, 30));
		Tap(wagon.gameObject);
		Assert.True(Player.RunUntil(() => SceneManager.Instance.CurrentSceneName != "WorldSubmarine" && !SceneManager.IsLoading, 30));
	}

	static VideoBoxController[] OpenShelf(string id)
	{
		OpenWagon(id);
		Assert.True(Player.RunUntil(() => Boxes().Length > 0, 5));
		return Boxes();
	}

	static VideoBoxController[] Boxes()
	{
		// Ordered by VideoIndex so that index 0 is always the first tile, whatever order
		// FindObjectsOfType returns.
		return Object.FindObjectsOfType<VideoBoxController>().OrderBy(b => b.VideoIndex).ToArray();
	}

	static object[][] Playlist()
	{
		return StandIn.Android.Calls.Where(c => c.Method == "addVideoToPlayList").Select(c => c.Args).ToArray();
	}

	static string LoaderError()
	{
		LoaderManager loader = Object.FindObjectOfType<LoaderManager>();
		// Null when there is no loader or its error label is hidden; the label's text counts only
		// while it is shown.
		return loader != null && loader._errorLabel.gameObject.activeSelf ? loader._errorLabel.text : null;
	}

	static string VideoFile(string character, string file)
	{
		return Path.Combine(Settings.DataPath, "Videos", character, file);
	}

	// A file already downloaded in an earlier run.
	static void Place(string character, string file)
	{
		Directory.CreateDirectory(Path.Combine(Settings.DataPath, "Videos", character));
		// The content is just the file's name, not a real video.
		File.WriteAllText(VideoFile(character, file), file);
	}

	static void Edit(string file, string from, string to)
	{
		File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
	}

	/// <summary>A copy of the content server's data that a test may change.</summary>
	internal static string CopyServerData()
	{
		string from = Path.Combine(AppContext.BaseDirectory, "ContentServer", "data");
		// A sibling of the test's data folder, so it is unique to the test as well.
		string to = Settings.DataPath + "-server";
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			// File.Copy throws if the copy already exists, so this can run only once per test.
			File.Copy(file, copy);
		}
		return to;
	}
}
