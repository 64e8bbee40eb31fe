/*
 * Deep link URLs are sent through the Android message bridge to ScenarioManager.OpenUrl, and each
 * test checks which scene loads or which screen opens. The constructor opens the UI and Dispose
 * closes it, also putting a fresh WagonCharacterDataProvider in place of the shared instance. Most
 * tests run the app to the world before sending the link. The two launch tests send it as soon as
 * ScenarioManager exists, before the world is up.
 */
using System;
using System.IO;
using BravaVo.Host;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The URL the Android side hands to Unity (UnitySendMessage to ScenarioManager.OpenUrl), on the app
// the host starts: each deep link action reaches its scene (the host's) or screen.
public class DeepLinkTests : IDisposable
{
	public DeepLinkTests()
	{
		Ui.Open(toWorld: false);
	}

	public void Dispose()
	{
		Ui.Close();
		// The catalogue a test loaded goes with its process.
		WagonCharacterDataProvider._instance = new WagonCharacterDataProvider();
	}

	[Theory]
	[InlineData("bravavo://character/dino", SceneData.SceneCategory.VideoWagon)]
	[InlineData("bravavo://group/dino", SceneData.SceneCategory.VideoGroupWagon)]
	[InlineData("bravavo://lullaby", SceneData.SceneCategory.Lullaby)]
	[InlineData("bravavo://playground/piano", SceneData.SceneCategory.MagicPianoGame)]
	public void DeepLinkOpensItsScene(string url, SceneData.SceneCategory category)
	{
		Assert.True(Start.RunToWorld());
		// The name is resolved before the link is sent, so the expected scene is whatever the
		// current skin maps the category to.
		string scene = SkinManager.Instance.GetSceneName(category);
		Android.UnitySendMessage("ScenarioManager", "OpenUrl", url);
		Assert.True(Player.RunUntil(() => Player.LoadedScenes.Contains(scene), 5));
	}

	[Fact]
	public void TheWorldLeftThroughALinkShowsItsButtonsWhenItComesBack()
	{
		Assert.True(Start.RunToWorld());
		Android.UnitySendMessage("ScenarioManager", "OpenUrl", "bravavo://character/owl");
		Assert.True(Player.RunUntil(() => WorldTests.Current(SceneData.SceneCategory.VideoWagon), 10));
		// Leaving the wagon through its back button should return to the world, the scene the link
		// was opened from.
		Player.Click(Object.FindObjectOfType<BackButton>().gameObject);
		Assert.True(Player.RunUntil(() => WorldTests.Current(SceneData.SceneCategory.World), 10));
		// Three seconds pass before the checks so the world has time to bring back its skin button
		// and parent menu.
		Player.RunFor(3f);
		Assert.True(SwitchSkinButton.Instance.gameObject.activeInHierarchy);
		Assert.True(Object.FindObjectOfType<ParentMenu>() != null);
	}

	[Theory]
	[InlineData("bravavo://character/dino")]
	[InlineData("bravavo://group/dino")]
	public void ALinkDoesNothingOnceARefreshLoadsACatalogueWithNoCharacterList(string url)
	{
		string data = ContentTests.CopyServerData();
		ContentServer.Start(data);
		ContentServer.MapHosts();
		Assert.True(Start.RunToWorld());
		// The server answers with no data: the first refresh keeps the catalogue it has but caches that
		// answer, which the second loads.
		File.WriteAllText(Path.Combine(data, "bravavo_android", "cn", "data", "bravavo_main_v2.json"), "{\"success\":false,\"message\":\"\"}");
		for (int i = 0; i < 2; i++)
		{
			WindowsManager.Instance.ShowLoadNewDataScreen();
			// An empty window stack means the load screen has closed, so the next refresh starts
			// only after this one has finished.
			Assert.True(Player.RunUntil(() => WindowsManager.Instance.GetStackSize() == 0, 30));
		}
		bool thrown = false;
		// Any exception logged while the link is handled sets the flag, and a later log never
		// clears it.
		Application.logMessageReceived += (message, trace, type) => thrown |= type == LogType.Exception;
		Android.UnitySendMessage("ScenarioManager", "OpenUrl", url);
		Player.RunFrames(2);
		Assert.False(thrown);
	}

	[Fact]
	public void FeedbackLinkOpensTheFeedbackScreen()
	{
		Assert.True(Start.RunToWorld());
		Android.UnitySendMessage("ScenarioManager", "OpenUrl", "bravavo://feedback");
		Assert.True(Player.RunUntil(() => Object.FindObjectOfType<FeedbackScreen>() != null, 1));
	}

	[Fact]
	public void LaunchLinkWaitsForTheWorldAndYieldsToItsOpenOffer()
	{
		Assert.True(Player.RunUntil(() => ScenarioManager.Instance != null, 1));
		// One frame passes after ScenarioManager appears so that the link arrives while the app is
		// still starting.
		Player.Frame();
		string scene = SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Playground);
		Android.UnitySendMessage("ScenarioManager", "OpenUrl", "bravavo://playground");
		Assert.True(Start.RunToWorld());
		Player.RunFrames(30);
		// After 30 frames in the world, the playground has still not loaded. The FreeDays
		// subscription is taken as the sign that the open offer ran in its place.
		Assert.DoesNotContain(scene, Player.LoadedScenes);
		Assert.Equal(SubscriptionManager.SubscriptionType.FreeDays, SubscriptionManager.Instance.CurrentSubscriptionType);
	}

	[Fact]
	public void LaunchLinkRunsOnceTheWorldIsUpWhenNoOpenOfferWaits()
	{
		// An earlier launch ran this scenario's (CN's) first-open offer, and an open a moment ago.
		PlayerPrefs.SetInt("c107v1FirstOpenKey", 1);
		PlayerPrefs.SetString("LastOpenKey", DateTime.Now.ToString());
		Assert.True(Player.RunUntil(() => ScenarioManager.Instance != null, 1));
		Player.Frame();
		string lullaby = SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Lullaby);
		Android.UnitySendMessage("ScenarioManager", "OpenUrl", "bravavo://lullaby");
		Assert.True(Start.RunToWorld());
		Assert.True(Player.RunUntil(() => Player.LoadedScenes.Contains(lullaby), 5));
		// The world must come before the lullaby in the load order. If the lullaby were at index
		// 0, the allowed range would be 0 to -1 and the check would fail.
		Assert.InRange(Player.LoadedScenes.IndexOf(SkinManager.Instance.GetSceneName(SceneData.SceneCategory.World)), 0, Player.LoadedScenes.IndexOf(lullaby) - 1);
	}
}
