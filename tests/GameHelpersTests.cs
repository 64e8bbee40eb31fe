using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class GameHelpersTests
{
	class CoroutineHost : MonoBehaviour
	{
	}

	public GameHelpersTests()
	{
		Settings.Quiet = true;
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "gamehelpers-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
	}

	static bool Run(IEnumerator routine, float maxSeconds)
	{
		bool done = false;
		new GameObject("host").AddComponent<CoroutineHost>().StartCoroutine(Finish(routine, () => done = true));
		return Player.RunUntil(() => done, maxSeconds);
	}

	static IEnumerator Finish(IEnumerator routine, Action finished)
	{
		yield return routine;
		finished();
	}

	[Fact]
	public void SetParentAndCopyTransformKeepsTheLocalTransform()
	{
		var parent = new GameObject("parent").transform;
		parent.position = new Vector3(10, 20, 30);
		parent.localScale = new Vector3(2, 2, 2);
		var child = new GameObject("child").transform;
		child.localPosition = new Vector3(1, 2, 3);
		child.localRotation = Quaternion.Euler(0, 0, 45);
		child.localScale = new Vector3(3, 3, 3);

		child.SetParentAndCopyTransform(parent);

		Assert.Same(parent, child.parent);
		Assert.Equal(new Vector3(1, 2, 3), child.localPosition);
		Assert.Equal(45f, child.localRotation.eulerAngles.z, 3);
		Assert.Equal(new Vector3(3, 3, 3), child.localScale);
	}

	[Fact]
	public void ShuffleKeepsTheSameElements()
	{
		int[] values = Enumerable.Range(0, 20).ToArray();
		values.Shuffle();
		Assert.Equal(Enumerable.Range(0, 20), values.OrderBy(v => v));
		Assert.NotEqual(Enumerable.Range(0, 20), values);
	}

	[Fact]
	public void PlayUntilTheEndWaitsForTheClip()
	{
		var animation = new GameObject("logo").AddComponent<Animation>();
		animation.clip = new AnimationClip { name = "logo", length = 1f };

		Assert.True(Run(animation.PlayUntilTheEnd(), 5f));
		Assert.InRange(Time.time, 1f, 1.2f);
	}

	[Fact]
	public void GetValueRangeGivesTheBucketOfTheValue()
	{
		Assert.Equal("0-100", AnalyticsHelper.GetValueRange(0f, 100f));
		Assert.Equal("200-300", AnalyticsHelper.GetValueRange(250.5f, 100f));
		Assert.Equal("5-10", AnalyticsHelper.GetValueRange(5, 5));
	}

	[Fact]
	public void FadeCoversAndUncoversTheScreen()
	{
		var cover = new GameObject("fade");
		var coverRenderer = cover.AddComponent<MeshRenderer>();
		var fade = cover.AddComponent<FadeController>();
		Assert.False(coverRenderer.enabled);

		Assert.True(Run(fade.FadeOut(Color.black), 2f));
		Assert.True(coverRenderer.enabled);
		Assert.Equal(new Color(0, 0, 0, 1), coverRenderer.material.color);

		Assert.True(Run(fade.FadeIn(Color.black), 2f));
		Assert.False(coverRenderer.enabled);
	}

	[Fact]
	public void ClickableRunsItsMethodsUntilRemoved()
	{
		var button = new GameObject("button").AddComponent<Clickable>();
		int closed = 0;
		Action close = () => closed++;
		button.AddMethodToCallOnClick(close);

		Player.Click(button.gameObject);
		button.RemoveMethodToCallOnClick(close);
		Player.Click(button.gameObject);

		Assert.Equal(1, closed);
	}

	[Fact]
	public void ToggleButtonFlipsBeforeNotifying()
	{
		var toggle = new GameObject("toggle").AddComponent<ToggleButton>();
		toggle._onGraphic = new GameObject("on");
		toggle._offGraphic = new GameObject("off");
		toggle.CurrentState = false;
		bool? seen = null;
		toggle._touchNotification = () => seen = toggle.CurrentState;

		Player.Click(toggle.gameObject);

		Assert.True(seen);
		Assert.True(toggle._onGraphic.activeSelf);
		Assert.False(toggle._offGraphic.activeSelf);
	}

	[Fact]
	public void GraphicalButtonShrinksWhilePressed()
	{
		var button = new GameObject("repeat").AddComponent<RepeatButton>();

		button.SendMessage("OnPress", true);
		Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), button.transform.localScale);
		button.SendMessage("OnPress", false);
		Assert.Equal(Vector3.one, button.transform.localScale);
	}

	[Fact]
	public void LinkOpensItsUrl()
	{
		var link = new GameObject("link").AddComponent<Link>();
		link.Url = "http://help.vendor.example/hc/";

		Player.Click(link.gameObject);

		Assert.Equal(new[] { "http://help.vendor.example/hc/" }, Player.OpenedUrls);
	}

	[Fact]
	public void DayCycleColorBlendsBetweenDayAndNight()
	{
		var piece = new GameObject("hill");
		var pieceRenderer = piece.AddComponent<MeshRenderer>();
		var tint = piece.AddComponent<DayCycleColorController>();
		tint._dayColor = Color.white;
		tint._nightColor = Color.black;

		tint.TransitionDayNight(0.25f);
		Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 1), pieceRenderer.material.color);
		tint.SetAsNight();
		Assert.Equal(Color.black, pieceRenderer.material.color);
	}

	[Fact]
	public void PianoTuneFinishesOnlyWhenPlayedInOrder()
	{
		var board = new GameObject("piano");
		var tune = board.AddComponent<PianoHeroMusicController>();
		tune._tune = new[] { "C", "E" };
		var keys = new Dictionary<string, MagicPianoButton>();
		foreach (string note in new[] { "C", "D", "E" })
		{
			var key = new GameObject(note).AddComponent<MagicPianoButton>();
			key._soundName = note;
			key.transform.parent = board.transform;
			keys[note] = key;
		}
		int finished = 0;
		tune.Finished = () => finished++;
		Player.Frame();

		foreach (string note in new[] { "C", "D", "E", "C", "E" })
			keys[note].ButtonClicked();

		Assert.Equal(1, finished);
	}

	[Fact]
	public void MiniGameTimesItsVisitUnderItsOwnName()
	{
		new GameObject("analytics").AddComponent<AnalyticsManager>();
		var scene = new GameObject("AnimalsGame");
		scene.AddComponent<SceneController>();
		var game = new GameObject("game");
		game.SetActive(false);
		game.transform.parent = scene.transform;
		game.AddComponent<AnimalsGameController>();

		game.SetActive(true);
		game.SetActive(false);

		var calls = StandIn.Android.Calls.Where(c => c.Method == "logFlurryTimedEvent" || c.Method == "logEvent").ToList();
		Assert.Equal("Abriu Brincadeira: AnimalsGame", calls[0].Args[0]);
		Assert.Equal("Mini Game Played", calls[1].Args[0]);
	}
}
