using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;

public class SubscriptionRulesTests
{
	const string Embedded = "{\"id\": 7, \"version\": 2, \"mixpanel_sampling_rate\": 0.25, \"lock_new_skins\": true, \"free_videos\": [\"v1\"], \"events\": [" +
		"{\"trigger\": \"open\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"3\"}}," +
		"{\"trigger\": \"first_open\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"1\"}}," +
		"{\"trigger\": \"open\", \"action\": \"show_message_popup\", \"context\": {}}," +
		"{\"trigger\": \"no_such_trigger\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"9\"}}," +
		"{\"trigger\": \"open\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"5\"}}]}";

	public SubscriptionRulesTests()
	{
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "gamec-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
	}

	[Fact]
	public void RemoteScenarioIsUsedOnlyWhenItHoldsAnObject()
	{
		Assert.True(new Scenario(Embedded, string.Empty).IsEmbedded);
		Assert.Equal(7, new Scenario(Embedded, "[1, 2]").Id);
		Scenario remote = new Scenario(Embedded, "{\"id\": 9}");
		Assert.False(remote.IsEmbedded);
		Assert.Equal(9, remote.Id);
		Assert.Equal(-1f, remote.MixpanelSamplingRate);
	}

	[Fact]
	public void ScenarioReadsItsSettingsAndFreeVideos()
	{
		Scenario scenario = new Scenario(Embedded, null);
		Assert.Equal(2, scenario.Version);
		Assert.Equal(0.25f, scenario.MixpanelSamplingRate);
		Assert.True(scenario.LockNewSkins);
		Assert.True(scenario.IsVideoFree("v1"));
		Assert.False(scenario.IsVideoFree("v2"));
	}

	[Fact]
	public void EventsOfATriggerKeepTheirOrderAndUnbuildableOnesAreLeftOut()
	{
		Scenario scenario = new Scenario(Embedded, null);
		List<ScenarioEvent> open = scenario.GetEvents(ScenarioEvent.EventTrigger.Open);
		Assert.Equal(new[] { 3, 5 }, open.ConvertAll(e => ((StartTrialAction)e.Action).FreeDays));
		Assert.Single(scenario.GetEvents(ScenarioEvent.EventTrigger.FirstOpen));
		Assert.Empty(scenario.GetEvents(ScenarioEvent.EventTrigger.ClickShopCart));
	}

	[Fact]
	public void EveryShippedScenarioBuildsAllItsEvents()
	{
		new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
		string folder = Path.Combine(BravaVo.Host.Start.AssetsPath, "Scenarios");
		HashSet<int> ids = new HashSet<int>();
		foreach (string file in Directory.GetFiles(folder, "*.json"))
		{
			string json = File.ReadAllText(file);
			Scenario scenario = new Scenario(json, string.Empty);
			int built = 0;
			foreach (ScenarioEvent.EventTrigger trigger in Enum.GetValues(typeof(ScenarioEvent.EventTrigger)))
			{
				built += scenario.GetEvents(trigger).Count;
			}
			Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(json);
			Assert.Equal(((List<object>)data["events"]).Count, built);
			Assert.True(ids.Add(scenario.Id), file);
		}
		Assert.Equal(14, ids.Count);
	}

	[Fact]
	public void SecondPromocodeFormIsChosenOnlyWhenItGrantsDays()
	{
		string first = "{\"subscription_free_days\": 30, \"free_days\": 2}";
		Assert.False(PromocodePropertiesv2.FromJson(first).IsValid());
		Assert.Equal(30, PromocodeProperties.FromJson(first).subscription_free_days);
		Assert.True(PromocodePropertiesv2.FromJson("{\"trial_days\": 7}").IsValid());
		Assert.Equal(0, PromocodeProperties.FromJson("not json").free_days);
	}

	[Fact]
	public void LaunchUrlActionIsReadWithoutCaseAndUnknownOrEmptyOnesBuildNone()
	{
		Assert.IsType<PlaygroundAction>(UrlSchemeAction.BuildAction("bravavo://Playground", false));
		Assert.Null(UrlSchemeAction.BuildAction("bravavo://shop/1", false));
		Assert.Null(UrlSchemeAction.BuildAction("bravavo://", false));
	}

	[Fact]
	public void FreeMinutesUnlockUntilUsedAndNeverForASubscriber()
	{
		SubscriptionManager subscription = BuildFreeTimeWorld();
		Assert.False(FreeTimeManager.Instance.Init(1, 0, ShowFreeTimePopupAction.Mode.PerDay));
		Assert.Equal(SubscriptionManager.SubscriptionType.FreeChinaStores, subscription.CurrentSubscriptionType);

		subscription.Subscribed = false;
		Assert.True(FreeTimeManager.Instance.Init(1, 0, ShowFreeTimePopupAction.Mode.PerDay));
		Assert.True(subscription.Subscribed);
		Assert.True(Player.RunUntil(() => !subscription.Subscribed, 70));
		Assert.Equal(SubscriptionManager.SubscriptionType.None, subscription.CurrentSubscriptionType);
		Assert.False(FreeTimeManager.Instance.Init(1, 0, ShowFreeTimePopupAction.Mode.PerDay));
	}

	static SubscriptionManager BuildFreeTimeWorld()
	{
		new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
		Ui.Locations();
		Ui.Windows();
		return new GameObject("SubscriptionManager").AddComponent<SubscriptionManager>();
	}
}
