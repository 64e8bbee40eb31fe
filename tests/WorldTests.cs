// World, train, wagons, lullaby room, playground and skins (J6-J12), each run from the start the host
// plays (entry scene, loader, world); the other scenes are built here as Unity reads them.
using System;
using System.IO;
using System.Linq;
using BravaVo.Host;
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
	}

	// ---- Unity's part, shared by the world and mini-game tests ----

	/// <summary>A fresh app (statics a new process would not have are cleared) run until the world's intro is over.</summary>
	internal static SkinnableLocomotiveController OpenWorld(string dataDir = null)
	{
		foreach (Type t in new[] { typeof(WagonTextureDataProvider), typeof(WagonVideoDataProvider) })
			t.GetField("_instance").SetValue(null, Activator.CreateInstance(t, true));
		foreach (Type t in new[] { typeof(AnimalsGameController), typeof(LearnToDrawGameController) })
			t.GetField("_awaked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		ContentServer.Start(dataDir);
		ContentServer.MapHosts();
		Start.Open();
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType<SkinnableLocomotiveController>() != null));
		SkinnableLocomotiveController train = Object.FindObjectOfType<SkinnableLocomotiveController>();
		train._motorSound = "Motor";
		SceneManager.FindSceneController(train.gameObject)._audioDataCollection = Object.Instantiate(Sounds("Motor", "EnterWagon", "TrainLightOn", "TrainLightOff"));
		Assert.True(Start.RunToWorld());
		return train;
	}

	internal static AudioDataCollection Sounds(params string[] ids)
	{
		AudioDataCollection sounds = Player.NewPrefab("Sounds").AddComponent<AudioDataCollection>();
		sounds.Sounds = ids.Select(id => new AudioData { Id = id, Audio = AudioClip.Create(id, 8000, 1, 8000, false) }).ToArray();
		return sounds;
	}

	/// <summary>A scene of the current skin for that category: its root, with the scene's sounds.</summary>
	internal static GameObject Scene(SceneData.SceneCategory category, params string[] sounds)
	{
		string name = SkinManager.Instance.GetSceneName(category);
		GameObject root = Player.NewPrefab(name);
		SceneController scene = root.AddComponent<SceneController>();
		scene.Name = name;
		scene.PreLoadScenes = new SceneData.SceneCategory[0];
		scene._audioDataCollection = root.AddComponent<AudioDataCollection>();
		scene._audioDataCollection.Sounds = Sounds(sounds).Sounds;
		Player.RegisterScene(name, root);
		return root;
	}

	internal static GameObject Child(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		return g;
	}

	internal static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	internal static bool Current(SceneData.SceneCategory category)
	{
		return SceneManager.Instance.CurrentSceneName == SkinManager.Instance.GetSceneName(category) && SceneManager.Instance.CurrentScene == category && !SceneManager.IsLoading;
	}

	/// <summary>A tap on the screen at that point that NGUI delivers to the object under it.</summary>
	internal static void Tap(GameObject target, Vector2 at = default(Vector2))
	{
		Player.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		Player.Frame();
		Player.Click(target);
		Player.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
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

	// ---- J6 ----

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
	internal static void Swipe(float x0, float x1, int frames, float y = 360f)
	{
		for (int i = 0; i <= frames; i++)
		{
			Player.SetTouches(new Touch { position = new Vector2(x0 + (x1 - x0) * i / frames, y), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Player.Frame();
		}
		Player.SetTouches(new Touch { position = new Vector2(x1, y), phase = TouchPhase.Ended });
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
	}

	// ---- J7 ----

	/// <summary>The phone's clock at that local hour: DateTime.Now follows the time zone.</summary>
	static void ClockAt(int hour)
	{
		int offset = (hour - DateTime.UtcNow.Hour + 36) % 24 - 12;
		Environment.SetEnvironmentVariable("TZ", offset == 0 ? "UTC" : "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
		TimeZoneInfo.ClearCachedData();
	}

	[Fact]
	public void DayAndNightSwitchTheListenersAt19And6()
	{
		OpenWorld();
		SkinnableVideoWagonController wagon = Object.FindObjectOfType<SkinnableVideoWagonController>();
		wagon._doubleStateElements = new[] { new DoubleStateAttachments { SlotName = "", State1 = "lights_on", State2 = "lights_off" } };
		Func<string> music = () => AudioManager.Instance.GetComponent<AudioSource>().clip.name;
		Player.RunFor(4f);
		try
		{
			foreach (var (hour, night) in new[] { (18, false), (19, true), (5, true), (6, false) })
			{
				ClockAt(hour);
				Player.RunFor(8f);
				Assert.Equal(night, DayCycleManager.CachedIsNight);
				Assert.Equal(night ? "Night" : "Day", music());
				Assert.Equal(night ? "lights_on" : "lights_off", wagon.SkeletonAnimation.skeleton.Skin);
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", null);
			TimeZoneInfo.ClearCachedData();
		}
	}

	// ---- J8 ----

	[Fact]
	public void ATapOnTheMascotWhistlesAndIsLoggedAsAnInteraction()
	{
		GameObject world = SceneManager.FindSceneController(OpenWorld().gameObject).gameObject;
		GameObject lupi = Child(world, "Lupi");
		SkeletonAnimation body = lupi.AddComponent<SkeletonAnimation>();
		lupi.AddComponent<LupiSkinnableController>()._randomAnimations = new[] { "wave" };
		UITexture light = Child<UITexture>(world, "TrainLight");
		light.gameObject.AddComponent<LightController>();
		bool lit = light.enabled;

		Player.Click(lupi);
		Assert.Equal("whistling", body.state.GetCurrent(0).Animation.Name);
		Assert.Contains(Logged("App Interaction"), l => l.Contains("\"Name\":\"Lupi\"") && l.Contains("\"View Name\":\"World\""));
		Player.RunFor(1.1f);
		Assert.Equal("idle", body.state.GetCurrent(0).Animation.Name);

		Player.Click(light.gameObject);
		Assert.Equal(!lit, light.enabled);
		Assert.True(AudioManager.Instance.SoundPlaying(lit ? "TrainLightOff" : "TrainLightOn"));
	}
}
