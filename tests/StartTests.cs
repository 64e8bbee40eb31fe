/*
 * Runs the whole start, from the entry scene through the loader to the world, against a content
 * server started for each test and a fresh data folder under the temp path. The constructor sets
 * Settings.DataPath to a unique folder and starts serving. Dispose stops the server and resets the
 * player. Tests drive frames through Start.RunToWorld and Player.RunUntil, then read the loaded
 * scenes, the server requests and the scene manager's state. OpenSkinChange is the shared step
 * that leaves the world for the skin selector.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BravaVo.Host;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The start as the host runs it (its scenes and set-up), each test with its own data
// folder and content server; Start.Open resets the player.
public class StartTests : IDisposable
{
	/// <summary>
	/// The world scene of the default start, looked up by GameObject name to tell whether the world
	/// is present.
	/// </summary>
	const string World = "WorldSubmarine";

	public StartTests()
	{
		// A GUID in the folder name keeps each test's files apart.
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "bravavo-start-" + Guid.NewGuid().ToString("N"));
		Start.Serve();
	}

	public void Dispose()
	{
		ContentServer.Stop();
		Player.Reset();
	}

	[Fact]
	public void StartReachesTheWorldWithItsTrain()
	{
		Start.Open();
		Assert.True(Start.RunToWorld());
		// Scenes load in this order: entry, loader, the zh localized audio, the CN content, then
		// the world.
		Assert.Equal(new[] { Scenes.EntryScene, "Loader", "LocalizedAudio_zh", "ContentCN", World }, Player.LoadedScenes);
		// The catalogue is fetched from the CN data path on the content server.
		Assert.Contains("/bravavo_android/cn/data/bravavo_main_v2.json", ContentServer.Requests);
		string[] characters = WagonCharacterDataProvider.Instance.CharacterResponse.data.characters.Select(c => c.id).ToArray();
		Assert.NotEmpty(characters);
		// The train is the locomotive and the playground, then one wagon per catalogue character
		// in catalogue order, then the lullaby and the rear.
		Assert.Equal(new[] { "Locomotive(Clone)", "Playground(Clone)" }.Concat(characters).Concat(new[] { "Lullaby(Clone)", "Rear(Clone)" }), Start.Train());
	}

	[Fact]
	public void LoaderShowsTheErrorWhileTheServerIsDownAndGoesOnWhenItIsBack()
	{
		// Stopping the server first makes the loader's request fail.
		ContentServer.Stop();
		Start.Open();
		// Waits up to 30 seconds for the loader to show a non-empty error label.
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType<LoaderManager>() != null && Object.FindObjectOfType<LoaderManager>()._errorLabel.text != "", 30f));
		Assert.Equal("没有网络连接。", Object.FindObjectOfType<LoaderManager>()._errorLabel.text);
		// Serving again lets the same loader go on to the world without reopening.
		Start.Serve();
		Assert.True(Start.RunToWorld());
	}

	[Fact]
	public void ResumeReturnsToTheWorld()
	{
		Start.Open();
		Assert.True(Start.RunToWorld());
		OpenSkinChange();
		// A pause followed by a resume must bring the world back from the skin selector.
		Player.Pause(true);
		Player.Pause(false);
		Assert.True(Player.RunUntil(() => GameObject.Find(World) != null && !SceneManager.IsLoading, 10f));
		Assert.Equal(World, SceneManager.Instance.CurrentSceneName);
		// The previous scene being the skin-change wagon shows the resume came from there.
		Assert.Equal(SceneManager.SkinChangeWagonName, SceneManager.Instance.PreviousSceneName);
	}

	[Fact]
	public void ASceneRequestedAgainBeforeItRegistersIsLoadedOnce()
	{
		Start.Open();
		Assert.True(Start.RunToWorld());
		// The same scene is asked for twice before the first request registers, and only one load
		// must follow.
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.SkinChange, false);
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.SkinChange, false);
		Assert.True(Player.RunUntil(() => SceneManager.Instance.CurrentScene == SceneData.SceneCategory.SkinChange && GameObject.Find(World) == null, 10f));
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
		Assert.True(Player.RunUntil(() => GameObject.Find(World) != null && !SceneManager.IsLoading, 10f));
		// No skin-change wagon may remain once the world is back, which a second copy would break.
		Assert.Null(GameObject.Find(SceneManager.SkinChangeWagonName));
	}

	[Fact]
	public void OnlyTheFirstLoggedExceptionIsReported()
	{
		Start.Open();
		Assert.True(Start.RunToWorld());
		Debug.LogException(new InvalidOperationException("first"));
		// Only the first exception produces a logEvent call named "Exception"; the second one is
		// dropped.
		Debug.LogException(new InvalidOperationException("second"));
		AndroidCall report = Assert.Single(StandIn.Android.Calls, c => c.Method == "logEvent" && Equals(c.Args[0], "Exception"));
		// The report's second argument is a dictionary whose values mention the first message.
		Assert.Contains("first", string.Join(" ", ((System.Collections.IDictionary)report.Args[1]).Values.Cast<object>()));
	}

	[Fact]
	public void StaleDataScreenOpensWhenTheWorldComesBackAfterThirtyMinutes()
	{
		Start.Open();
		Assert.True(Start.RunToWorld());
		// The last update check is set 31 minutes back, past the thirty-minute limit.
		PlayerPrefs.SetString("LastUpdateCheckInTicks", DateTime.Now.AddMinutes(-31).Ticks.ToString());
		OpenSkinChange();
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType<LoadNewDataScreen>() != null, 10f));
	}

	[Fact]
	public void TheLoadersPreloadWaitsForTheWorldBundleAndTheWorldIsThenReused()
	{
		// A new process (no world bundle yet) in the Classic skin, whose world bundle comes in first.
		typeof(BundlesManager).GetField("_worldBundleReady", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Start.Open();
		// Set after Start.Open, which resets the player, so these prefs hold for the run that
		// follows.
		PlayerPrefs.SetString("forcedSkin", Application.version);
		PlayerPrefs.SetString("selectedSkin", "Classic");
		// The loader scene preloads the world.
		string preloaded = null;
		// The end-of-frame watcher records the current scene name and the bundle flag at the first
		// frame where WorldClassic is loaded, and ??= keeps that first value.
		Action watch = () => preloaded ??= Player.LoadedScenes.Contains("WorldClassic") ? SceneManager.Instance.CurrentSceneName + " " + BundlesManager.WorldBundleReady : null;
		Player.EndOfFrame += watch;
		// The watcher is removed even when the run fails, so it cannot fire in later tests.
		try { Assert.True(Start.RunToWorld()); } finally { Player.EndOfFrame -= watch; }

		// Loaded behind the loader once the world bundle was in, then shown without a second load.
		Assert.Equal("Loader True", preloaded);
		// WorldClassic appears once in the loaded scenes, so it was not loaded a second time.
		Assert.Single(Player.LoadedScenes, "WorldClassic");
		Assert.Equal("WorldClassic", SceneManager.Instance.CurrentSceneName);
		// The train still holds the catalogue's characters in order once the fixed cloned wagons
		// are left out.
		Assert.Equal(WagonCharacterDataProvider.Instance.CharacterResponse.data.characters.Select(c => c.id), Start.Train().Where(id => !id.EndsWith("(Clone)")));
	}

	// The skin selector opened with the world's skin button, so the world is left for another scene.
	static void OpenSkinChange()
	{
		Player.Click(SwitchSkinButton.Instance.gameObject);
		// Waits up to ten seconds for the wagon to exist, the world to be gone and no load to be
		// in progress.
		Assert.True(Player.RunUntil(() => GameObject.Find(SceneManager.SkinChangeWagonName) != null && GameObject.Find(World) == null && !SceneManager.IsLoading, 10f));
	}
}
