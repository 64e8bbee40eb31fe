// The scenes as Unity would read them from the scene files: the entry scene's managers, the
// Loader and World scenes and the scenes the loader pulls in (localized audio, content), built as
// prefab roots with blank art and registered with the stand-in player, with every other scene of
// the scenes list (Wagons.cs, MiniGames.cs).
using System;
using System.Linq;
using System.Reflection;
using LanleNia.Data;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;

namespace BravaVo.Host
{
	public static partial class Scenes
	{
		public const string EntryScene = "EntryPoint";

		/// <summary>Registers every scene; Application.LoadLevelAdditive(EntryScene) then opens the app.</summary>
		public static void Register()
		{
			// Both assets are read from the Assets folder with JsonUtility into fresh
			// ScriptableObjects, so every call to Register works on new instances.
			ScenesList scenesList = Start.Asset<ScenesList>("ScenesList.json");
			SupportedLocations locations = Start.Asset<SupportedLocations>("SupportedLocations.json");
			foreach (LocationData location in locations.Locations)
			{
				// Each location gets its scenario text from Scenarios/<LocationCode>.json, plus a
				// localized audio scene named after its language and a content scene named after
				// its group.
				location._embeddedScenario = new TextAsset(Start.ReadAsset("Scenarios/" + location.LocationCode + ".json"));
				Player.RegisterScene("LocalizedAudio_" + location.LocationLanguage, LocalizedAudio(location.LocationLanguage));
				string content = ContentTextureManager.GetContentSceneName(location.LocationGroup);
				Player.RegisterScene(content, Content(content));
			}
			// The entry scene is registered on its own with the managers Entry builds, so the loop
			// below skips the EntryPoint category.
			Player.RegisterScene(EntryScene, Entry(scenesList, locations, Start.Asset<LocalizationData>("Localization.json")));
			// Each other scene is built by its category; categories with no case of their own get
			// the bare root from SceneRoot(name) with only the Motor sound.
			foreach (SceneData scene in scenesList.SceneData.Where(s => s.Category != SceneData.SceneCategory.EntryPoint))
				Player.RegisterScene(scene.Name, scene.Category switch
				{
					SceneData.SceneCategory.Loader => Loader(scene.Name),
					SceneData.SceneCategory.World => World(scene.Name),
					SceneData.SceneCategory.VideoWagon or SceneData.SceneCategory.VideoChest => VideoShelf(scene.Name),
					SceneData.SceneCategory.VideoGroupWagon => GroupShelf(scene.Name),
					SceneData.SceneCategory.Playground => Playground(scene.Name, scenesList),
					SceneData.SceneCategory.Lullaby => Lullaby(scene.Name),
					SceneData.SceneCategory.SkinChange => SkinChange(scene.Name, scenesList),
					SceneData.SceneCategory.MagicPianoGame => MagicPiano(scene.Name),
					SceneData.SceneCategory.AnimalsGame => Animals(scene.Name),
					SceneData.SceneCategory.LearnToDrawGame => LearnToDraw(scene.Name),
					// A mini-game whose code is not in src/: its root and SceneController alone.
					_ => SceneRoot(scene.Name),
				});
		}

		/// <summary>
		/// Each manager sits on its own prefab named after its type; the returned array holds every
		/// root that makes up the entry scene.
		/// </summary>
		static GameObject[] Entry(ScenesList scenesList, SupportedLocations locations, LocalizationData localization)
		{
			GameObject scene = Manager<SceneManager>(out SceneManager sceneManager);
			sceneManager._scenesList = scenesList;
			sceneManager._camera = Child(scene, "StartupCamera").AddComponent<Camera>();
			GameObject fade = Player.NewPrefab("Fade");
			fade.AddComponent<MeshRenderer>();
			sceneManager._fadeControllerPrefab = fade.AddComponent<FadeController>();

			GameObject audio = Manager<AudioManager>(out AudioManager audioManager);
			// The four music tracks are blank 60-second clips: 60 × 8000 = 480000 samples each.
			audioManager.DayBackgroundMusic = Clip("Day", 60f);
			audioManager.NightBackgroundMusic = Clip("Night", 60f);
			audioManager.ChinaBackgroundMusic = Clip("China", 60f);
			audioManager._loadingBackgroundMusic = Clip("Loading", 60f);

			GameObject location = Manager<LocationProvider>(out LocationProvider locationProvider);
			locationProvider._supportedLocations = locations;
			locationProvider._localizationData = localization;
			// No fonts, and an empty character asset, so there is nothing for the provider to
			// preload.
			locationProvider._fonts = new UIFont[0];
			locationProvider._charactersToPreload = ScriptableObject.CreateInstance<FontCharacters>();

			GameObject bundles = Manager<BundlesManager>(out BundlesManager bundlesManager);
			GameObject resourceBundle = Player.NewPrefab("ResourceBundle");
			bundlesManager._prefabResourceBundle = resourceBundle.AddComponent<ResourceBundleManager>();

			GameObject windows = Manager<WindowsManager>(out WindowsManager windowsManager);
			// Popups.Wire gives the windows manager its camera, window wrapper and every popup
			// prefab.
			Popups.Wire(windowsManager);

			GameObject startup = Manager<ApplicationStartup>(out ApplicationStartup applicationStartup);
			applicationStartup._logoAnimation = Child(startup, "Logo").AddComponent<Animation>();
			applicationStartup._logoAnimation.clip = new AnimationClip { name = "Logo", length = 2f };

			// Carrier billing on, as the carrier offers of the shipped scenarios (BR, FR, GB) need.
			GameObject scenarios = Manager<ScenarioManager>(out ScenarioManager scenarioManager);
			scenarioManager._enableCarrierBilling = true;

			// Managers whose fields stay at their defaults are built inline, and their components
			// are discarded through out _.
			return new[]
			{
				Manager<AnalyticsManager>(out _), scene, Manager<SkinManager>(out _), audio, location,
				Manager<KiwiManager>(out _), Manager<LoadDataManager>(out _), bundles,
				Manager<DownloadManager>(out _), Manager<VideoManager>(out _), Manager<ZipManager>(out _), windows,
				scenarios, Manager<SubscriptionManager>(out _), Manager<GoogleIABManager>(out _),
				Manager<InAppBillingEventListener>(out _), Manager<CarrierIABManager>(out _), Manager<BokuManager>(out _),
				Manager<FortumoManager>(out _), Manager<FlurryManager>(out _), Manager<DayCycleManager>(out _), startup
			};
		}

		static GameObject Loader(string name)
		{
			// Unlike the roots of the other scenes, which pass false, the loader's root is created
			// with DeleteOnChangeScene set to true.
			GameObject root = SceneRoot(name, true);
			AudioDataCollection sounds = root.AddComponent<AudioDataCollection>();
			// The loader's only sound is a two-second clip under the id Vignette.
			sounds.Sounds = new[] { new AudioData { Id = "Vignette", Audio = Clip("Vignette", 2f) } };
			root.GetComponent<SceneController>()._audioDataCollection = sounds;
			// The world is loaded behind the loader once its bundle is in.
			root.GetComponent<SceneController>().PreLoadScenes = new[] { SceneData.SceneCategory.World };

			LoaderManager loader = Child(root, "LoaderManager").AddComponent<LoaderManager>();
			loader._camera = Child(root, "LoaderCamera").AddComponent<Camera>();
			loader._errorLabel = Child(root, "ErrorLabel").AddComponent<UILabel>();
			// The error label starts hidden.
			loader._errorLabel.gameObject.SetActive(false);
			loader._syvelixLogo = Child(root, "Logo");
			loader._spinner = Child(root, "Spinner");
			loader._progressBar = Child(root, "ProgressBar");
			LoadingController loading = loader._loadingController = Child(root, "Loading").AddComponent<LoadingController>();
			loading._camera = loader._camera;
			loading._messageLabel = Child(root, "MessageLabel").AddComponent<UILabel>();
			// The progress label is a child of the progress bar rather than of the root.
			loading._progressLabel = Child(loader._progressBar, "ProgressLabel").AddComponent<UILabel>();
			// The logo's SpriteRenderer goes on the same object the loader holds as its logo.
			loading._logoSpriteRender = loader._syvelixLogo.AddComponent<SpriteRenderer>();
			loading._background = Child(root, "Background").AddComponent<UITexture>();
			loading._littleWorldSkeletonAnimation = Child(root, "LittleWorld").AddComponent<SkeletonAnimation>();
			return root;
		}

		static GameObject LocalizedAudio(string language)
		{
			// A plain prefab with no SceneController; Range(1, 9) yields the ids LupiSpeak01
			// through LupiSpeak09, each a one-second clip.
			GameObject root = Player.NewPrefab("LocalizedAudio_" + language);
			// The mascot's voice lines, played from every scene.
			Sounds<LocalizedAudioDataCollection>(root, Enumerable.Range(1, 9).Select(n => "LupiSpeak0" + n).ToArray());
			return root;
		}

		static GameObject Content(string name)
		{
			GameObject root = Player.NewPrefab(name);
			// The content scene holds only the texture manager, with the purple, white and orange
			// subscription textures each on a prefab of its own.
			ContentTextureManager textures = root.AddComponent<ContentTextureManager>();
			textures._purpleSubscriptionPopupContentTexture = Player.NewPrefab("Purple").AddComponent<UISprite>();
			textures._whiteSubscriptionPopupContentTexture = Player.NewPrefab("White").AddComponent<UISprite>();
			textures._orangeSubscriptionPopupContentTexture = Player.NewPrefab("Orange").AddComponent<UISprite>();
			return root;
		}

		/// <summary>
		/// Returns the object and hands back the component through out; for example,
		/// Manager&lt;AudioManager&gt; makes a prefab named "AudioManager".
		/// </summary>
		static GameObject Manager<T>(out T component) where T : Component
		{
			GameObject g = Player.NewPrefab(typeof(T).Name);
			component = g.AddComponent<T>();
			return g;
		}

		/// <summary>
		/// PreLoadScenes starts as an empty array rather than null, and callers that need
		/// preloading overwrite it, as Loader does with World.
		/// </summary>
		static GameObject SceneRoot(string name, bool deleteOnChange)
		{
			GameObject root = Player.NewPrefab(name);
			SceneController controller = root.AddComponent<SceneController>();
			controller.Name = name;
			controller.DeleteOnChangeScene = deleteOnChange;
			controller.PreLoadScenes = new SceneData.SceneCategory[0];
			return root;
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject g = new GameObject(name);
			// Passing false keeps the new object's local transform at identity, so the child
			// starts at its parent's origin rather than at the world origin.
			g.transform.SetParent(parent.transform, false);
			return g;
		}

		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		/// <summary>A widget of that size (pixels) on its own child.</summary>
		public static GameObject Widget<T>(GameObject parent, string name, int size = 200) where T : UIWidget
		{
			T widget = Child<T>(parent, name);
			// Widgets are square; for example, the default size gives 200 × 200 pixels.
			widget.width = widget.height = size;
			return widget.gameObject;
		}

		/// <summary>Sets a serialised field, private ones too, as a scene file does.</summary>
		public static void Wire(object target, string field, object value)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			Type type = target.GetType();
			// Type.GetField does not return private fields that a base class declares, so the loop
			// climbs base types until one declares the field; if no class in the chain declares
			// it, type becomes null and the next GetField call throws.
			while (type.GetField(field, all) == null)
				type = type.BaseType;
			type.GetField(field, all).SetValue(target, value);
		}

		/// <summary>The sounds a scene holds (its AudioDataCollection, on the owner): blank clips of a second under the ids its code plays.</summary>
		public static AudioDataCollection Sounds(GameObject owner, params string[] ids)
		{
			// Delegates to the generic overload with the base collection type.
			return Sounds<AudioDataCollection>(owner, ids);
		}

		public static T Sounds<T>(GameObject owner, params string[] ids) where T : AudioDataCollection
		{
			T sounds = owner.AddComponent<T>();
			// One entry per id in the given order, each a one-second clip under its own name; a
			// repeated id gives a repeated entry.
			sounds.Sounds = ids.Select(id => new AudioData { Id = id, Audio = Clip(id, 1f) }).ToArray();
			return sounds;
		}

		static AudioClip Clip(string name, float seconds)
		{
			// Mono, 8000 samples a second, not streamed: 2 seconds gives 16000 samples, and the
			// cast drops any fraction of a sample.
			return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
		}
	}
}
