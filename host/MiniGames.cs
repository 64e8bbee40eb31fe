// The mini-games' scenes as Unity would read them from the scene files (blank art): the magic
// piano, the animals and learn-to-draw games with what their controllers wire and play, and a plain
// root for each game whose code is not in src/.
using System;
using System.Linq;
using StandIn;
using UnityEngine;

namespace BravaVo.Host
{
	public static partial class Scenes
	{
		static readonly MagicPianoGameController.MagicPianoMode[] PianoModes = (MagicPianoGameController.MagicPianoMode[])Enum.GetValues(typeof(MagicPianoGameController.MagicPianoMode));
		/// <summary>The modes round the wheel, 60 degrees apart from the piano's 0, as its drag picks them.</summary>
		static readonly MagicPianoGameController.MagicPianoMode[] Wheel =
		{
			MagicPianoGameController.MagicPianoMode.PIANO, MagicPianoGameController.MagicPianoMode.ANIMALS, MagicPianoGameController.MagicPianoMode.NUMBERS,
			MagicPianoGameController.MagicPianoMode.COLORS, MagicPianoGameController.MagicPianoMode.LEAVES, MagicPianoGameController.MagicPianoMode.STARS,
		};

		/// <summary>True for the categories of the mini-games, the playground's games.</summary>
		static bool MiniGame(SceneData.SceneCategory category)
		{
			return category >= SceneData.SceneCategory.AnimalsGame && category <= SceneData.SceneCategory.ShadowsGame;
		}

		/// <summary>The magic piano: a wheel at the centre of the view with a button per mode, and a board
		/// per mode with its keys (the piano's two keys play its tune) from world (3, 3) on, tagged so that
		/// the scene manager does not take the keys of the hidden boards for hidden objects.</summary>
		static GameObject MagicPiano(string name)
		{
			GameObject root = SceneRoot(name, new[] { "Back", "CarouselSelect", "C", "D" }.Concat(PianoModes.Where(m => m != MagicPianoGameController.MagicPianoMode.PIANO).Select(m => m.ToString())).ToArray());
			Camera camera = Child<Camera>(root, "Camera");
			camera.transform.localPosition = new Vector3(0f, 0f, -10f);
			MagicPianoGameController game = Child<MagicPianoGameController>(root, "Game");
			game._camera = camera;
			game._backButton = Child<BackButton>(root, "Back");
			CarouselController wheel = game._carouselController = Child<CarouselController>(root, "Wheel");
			wheel._camera = camera;
			wheel._carouselAnimationSpeedCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(10f, 1f));
			wheel._carouselButtons = PianoModes.Select(mode =>
			{
				CarouselButton button = Child<CarouselButton>(wheel.gameObject, "Mode" + mode);
				button._camera = camera;
				button._carouselController = wheel;
				button._mode = mode;
				// The wheel stands at a neighbour's angle 60 degrees either side, turned from the left one down to this mode's.
				button._buttonDegree = 60 * Array.IndexOf(Wheel, mode);
				(button._leftButtonDegree, button._rightButtonDegree) = ((button._buttonDegree + 60) % 360, (button._buttonDegree + 300) % 360);
				return button.gameObject;
			}).ToArray();
			foreach (MagicPianoGameController.MagicPianoMode mode in PianoModes)
			{
				bool piano = mode == MagicPianoGameController.MagicPianoMode.PIANO;
				MagicPianoGameModeController board = Child<MagicPianoGameModeController>(root, mode + "Board");
				board._camera = camera;
				board._root = root;
				board._buttons = (piano ? new[] { "C", "D" } : new[] { mode.ToString() }).Select((note, i) =>
				{
					GameObject key = Widget<UISprite>(board.gameObject, note, 1);
					key.transform.position = new Vector3(3f + 2f * i, 3f, 0f);
					key.tag = SceneManager.NotDisableTag;
					key.AddComponent<BoxCollider>();
					MagicPianoButton pianoKey = key.AddComponent<MagicPianoButton>();
					pianoKey._camera = camera;
					pianoKey._carouselController = wheel;
					pianoKey._soundName = note;
					pianoKey._spriteOn = "on";
					pianoKey._spriteOff = "off";
					return key;
				}).ToArray();
				Wire(game, "_" + mode.ToString().ToLower() + "Game", board);
				if (piano)
					board.gameObject.AddComponent<PianoHeroMusicController>()._tune = new[] { "C", "D" };
				else
					board.gameObject.SetActive(false);
			}
			return root;
		}

		/// <summary>The animals game: its title, the dimming panel, the list with a lion's thumbnail (two photos
		/// of the animals' resource bundle, each with its sound; the first with the animal's name) and the big card.</summary>
		static GameObject Animals(string name)
		{
			GameObject root = SceneRoot(name, "Back", "Select", "Lion", "Roar");
			AnimalsGameController game = Child<AnimalsGameController>(root, "Game");
			game._backButton = Child<BackButton>(root, "Back");
			game._title = Child<UILabel>(root, "Title");
			game._fade = Child<UIPanel>(root, "Fade").gameObject;
			game._listParent = Child<UIScrollView>(root, "List").gameObject;
			game._listParent.AddComponent<UIPanel>();
			AnimalCard lion = Child<AnimalCard>(game._listParent, "Lion");
			lion._animalName = "Lion";
			lion._assetList = new[] { new AnimalCard.AnimalAssets { audioName = "Lion", imageName = "lion_1", nameKey = "AnimalsLionKey" }, new AnimalCard.AnimalAssets { audioName = "Roar", imageName = "lion_2", nameKey = "" } };
			game._cardList = new[] { lion };
			GameObject card = Player.NewPrefab("RealCard");
			RealAnimalCard real = game._prefabRealCard = card.AddComponent<RealAnimalCard>();
			real._imageTexture = Child<UITexture>(card, "Image");
			real._label = Child<UILabel>(card, "Name");
			real._showingTime = real._hidingTime = 0.5f;
			real._showingCurve = real._hidingCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			return root;
		}

		/// <summary>Learn to draw: its title and the list with a button for the lesson of the unpacked lessons file.</summary>
		static GameObject LearnToDraw(string name)
		{
			GameObject root = SceneRoot(name, "Back", "Select");
			LearnToDrawGameController game = Child<LearnToDrawGameController>(root, "Game");
			game._backButton = Child<BackButton>(root, "Back");
			game._title = Child<UILabel>(root, "Title");
			game._listParent = Child<UIScrollView>(root, "List").gameObject;
			game._listParent.AddComponent<UIPanel>();
			game._learnToDrawButtonArray = new[] { Child<LearnToDrawButton>(game._listParent, "Lesson") };
			return root;
		}
	}
}
