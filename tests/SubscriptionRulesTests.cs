/*
 * Tests that a scenario's JSON becomes ordered event lists per trigger, and that the two promocode
 * JSON forms are told apart by whether the second grants days. The constructor gives every test
 * its own temporary data folder and a reset player, so nothing saved leaks from one test into the
 * next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using Syvelix.BravaVo;
using Xunit;

public class SubscriptionRulesTests
{
	/// <summary>
	/// Three events use "open": trials of 3 and 5 days, with a message popup between them that has
	/// an empty context; one event names a trigger that does not exist.
	/// </summary>
	const string Embedded = "{\"id\": 7, \"version\": 2, \"mixpanel_sampling_rate\": 0.25, \"lock_new_skins\": true, \"free_videos\": [\"v1\"], \"events\": [" +
		"{\"trigger\": \"open\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"3\"}}," +
		"{\"trigger\": \"first_open\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"1\"}}," +
		"{\"trigger\": \"open\", \"action\": \"show_message_popup\", \"context\": {}}," +
		"{\"trigger\": \"no_such_trigger\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"9\"}}," +
		"{\"trigger\": \"open\", \"action\": \"start_trial\", \"context\": {\"trial_days\": \"5\"}}]}";

	public SubscriptionRulesTests()
	{
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "subscription-rules-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
	}

	[Fact]
	public void EventsOfATriggerKeepTheirOrderAndUnbuildableOnesAreLeftOut()
	{
		Scenario scenario = new Scenario(Embedded, null);
		List<ScenarioEvent> open = scenario.GetEvents(ScenarioEvent.EventTrigger.Open);
		// The cast in ConvertAll would throw if the message popup event were among the Open
		// events, so this also checks that it was left out.
		Assert.Equal(new[] { 3, 5 }, open.ConvertAll(e => ((StartTrialAction)e.Action).FreeDays));
		Assert.Single(scenario.GetEvents(ScenarioEvent.EventTrigger.FirstOpen));
		// A trigger with no events must give an empty list, not null.
		Assert.Empty(scenario.GetEvents(ScenarioEvent.EventTrigger.ClickShopCart));
	}

	[Fact]
	public void SecondPromocodeFormIsChosenOnlyWhenItGrantsDays()
	{
		string first = "{\"subscription_free_days\": 30, \"free_days\": 2}";
		// This JSON has no trial_days, so the second form is invalid and the first form's 30 days
		// apply.
		Assert.False(PromocodePropertiesv2.FromJson(first).IsValid());
		Assert.Equal(30, PromocodeProperties.FromJson(first).subscription_free_days);
		Assert.True(PromocodePropertiesv2.FromJson("{\"trial_days\": 7}").IsValid());
		// Text that is not JSON gives default values, here 0, instead of throwing.
		Assert.Equal(0, PromocodeProperties.FromJson("not json").free_days);
	}
}
