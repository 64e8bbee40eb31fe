// World, train, wagons, lullaby room, playground and skins, each run from the start the host
// plays (entry scene, loader, world) through the scenes the host registers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using BravaVo.Host;
using static BravaVo.Host.Scenes;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : IDisposable
{
	public WorldTests()
	{
		Settings.Quiet = true;
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "world-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
	}

	public void Dispose()
	{
		ContentServer.Stop();
		Settings.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Settings.SystemMemorySize = 2048;
		Environment.SetEnvironmentVariable("TZ", null);
		TimeZoneInfo.ClearCachedData();
	}

	// ---- Unity's part, shared by the world and mini-game tests ----

	/// <summary>A fresh app (statics a new process would not have are cleared) run until the world's intro is over.</summary>
	internal static SkinnableLocomotiveController OpenWorld(string dataDir = null)
	{
		foreach (Type t in new[] { typeof(WagonTextureDataProvider), typeof(WagonVideoDataProvider) })
			t.GetField("_instance").SetValue(null, Activator.CreateInstance(t, true));
		foreach (var (t, field) in new[] { (typeof(AnimalsGameController), "_awaked"), (typeof(LearnToDrawGameController), "_awaked"), (typeof(BundlesManager), "_worldBundleReady") })
			t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		WorldManager.BlockDrag = WagonManager.BlockDrag = false;
		ContentServer.Start(dataDir);
		ContentServer.MapHosts();
		Start.Open();
		Assert.True(Start.RunToWorld());
		return Object.FindObjectOfType<SkinnableLocomotiveController>();
	}

	/// <summary>True once that scene is shown and activated (its sounds are the current ones).</summary>
	internal static bool Current(SceneData.SceneCategory category)
	{
		SceneController scene = Object.FindObjectsOfType<SceneController>().FirstOrDefault(s => s.Name == SkinManager.Instance.GetSceneName(category));
		return scene != null && scene.gameObject.activeInHierarchy && SceneManager.Instance.CurrentScene == category && AudioManager.Instance.AudioDataCollection == scene.AudioDataCollection;
	}

	/// <summary>A tap that NGUI delivers to the object under the finger.</summary>
	internal static void Tap(GameObject target)
	{
		Player.SetTouches(new Touch { phase = TouchPhase.Began });
		Player.Frame();
		Player.Click(target);
		Player.SetTouches(new Touch { phase = TouchPhase.Ended });
		Player.Frame();
	}

	internal static string[] Logged(string eventId)
	{
		return File.Exists(Android.AnalyticsLogPath) ? File.ReadAllLines(Android.AnalyticsLogPath).Where(l => l.Contains("\"args\":[\"" + eventId + "\"")).ToArray() : new string[0];
	}

	internal static bool Playing(string clip)
	{
		return AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	static CircleController[] Cars(SkinnableLocomotiveController train)
	{
		return train.GetComponentsInChildren<CircleController>(true);
	}

	// ---- the train and the world's drag ----

	[Fact]
	public void TheTrainIsBuiltWithOneWagonPerCharacterOnItsCircle()
	{
		SkinnableLocomotiveController train = OpenWorld();

		string[] characters = WagonCharacterDataProvider.Instance.CharacterResponse.data.characters.Select(c => c.id).ToArray();
		Assert.Equal(new[] { "Locomotive(Clone)", "Playground(Clone)" }.Concat(characters).Concat(new[] { "Lullaby(Clone)", "Rear(Clone)" }), Start.Train());
		// Each car is 390 Spine units long (10 degrees); the playground is pulled 2 degrees in and
		// the rear sits 2 degrees behind the lullaby.
		CircleController[] cars = Cars(train);
		Assert.Equal(new[] { 10f, 10f, 10f, 10f, 2f }, cars.Zip(cars.Skip(1), (a, b) => (float)Math.Round(a.AngleInDegrees - b.AngleInDegrees, 3)));
		Assert.All(cars, c => Assert.Equal(Mathf.Repeat(c.AngleInDegrees - 90f, 360f), c.transform.localRotation.eulerAngles.z, 2));
		Assert.Equal(new[] { 0, 1 }, cars.Select(c => c.GetComponent<SkinnableVideoWagonController>()).Where(w => w != null).Select(w => w.WagonPosition));

		// After the intro: buttons, music, the motor sound looping.
		Assert.True(SwitchSkinButton.Instance.gameObject.activeSelf);
		Assert.Equal(DayCycleManager.CachedIsNight ? "Night" : "Day", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
		Player.RunFor(1.5f);
		Assert.True(AudioManager.Instance.SoundPlaying("Motor"));

		Player.PressKey(KeyCode.Escape);
		Player.Frame();
		Assert.True(Player.QuitRequested);
	}

	/// <summary>A finger drawn across the screen from x0 to x1 (pixels) in that many frames, then lifted.</summary>
	internal static void Swipe(float x0, float x1, int frames)
	{
		for (int i = 0; i <= frames; i++)
		{
			Player.SetTouches(new Touch { position = new Vector2(x0 + (x1 - x0) * i / frames, 360f), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Player.Frame();
		}
		Player.SetTouches(new Touch { position = new Vector2(x1, 360f), phase = TouchPhase.Ended });
		Player.Frame();
	}

	[Fact]
	public void TheWorldIsDraggedWithInertiaAndSpringsBackAtTheEnds()
	{
		CircleController[] cars = Cars(OpenWorld());
		CircleController first = cars[0], last = cars[cars.Length - 1];
		// The spring holds the locomotive at 100 degrees and the rear at 80 at most.
		Player.RunFor(3f);
		Assert.Equal(100f, first.AngleInDegrees, 2);

		// A short flick to the left turns the world forward and it keeps turning after release...
		Swipe(640f, 576f, 4);
		float released = first.AngleInDegrees;
		Player.RunFrames(10);
		Assert.True(first.AngleInDegrees > released + 3f);
		// ...until the rear reaches its end and the spring holds it there.
		Player.RunFor(5f);
		Assert.Equal(80f, last.AngleInDegrees, 2);

		// A long drag back past the front end is pulled back on release.
		Swipe(300f, 1200f, 10);
		Assert.True(first.AngleInDegrees < 90f);
		Player.RunFor(5f);
		Assert.Equal(100f, first.AngleInDegrees, 2);

		// The layers' own drag gives their circles the drag's speed when it stops.
		LayerManager layers = Object.FindObjectOfType<LayerManager>();
		layers.StartMovement();
		layers.TouchMovement(2f);
		layers.StopMovement(1f);
		Assert.All(layers._worldLayers.Single().GetComponentsInChildren<CircleController>(), c => Assert.Equal(2f * c._angularSpeed, c.Speed, 3));
	}

	// ---- day and night ----

	/// <summary>The phone's clock at that local hour: DateTime.Now follows the time zone.</summary>
	static void ClockAt(int hour)
	{
		// The offset is taken from the current UTC hour: not in the last seconds before it turns.
		while (DateTime.UtcNow.Minute == 59 && DateTime.UtcNow.Second >= 50)
			System.Threading.Thread.Sleep(500);
		int offset = (hour - DateTime.UtcNow.Hour + 36) % 24 - 12;
		Environment.SetEnvironmentVariable("TZ", offset == 0 ? "UTC" : "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
		TimeZoneInfo.ClearCachedData();
	}

	[Fact]
	public void DayAndNightSwitchTheListenersAt19And6()
	{
		OpenWorld();
		SkinnableVideoWagonController wagon = Object.FindObjectOfType<SkinnableVideoWagonController>();
		DoubleStateAttachments lights = wagon._doubleStateElements.Single();
		UITexture trainLight = Object.FindObjectOfType<LightController>().GetComponent<UITexture>();
		LayerManager layers = Object.FindObjectOfType<LayerManager>();
		SpriteRenderer[] mountains = Object.FindObjectOfType<MountainsController>().GetComponentsInChildren<SpriteRenderer>();
		Func<string> music = () => AudioManager.Instance.GetComponent<AudioSource>().clip.name;
		// The intro's music has faded in before the clock moves.
		Player.RunFor(4f);
		foreach (var (hour, night) in new[] { (18, false), (19, true), (5, true), (6, false), (19, true) })
		{
			ClockAt(hour);
			Player.RunFor(8f);
			Assert.Equal(night, DayCycleManager.CachedIsNight);
			Assert.Equal(night ? "Night" : "Day", music());
			Assert.Equal(night ? lights.State1 : lights.State2, wagon.SkeletonAnimation.skeleton.FindSlot(lights.SlotName).Attachment.Name);
			Assert.Equal(night, trainLight.enabled);
			Assert.All(mountains, mountain => Assert.Equal(night, mountain.sprite.name.EndsWith("Night")));
			// The skies cross-fade: the one going out is hidden once the other fades in.
			Assert.Equal(night, layers._nightLayers.Single().gameObject.activeSelf);
			Assert.Equal(!night, layers._dayLayers.Single().gameObject.activeSelf);
		}
	}

	// ---- taps in the world ----

	[Fact]
	public void ATapOnTheMascotWhistlesAndIsLoggedAsAnInteraction()
	{
		OpenWorld();
		LupiSkinnableController lupi = Object.FindObjectOfType<LupiSkinnableController>();
		SkeletonAnimation body = lupi.GetComponent<SkeletonAnimation>();
		UITexture light = Object.FindObjectOfType<LightController>().GetComponent<UITexture>();
		bool lit = light.enabled;

		Player.Click(lupi.gameObject);
		Assert.Equal("whistling", body.state.GetCurrent(0).Animation.Name);
		Assert.True(AudioManager.Instance.SoundPlaying("LupiWhistle"));
		Assert.Contains(Logged("App Interaction"), l => l.Contains("\"Name\":\"Lupi\"") && l.Contains("\"View Name\":\"World\""));
		Player.RunFor(1.1f);
		Assert.Equal("idle", body.state.GetCurrent(0).Animation.Name);

		Player.Click(light.gameObject);
		Assert.Equal(!lit, light.enabled);
		Assert.True(AudioManager.Instance.SoundPlaying(lit ? "TrainLightOff" : "TrainLightOn"));
	}

	[Fact]
	public void ATapOnTheSkyBurstsAParticleAndAFlowerBouncesEachWithItsClip()
	{
		OpenWorld();
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		Application.logMessageReceived += (message, trace, type) => log.Add(message);
		SimpleParticle[] pool = Object.FindObjectOfType<SimpleParticleController>().GetComponentsInChildren<SimpleParticle>(true);
		Func<int> bursting = () => pool.Count(p => p.gameObject.activeSelf);
		int before = bursting();

		Player.SetTouches(new Touch { position = new Vector2(640f, 620f), phase = TouchPhase.Began });
		Player.Frame();
		Assert.Equal(before + 1, bursting());
		Assert.Contains(Logged("App Interaction"), l => l.Contains("\"Name\":\"Sky\""));
		Player.SetTouches(new Touch { position = new Vector2(640f, 620f), phase = TouchPhase.Ended });
		Player.Frame();

		FlowerController flower = Object.FindObjectOfType<FlowerController>();
		Player.Click(flower.gameObject);
		Assert.True(flower.GetComponent<Animation>().isPlaying);
		Assert.Contains(Logged("App Interaction"), l => l.Contains("\"Name\":\"Flower/Grass\""));
		// Bursts and world sounds come by themselves too; every clip they play is the world's.
		Player.RunFor(16f);
		Assert.DoesNotContain(log, l => l.Contains("Clip not found"));
	}

	// ---- the video wagons ----

	[Fact]
	public void AVideoWagonGoesFromErrorThroughRetryToReadyAndOpensItsShelf()
	{
		string data = ContentTests.CopyServerData();
		string picture = Path.Combine(data, "bravavo_android/cn/images/wagons/owl.jpg");
		File.Move(picture, picture + ".away");
		Func<SkinnableVideoWagonController> find = () => Object.FindObjectsOfType<SkinnableVideoWagonController>().SingleOrDefault(w => w.WagonId == "owl");
		bool loading = false;
		Action watch = () => loading |= find() != null && find()._spinObject.activeSelf;
		Player.EndOfFrame += watch;
		try { OpenWorld(data); } finally { Player.EndOfFrame -= watch; }
		SkinnableVideoWagonController owl = find();

		// Loading first; the picture is missing, so the wagon shows the retry button.
		Assert.True(loading);
		Assert.True(Player.RunUntil(() => owl._retryButton.activeSelf, 5f));
		Assert.Equal(WagonAssetStatus.ERROR, WagonTextureDataProvider.Instance.GetStatus("owl"));

		// A tap retries: loading, then ready with the picture.
		File.Move(picture + ".away", picture);
		GameObject spinner = owl._spinObject, retry = owl._retryButton;
		Tap(owl.gameObject);
		Assert.True(Player.RunUntil(() => owl._imageObject.activeSelf, 5f));
		Assert.False(spinner.activeSelf || retry.activeSelf);
		Assert.Same(WagonTextureDataProvider.Instance.GetVideoTextureById("owl"), owl._imageObject.GetComponent<Renderer>().material.mainTexture);

		// A tap on the ready wagon turns it to the top, zooms in and opens its video shelf.
		Tap(owl.gameObject);
		Assert.Contains(Logged("open_video_cart"), l => l.Contains("\"position\":\"2\"") && l.Contains("\"character\":\"owl\""));
		// A finger put down during the zoom is let go as it starts; lifting it stops nothing twice.
		Assert.True(Player.RunUntil(() => !WorldManager.DragReleased, 5f));
		Swipe(640f, 600f, 3);
		Assert.DoesNotContain(Object.FindObjectsOfType<CircleController>(), c => float.IsNaN(c.Speed));
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.VideoWagon), 10f));
		Assert.InRange(owl.GetComponent<CircleController>().AngleInDegrees, 87f, 93f);
		Assert.Equal("owl", WagonManager.Character.id);
		Assert.Equal(WagonVideoDataProvider.Instance.GetVideoResponseById("owl").data.videos.Length, Object.FindObjectsOfType<VideoBoxController>().Length);
	}

	[Fact]
	public void OnAPhoneShortOfMemoryTheWorldIsBuiltAgainCentredOnTheWagonLeft()
	{
		OpenWorld();
		Settings.SystemMemorySize = 256;
		Func<SkinnableVideoWagonController> owl = () => Object.FindObjectsOfType<SkinnableVideoWagonController>().SingleOrDefault(w => w.WagonId == "owl");
		Assert.True(Player.RunUntil(() => owl()._spinObject == null, 10f));
		Tap(owl().gameObject);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.VideoWagon), 10f));
		Assert.Null(owl());

		// Back: a new world, turned so that the owl is on top again.
		Player.Click(Object.FindObjectOfType<BackButton>().gameObject);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.World) && owl() != null, 10f));
		Player.RunFor(2f);
		Assert.InRange(owl().GetComponent<CircleController>().AngleInDegrees, 87f, 93f);
	}

	// ---- the playground ----

	/// <summary>A tap on the playground wagon once its bundle is in: the wagon turns up and the playground opens.</summary>
	internal static void EnterPlayground()
	{
		Assert.True(Player.RunUntil(() => BundlesManager.Instance.IsPlaygroundBundleReady()));
		Player.RunFor(0.6f);
		Tap(Object.FindObjectOfType<SkinnablePlaygroundWagonController>().gameObject);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.Playground), 10f));
	}

	internal static SkinnablePlaygroundGameButton GameButton(SceneData.SceneCategory game)
	{
		return Object.FindObjectsOfType<SkinnablePlaygroundGameButton>().Single(b => b.MinigameScene == game);
	}

	/// <summary>From the world to that game through its playground button: downloaded on a first tap, opened on the next.</summary>
	internal static void OpenGame(SceneData.SceneCategory game)
	{
		SkinnablePlaygroundGameButton button = GameButton(game);
		if (button.CurrentState == SkinnablePlaygroundGameButton.PlaygroundButtonState.Unavailable)
			Player.Click(button.gameObject);
		Assert.True(Player.RunUntil(() => button.CurrentState == SkinnablePlaygroundGameButton.PlaygroundButtonState.Available, 10f));
		Player.Click(button.gameObject);
		Assert.True(Player.RunUntil(() => Current(game), 10f));
	}

	[Fact]
	public void APlaygroundGameIsDownloadedOnATapAndOpenedOnTheNext()
	{
		OpenWorld();
		EnterPlayground();
		SkinnablePlaygroundGameButton button = GameButton(SceneData.SceneCategory.AnimalsGame);

		// The game's scene came with the other bundles; its resources wait for a tap.
		Assert.Equal(SkinnablePlaygroundGameButton.PlaygroundButtonState.Unavailable, button.CurrentState);
		Assert.True(button._downloadIcon.activeSelf);
		// Offline, the tap's download fails and the button waits for another tap.
		Settings.InternetReachability = NetworkReachability.NotReachable;
		Player.Click(button.gameObject);
		Player.RunFor(1f);
		Assert.Equal(SkinnablePlaygroundGameButton.PlaygroundButtonState.Unavailable, button.CurrentState);
		Assert.True(button._downloadIcon.activeSelf);
		Settings.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Player.Click(button.gameObject);
		Assert.Equal(SkinnablePlaygroundGameButton.PlaygroundButtonState.Downloading, button.CurrentState);
		Assert.True(Player.RunUntil(() => button.CurrentState == SkinnablePlaygroundGameButton.PlaygroundButtonState.Available, 10f));
		Assert.Contains(ContentServer.Requests, r => r.EndsWith("/resources/bravavo_animalsgameresource_etc_normal.unity3d"));
		Assert.False(button._downloadIcon.activeSelf || button._progressSlider.gameObject.activeSelf);

		Player.Click(button.gameObject);
		Assert.Contains(Logged("play_a_game"), l => l.Contains("LupiAndAnimals"));
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.AnimalsGame), 10f));
	}

	// ---- the lullaby room ----

	/// <summary>A tap on a world wagon once its bundle is in: it turns up, zooms in and its scene opens.</summary>
	static void EnterWagon<T>(Func<bool> bundleReady, SceneData.SceneCategory scene) where T : WagonController
	{
		Assert.True(Player.RunUntil(bundleReady));
		Player.RunFor(0.6f);
		Tap(Object.FindObjectOfType<T>().gameObject);
		Assert.True(Player.RunUntil(() => Current(scene), 10f));
	}

	/// <summary>A tap on the screen that the lullaby lamp's collider (filling the view) catches.</summary>
	static void TapScreen()
	{
		Player.SetTouches(new Touch { position = new Vector2(640f, 360f), phase = TouchPhase.Began });
		Player.Frame();
		Player.SetTouches(new Touch { position = new Vector2(640f, 360f), phase = TouchPhase.Ended });
		Player.Frame();
	}

	[Fact]
	public void TheLullabyRoomPlaysItsPlaylistAndTheLampTogglesIt()
	{
		OpenWorld();
		EnterWagon<SkinnableLullabyWagonController>(() => BundlesManager.Instance.IsLullabyBundleReady(), SceneData.SceneCategory.Lullaby);
		Func<string> song = () => new[] { "Song1", "Song2" }.SingleOrDefault(AudioManager.Instance.SoundPlaying);
		SkeletonAnimation lampBody = Object.FindObjectOfType<SkinnableLullabyPlayer>().GetComponent<SkeletonAnimation>();

		// The playlist starts by itself a second in, and goes on to the next song when one ends.
		Assert.True(Player.RunUntil(() => song() != null, 2f));
		Assert.Equal("on", lampBody.state.GetCurrent(0).Animation.Name);
		string first = song();
		Assert.True(Player.RunUntil(() => song() != null && song() != first, 2f));

		// A tap on the lamp stops it; another starts it again.
		TapScreen();
		Assert.Null(song());
		Assert.Equal("off", lampBody.state.GetCurrent(0).Animation.Name);
		TapScreen();
		Assert.NotNull(song());
		Assert.Contains(Logged("App Interaction"), l => l.Contains("\"Name\":\"Lamp\""));

		// The room's sky takes another colour at night.
		Camera camera = Object.FindObjectOfType<SkinnableLullabyController>().transform.parent.GetComponentsInChildren<Camera>().Single();
		ClockAt(18);
		Player.Frame();
		Color day = camera.backgroundColor;
		ClockAt(19);
		Player.Frame();
		Assert.NotEqual(day, camera.backgroundColor);

		// Back to the world, the playlist stopped.
		Player.Click(Object.FindObjectOfType<BackButton>().gameObject);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.World), 10f));
		Player.Frame();
		Assert.Null(song());
	}

	// ---- the skin selector ----

	[Fact]
	public void TheSkinSelectorCentresTheSkinSendsLockedOnesToTheScenarioAndSwitchesTheWorld()
	{
		OpenWorld();
		Player.Click(SwitchSkinButton.Instance.gameObject);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.SkinChange), 10f));
		Player.RunFrames(2);
		SkinCardController[] cards = Object.FindObjectsOfType<SkinCardController>();
		SkinCardController Card(SceneData.SkinType skin) => cards.Single(c => c.Skin == skin);

		// The current skin's card is in the middle of the view. This build starts subscribed (free
		// in China stores), so every card is open; once the subscription is gone the cards lock,
		// all but the free skins.
		Assert.Equal(SceneData.SkinType.Submarine, SkinManager.Instance.CurrentSkin);
		Vector3[] view = Card(SceneData.SkinType.Submarine).GetComponentInParent<UIPanel>().worldCorners;
		Assert.Equal((view[0].x + view[2].x) / 2f, Card(SceneData.SkinType.Submarine).transform.position.x, 3);
		Assert.All(cards, c => Assert.Equal("open", c.GetComponent<SkeletonAnimation>().skeleton.Skin));
		SubscriptionManager.Instance.Subscribed = false;
		Assert.Equal("open", Card(SceneData.SkinType.Classic).GetComponent<SkeletonAnimation>().skeleton.Skin);
		Assert.Equal("locked", Card(SceneData.SkinType.Farm).GetComponent<SkeletonAnimation>().skeleton.Skin);

		// A locked card goes to the scenario (its subscription offer); the skin stays.
		Player.Click(Card(SceneData.SkinType.Farm).gameObject);
		Assert.Contains(Logged("show_subscription_banner"), l => l.Contains("orangegoogleplay"));
		Player.RunFor(1.5f);
		Assert.Equal(SceneData.SkinType.Submarine, SkinManager.Instance.CurrentSkin);

		// A free card switches: saved, the old skin's scenes gone, the world opened in the new skin.
		Player.Click(Card(SceneData.SkinType.Classic).gameObject);
		Assert.Equal("Classic", PlayerPrefs.GetString("selectedSkin"));
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.World), 10f));
		Assert.Equal("WorldClassic", SceneManager.Instance.CurrentSceneName);
		Assert.DoesNotContain(Object.FindObjectsOfType<SceneController>(), s => s.Name == "WorldSubmarine");
		Assert.NotEmpty(Start.Train());
	}

	// ---- the shelves' scrolling and the world's backdrop ----

	/// <summary>A copy of the server's data where the owl's videos and the dino's groups run far past the screen, each with its own thumbnail "long{i}.jpg".</summary>
	static string LongShelves()
	{
		string data = ContentTests.CopyServerData(), cn = Path.Combine(data, "bravavo_android", "cn");
		string collection = Path.Combine(cn, "data", "collections", "owl.json.tmpl"), main = Path.Combine(cn, "data", "bravavo_main_v2.json");
		JsonNode owl = JsonNode.Parse(File.ReadAllText(collection)), catalogue = JsonNode.Parse(File.ReadAllText(main));
		JsonArray videos = owl["data"]["videos"].AsArray(), groups = catalogue["data"]["groupOfCharacters"][0]["charactersList"].AsArray();
		JsonNode video = videos[0].DeepClone(), group = groups[0].DeepClone();
		videos.Clear();
		groups.Clear();
		for (int i = 0; i < 40; i++)
		{
			JsonNode v = video.DeepClone(), g = group.DeepClone();
			(v["id"], v["imageUrl"], g["bannerImageUrl"]) = ("owl" + i, "http://content.example/bravavo_android/cn/images/thumbs/long" + i + ".jpg", "http://content.example/bravavo_android/cn/images/groups/long" + i + ".jpg");
			videos.Add(v);
			groups.Add(g);
		}
		File.WriteAllText(collection, owl.ToJsonString());
		File.WriteAllText(main, catalogue.ToJsonString());
		return data;
	}

	[Theory]
	[InlineData("owl", SceneData.SceneCategory.VideoWagon)]
	[InlineData("dino", SceneData.SceneCategory.VideoGroupWagon)]
	public void TheShelvesDragBetweenTheirEndsFetchThumbnailsInViewAndTheirBackButtonsGoBackOnce(string character, SceneData.SceneCategory category)
	{
		OpenWorld(LongShelves());
		Func<int, bool> fetched = i => ContentServer.Requests.Any(r => r.EndsWith("/long" + i + ".jpg"));
		SkinnableVideoWagonController wagon = Object.FindObjectsOfType<SkinnableVideoWagonController>().Single(w => w.WagonId == character);
		Assert.True(Player.RunUntil(() => wagon._spinObject == null, 10f));
		Tap(wagon.gameObject);
		Assert.True(Player.RunUntil(() => Current(category), 10f));
		WagonDragBehaviour drag = Object.FindObjectOfType<WagonDragBehaviour>();
		Transform strip = drag._offset;
		GameObject back = Object.FindObjectOfType<BackButton>().gameObject;

		// Entered again: back to the world and in, the shelf's back button handled once.
		Player.Click(back);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.World), 10f));
		Player.RunFor(3f);
		Tap(wagon.gameObject);
		Assert.True(Player.RunUntil(() => Current(category), 10f));
		Player.RunFor(2f);

		// Only the thumbnails of the tiles in view are fetched.
		Assert.True(fetched(0));
		Assert.False(fetched(39));

		// A flick to the left scrolls the shelf and it glides on after release...
		Swipe(640f, 560f, 4);
		float released = strip.localPosition.x;
		Assert.True(released < 0f);
		Player.RunFrames(5);
		Assert.True(strip.localPosition.x < released);
		// ...but never past either end: the start, and the right cap at the screen's right edge.
		Swipe(100f, 1200f, 10);
		Player.RunFor(1f);
		Assert.Equal(0f, strip.localPosition.x);
		for (int i = 0; i < 3; i++)
			Swipe(1200f, 100f, 10);
		Player.RunFor(2f);
		Assert.InRange(drag._camera.WorldToScreenPoint(drag._lastTile.position).x, Screen.width - 1f, Screen.width);
		Assert.True(fetched(39));

		// One press of back plays one "Back" and goes back once.
		Player.Click(back);
		Assert.Equal(1, AudioManager.Instance.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying && s.clip != null && s.clip.name == "Back"));
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.World), 10f));
	}

	[Fact]
	public void TheWorldsBackdropHasABandBetweenEachPairOfStripesAndTheMountainsWrapOverTheirArc()
	{
		OpenWorld();
		WorldBackground backdrop = Object.FindObjectOfType<WorldBackground>();
		int[] triangles = backdrop.GetComponent<MeshFilter>().mesh.triangles;
		Assert.Equal((backdrop._stripes.Length - 1) * 6, triangles.Length);
		Assert.Equal(backdrop._stripes.Length * 2 - 1, triangles.Max());

		CircleController[] ring = Object.FindObjectOfType<MountainsController>().GetComponentsInChildren<CircleController>();
		float[] before = ring.Select(c => c.AngleInDegrees).ToArray();
		WorldManager.RotateWorld(80f);
		Assert.Equal(before.Select(a => (a + 80f) % 180f), ring.Select(c => c.AngleInDegrees), new FloatNear());
	}

	class FloatNear : System.Collections.Generic.IEqualityComparer<float>
	{
		public bool Equals(float a, float b) { return Math.Abs(a - b) < 0.01f; }
		public int GetHashCode(float f) { return 0; }
	}
}
