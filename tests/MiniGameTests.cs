// The mini-games, each opened from the world through its playground button and left
// through its back button, in the scenes the host registers.
using System;
using System.IO;
using System.Linq;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static WorldTests;

public class MiniGameTests : IDisposable
{
	public MiniGameTests()
	{
		Settings.Quiet = true;
		Settings.DataPath = Path.Combine(Path.GetTempPath(), "minigames-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
	}

	public void Dispose()
	{
		ContentServer.Stop();
	}

	static void Touch(Vector2 at, TouchPhase phase)
	{
		Player.SetTouches(new Touch { position = at, phase = phase });
		Player.Frame();
	}

	static void PressKey(string note)
	{
		MagicPianoButton key = Object.FindObjectsOfType<MagicPianoButton>().Single(k => k._soundName == note);
		Vector3 at = key._camera.WorldToScreenPoint(key.transform.position);
		Touch(at, TouchPhase.Began);
		Touch(at, TouchPhase.Ended);
		Player.Frame();
	}

	static int Logged(string eventId, string game, string count)
	{
		return WorldTests.Logged(eventId).Count(l => l.Contains("\"Game\":\"" + game + "\"") && l.Contains("\"Count\":\"" + count + "\""));
	}

	static void Back()
	{
		Player.Click(Object.FindObjectsOfType<BackButton>().Single(b => b.gameObject.activeInHierarchy).gameObject);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.Playground), 10f));
	}

	// ---- the magic piano ----

	[Fact]
	public void TheMagicPianoWheelPicksEachModeByItsAngleAndKeysPlayAndCount()
	{
		OpenWorld();
		EnterPlayground();
		OpenGame(SceneData.SceneCategory.MagicPianoGame);
		CarouselController wheel = Object.FindObjectOfType<CarouselController>();
		Camera camera = wheel._camera;
		Func<MagicPianoGameController.MagicPianoMode, GameObject> board = mode => Object.FindObjectsOfType<MagicPianoGameModeController>().SingleOrDefault(b => b.name == mode + "Board")?.gameObject;
		Assert.NotNull(board(MagicPianoGameController.MagicPianoMode.PIANO));

		// Dragging the wheel turns it 75 degrees per world unit; on release the mode is the one of
		// the 60-degree sector it stopped in, and the wheel settles on that sector's centre.
		float unit = camera.WorldToScreenPoint(Vector3.right).x - camera.WorldToScreenPoint(Vector3.zero).x;
		var sectors = new[] { (1f, MagicPianoGameController.MagicPianoMode.ANIMALS, 60f), (1.7f, MagicPianoGameController.MagicPianoMode.NUMBERS, 120f), (2.4f, MagicPianoGameController.MagicPianoMode.COLORS, 180f), (3.2f, MagicPianoGameController.MagicPianoMode.LEAVES, 240f), (4f, MagicPianoGameController.MagicPianoMode.STARS, 300f), (4.6f, MagicPianoGameController.MagicPianoMode.PIANO, 0f) };
		Color[] colours = { new Color(0.22f, 0.7f, 0.29f, 1f), Color.white, new Color(0.57f, 0.15f, 0.56f, 1f), new Color(0.98f, 0.69f, 0.25f, 1f), new Color(0.15f, 0.66f, 0.88f, 1f), new Color(0.92f, 0.1f, 0.14f, 1f) };
		for (int i = 0; i < sectors.Length; i++)
		{
			var (units, mode, centre) = sectors[i];
			wheel.Reset();
			Vector2 start = camera.WorldToScreenPoint(Vector3.zero);
			Touch(start, TouchPhase.Began);
			Touch(start, TouchPhase.Moved);
			Touch(start + new Vector2(units * unit, 0f), TouchPhase.Moved);
			Touch(start + new Vector2(units * unit, 0f), TouchPhase.Ended);
			Player.RunFor(2f);
			Assert.NotNull(board(mode));
			Assert.Single(Object.FindObjectsOfType<MagicPianoGameModeController>());
			Assert.Equal(colours[i], camera.backgroundColor);
			Assert.Equal(centre, wheel.transform.eulerAngles.z, 2);
		}
		Assert.True(AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip != null && s.clip.name == "CarouselSelect"));

		// A tap on a mode's button picks it at once and turns the wheel to that mode's angle (the stars last).
		foreach (var (_, mode, centre) in sectors.Append(sectors[4]))
		{
			Player.Click(Object.FindObjectsOfType<CarouselButton>().Single(b => b._mode == mode).gameObject);
			Assert.NotNull(board(mode));
			Player.RunFor(1f);
			Assert.Equal(centre, wheel.transform.eulerAngles.z, 2);
		}

		// A key plays its note; the first key of a board's visit counts one interaction.
		PressKey("STARS");
		Assert.True(Playing("STARS"));
		PressKey("STARS");
		Assert.Equal(1, Logged("Mini Game Level Changed", "MagicPianoGame", "1"));
		Assert.Equal(0, Logged("Mini Game Level Changed", "MagicPianoGame", "2"));

		// On the piano, playing the whole tune counts.
		Player.Click(Object.FindObjectsOfType<CarouselButton>().Single(b => b._mode == MagicPianoGameController.MagicPianoMode.PIANO).gameObject);
		PressKey("C");
		Assert.True(Playing("C"));
		Assert.Equal(0, Logged("Mini Game Level Changed", "MagicPianoGame", "2"));
		PressKey("D");
		Assert.Equal(1, Logged("Mini Game Level Changed", "MagicPianoGame", "2"));

		// Left on the stars and opened again, the game shows the piano board alone.
		Player.Click(Object.FindObjectsOfType<CarouselButton>().Single(b => b._mode == MagicPianoGameController.MagicPianoMode.STARS).gameObject);
		Back();
		OpenGame(SceneData.SceneCategory.MagicPianoGame);
		Assert.Equal("PIANOBoard", Object.FindObjectsOfType<MagicPianoGameModeController>().Single().name);
	}

	// ---- the animals game ----

	[Fact]
	public void AnAnimalThumbnailShowsItsBigCardWithItsSoundAndTapsCycleThePhotos()
	{
		OpenWorld();
		EnterPlayground();
		OpenGame(SceneData.SceneCategory.AnimalsGame);
		AnimalCard lion = Object.FindObjectOfType<AnimalCard>();
		RealAnimalCard card = Object.FindObjectOfType<RealAnimalCard>();
		UIPanel fade = Object.FindObjectOfType<AnimalsGameController>()._fade.GetComponent<UIPanel>();
		float below = -ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE;
		Assert.Equal(below, card.transform.position.y, 3);

		// A tap: the big card slides up with the photo from the resource bundle and its name, the
		// screen dims, the sound plays; when the sound ends the card slides back down.
		Player.Click(lion.gameObject);
		Player.RunFor(0.6f);
		Assert.Equal(Vector3.zero, card.transform.position);
		Assert.Equal("lion_1", card._imageTexture.mainTexture.name);
		Assert.Same(BundlesManager.Instance.AnimalsResource.Bundle.LoadAsset("lion_1", typeof(Texture2D)), card._imageTexture.mainTexture);
		Assert.Equal(LocationProvider.Instance.GetString(lion.AssetList[0].nameKey), card._label.text);
		Assert.Equal(0.4f, fade.alpha, 3);
		Assert.True(AudioManager.Instance.SoundPlaying("Lion"));
		Assert.True(Player.RunUntil(() => !AudioManager.Instance.SoundPlaying("Lion") && card.transform.position.y == below, 3f));
		Assert.Equal(0f, fade.alpha, 3);
		Player.Frame();

		// The next tap shows the next photo (no name); a press on the big card sends it back early.
		Player.Click(lion.gameObject);
		Player.RunFor(0.6f);
		Assert.Equal("lion_2", card._imageTexture.mainTexture.name);
		Assert.False(card._label.gameObject.activeSelf);
		Assert.True(AudioManager.Instance.SoundPlaying("Roar"));
		Player.Click(card.gameObject);
		Player.RunFor(0.6f);
		Assert.Equal(below, card.transform.position.y, 3);
		Player.RunFrames(2);
		Assert.False(AudioManager.Instance.SoundPlaying("Roar"));

		// The photos cycle; every tap counts.
		Player.Click(lion.gameObject);
		Player.RunFor(0.6f);
		Assert.Equal("lion_1", card._imageTexture.mainTexture.name);
		Assert.Equal(1, Logged("Mini Game Level Changed", "AnimalsGame", "3"));
	}

	// ---- learn to draw ----

	[Fact]
	public void ALearnToDrawLessonStartsTheNativeLessonWithItsJson()
	{
		OpenWorld();
		EnterPlayground();
		OpenGame(SceneData.SceneCategory.LearnToDrawGame);
		string folder = Application.persistentDataPath + "/MiniGames/LearnToDraw/";
		Assert.True(File.Exists(folder + "learn_to_draw.json"));

		// The lesson starts once the tap's sound is over, with the lesson read from the unpacked JSON.
		Player.Click(Object.FindObjectOfType<LearnToDrawButton>().gameObject);
		Assert.True(Player.RunUntil(() => Android.Calls.Any(c => c.Method == "startLearnToDrawActivity"), 3f));
		var lesson = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize((string)Android.Calls.Single(c => c.Method == "startLearnToDrawActivity").Args[0]);
		Assert.Equal("Star", lesson["title"]);
		Assert.Equal(1L, lesson["frameCount"]);
		Assert.Equal(folder, lesson["path"]);
		Assert.Equal("star_%d.png", lesson["fileName"]);
		Assert.Equal(LocationProvider.Instance.GetString("LearnToDrawNoteKey"), lesson["note"]);
		Assert.True(File.Exists(folder + "star_1.png"));
		Assert.Equal(1, Logged("Mini Game Level Changed", "LearnToDrawGame", "1"));

		// Back from the native lesson the game is still there.
		Player.Pause(true);
		Player.Pause(false);
		Player.RunFor(2f);
		Assert.True(Current(SceneData.SceneCategory.LearnToDrawGame));
	}

	// ---- back ----

	static int Ended(string game)
	{
		return WorldTests.Logged("Abriu Brincadeira: " + game).Count(l => l.Contains("logFlurryEndTimedEvent"));
	}

	[Fact]
	public void EachGameGoesBackToThePlaygroundOncePerPress()
	{
		OpenWorld();
		SceneData.SceneCategory[] games = { SceneData.SceneCategory.MagicPianoGame, SceneData.SceneCategory.AnimalsGame, SceneData.SceneCategory.LearnToDrawGame };
		EnterPlayground();
		foreach (SceneData.SceneCategory game in games)
		{
			OpenGame(game);
			Back();
			Assert.Equal(1, Ended(game.ToString()));
		}

		// A game visited again is reused: one press still goes back once.
		OpenGame(SceneData.SceneCategory.MagicPianoGame);
		Back();
		Assert.Equal(2, Ended("MagicPianoGame"));

		// The phone's back key does the same.
		OpenGame(SceneData.SceneCategory.AnimalsGame);
		Player.PressKey(KeyCode.Escape);
		Assert.True(Player.RunUntil(() => Current(SceneData.SceneCategory.Playground), 10f));
		Assert.Equal(2, Ended("AnimalsGame"));
	}
}
