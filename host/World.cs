// The World scene as Unity would read it from its scene file: the camera, the train with its car
// prefabs, the intro, the world's own parts (backdrop, mountains, day and night layers with their
// flowers and critters, the mascot, the sky's particles, the train light), the world buttons, the
// parent menu with its buttons, and the clips the world's code plays.
using System;
using System.Linq;
using StandIn;
using Syvelix.BravaVo;
using UnityEngine;

namespace BravaVo.Host
{
	public static partial class Scenes
	{
		/// <summary>What WorldManager plays every 15 s.</summary>
		static readonly string[] RandomWorldSounds = { "Birds", "Breeze" };
		/// <summary>What a sky particle plays when it bursts.</summary>
		static readonly string[] ParticleSounds = { "Sparkle01", "Sparkle02" };

		// The sky's colours at the top, middle and bottom, by day and by night.
		static readonly Color[] DaySky = { new Color(0.376f, 0.859f, 0.906f), new Color(0.753f, 0.969f, 0.925f), new Color(0.992f, 0.984f, 0.737f) };
		static readonly Color[] NightSky = { new Color(0.039f, 0.058f, 0.321f), new Color(0.156f, 0.278f, 0.584f), new Color(1f, 0.984f, 0.718f) };

		static GameObject World(string name)
		{
			GameObject root = SceneRoot(name, false);
			root.GetComponent<SceneController>()._audioDataCollection = Sounds(root, new[]
			{
				"EnterWagon", "WagonClickedKey", "Motor", "TrainLightOn", "TrainLightOff", "ShowFlower", "HideFlower", "Select", "Back",
				"LupiWhistle", "LupiHumm", "LupiAham", "ClickTv",
			}.Concat(RandomWorldSounds).Concat(ParticleSounds).ToArray());
			GameObject camera = Child(root, "Main Camera");
			camera.tag = "MainCamera";
			camera.transform.localPosition = new Vector3(0f, 2f, -10f);
			camera.AddComponent<Camera>();
			camera.AddComponent<Animation>();
			WorldCameraController cameraController = camera.AddComponent<WorldCameraController>();
			cameraController._zoomIn = new AnimationClip { name = "ZoomIn", length = 1f };
			cameraController._zoomOut = new AnimationClip { name = "ZoomOut", length = 1f };
			Child(root, "WorldLayersPivot");
			Child(root, "WorldManager").AddComponent<WorldManager>()._randomWorldSounds = RandomWorldSounds;

			SkinnableLocomotiveController train = Child(root, "Train").AddComponent<SkinnableLocomotiveController>();
			train._motorSound = "Motor";
			train._locomotivePrefab = Car<WagonController>("Locomotive", out _);
			Popups.Add<LightController>(Child(train._locomotivePrefab, "TrainLight")).gameObject.AddComponent<UITexture>();
			train._wagonPrefab = Car<SkinnableVideoWagonController>("VideoWagon", out SkinnableVideoWagonController video, "flag_position", "blue_stripe", "banner_position", "light");
			video._flagObject = Child(video.gameObject, "Flag");
			video._flagObject.AddComponent<SkeletonAnimation>();
			video._spinObject = Child(video.gameObject, "Spinner");
			video._retryButton = Child(video.gameObject, "Retry");
			video._imagePivot = Child(video.gameObject, "ImagePivot");
			video._imageObject = Child(video._imagePivot, "Image");
			video._imageObject.AddComponent<MeshFilter>();
			video._imageObject.AddComponent<MeshRenderer>();
			video._blueStripeWithText = Child(video.gameObject, "BlueStripe");
			video._badgeLabel = video._blueStripeWithText.AddComponent<TextMesh>();
			video._whiteBackground = Child(video.gameObject, "WhiteBackground");
			video._loadingCartState = new DoubleStateAttachments { SlotName = "", State1 = "loaded", State2 = "loading" };
			video._doubleStateElements = new[] { new DoubleStateAttachments { SlotName = "light", State1 = "light_on", State2 = "light_off" } };
			train._playgroundPrefab = Car<SkinnablePlaygroundWagonController>("Playground", out SkinnablePlaygroundWagonController playground, "text_position_01", "text_position_02");
			playground._spinObject = Spinner(playground.gameObject);
			playground._title1 = Child(playground.gameObject, "Title1").AddComponent<TextMesh>();
			playground._title2 = Child(playground.gameObject, "Title2").AddComponent<TextMesh>();
			playground._attachObjects = new ObjectSlotPair[0];
			train._lullabyPrefab = Car<SkinnableLullabyWagonController>("Lullaby", out SkinnableLullabyWagonController lullaby);
			lullaby._spinObject = Spinner(lullaby.gameObject);
			lullaby._attachObjects = new ObjectSlotPair[0];
			train._rearPrefab = Car<CircleController>("Rear", out _);

			ParachuteController intro = Child(root, "Intro").AddComponent<ParachuteController>();
			intro._lupi = Child(intro.gameObject, "Lupi");
			intro._lupi.AddComponent<SpriteRenderer>();
			intro._background = Child(intro.gameObject, "Gradient");
			intro._background.AddComponent<MeshRenderer>();

			Backdrop(root);
			Mascot(root);
			Sky(root, camera.GetComponent<Camera>());

			GameObject tvAnchor = Child(root, "TvAnchor");
			Child(tvAnchor, "RandomTvButton").AddComponent<RandomTvButton>()._anchor = tvAnchor.AddComponent<UIAnchor>();
			Menu(root);
			Child(root, "SwitchSkinButton").AddComponent<SwitchSkinButton>()._skinAnchor = Child(root, "SkinAnchor").AddComponent<UIAnchor>();
			Child(root, "ShopCartButton").AddComponent<ShopCartButton>()._skinAnchor = Child(root, "ShopAnchor").AddComponent<UIAnchor>();
			// The world's buttons hide themselves in Awake and their code shows them: tagged so that
			// the world, shown again, does not hide them.
			foreach (string button in new[] { "TvAnchor", "TvAnchor/RandomTvButton", "SwitchSkinButton", "ShopCartButton", "ParentMenuPivot" })
				root.transform.Find(button).gameObject.tag = SceneManager.NotDisableTag;
			return root;
		}

		/// <summary>
		/// The gradient behind everything, the mountains on their half circle and the layers: the
		/// hills (tinted by day and night) with their flowers and a critter, the day sky, the night sky.
		/// </summary>
		static void Backdrop(GameObject root)
		{
			BackgroundController background = Child<BackgroundController>(root, "Background");
			background._solidBackground = Child(background.gameObject, "Solid");
			background._solidBackground.AddComponent<MeshRenderer>();

			MountainsController mountains = Child<MountainsController>(root, "Mountains");
			mountains.transform.localPosition = new Vector3(0f, 0f, 30f);
			mountains._mountainPrefab = Player.NewPrefab("Mountain");
			mountains._mountainPrefab.AddComponent<CircleController>()._autoInitialize = false;
			mountains._mountainPrefab.AddComponent<SpriteRenderer>();
			// A base, a day and a night sprite for each of the three mountains.
			foreach (string sprite in new[] { 1, 2, 3 }.Select(n => "Mountain0" + n))
			{
				Wire(mountains, sprite, Art(sprite));
				Wire(mountains, sprite + "Day", Art(sprite + "Day"));
				Wire(mountains, sprite + "Night", Art(sprite + "Night"));
			}

			GameObject hills = Player.NewPrefab("Hills");
			DayCycleColorController tint = Child<DayCycleColorController>(hills, "Hill");
			tint.gameObject.AddComponent<MeshRenderer>();
			tint._nightColor = new Color(0.45f, 0.5f, 0.75f);
			foreach (float angle in new[] { 70f, 115f })
			{
				GameObject flower = OnCircle(hills, "Flower", 2.6f, angle);
				flower.AddComponent<Animation>().clip = new AnimationClip { name = "Bounce", length = 0.5f };
				Popups.Add<FlowerController>(flower);
			}
			GameObject critter = OnCircle(hills, "Butterfly", 3.3f, 100f);
			critter.GetComponent<CircleController>()._regularSpeed = 4f;
			critter.AddComponent<CrittersSizeVelocityRandomizer>();

			LayerManager layers = Child<LayerManager>(root, "Layers");
			layers._worldLayers = new[] { Layer(layers, "HillsLayer", 10, hills) };
			layers._dayLayers = new[] { Layer(layers, "DayLayer", 40, SkyLayer("DaySky", DaySky, NightSky[0])) };
			layers._nightLayers = new[] { Layer(layers, "NightLayer", 40, SkyLayer("NightSky", NightSky, DaySky[0])) };
		}

		/// <summary>A part on the world's half circle, turned with the world and wrapped round at the arc's ends.</summary>
		static GameObject OnCircle(GameObject parent, string name, float radius, float angle)
		{
			CircleController circle = Child<CircleController>(parent, name);
			circle._radiusOffset = radius;
			circle._angleOffset = angle;
			circle._arcAngle = 180;
			circle.gameObject.AddComponent<SpriteRenderer>();
			return circle.gameObject;
		}

		static LayerController Layer(LayerManager layers, string name, int depth, GameObject prefab)
		{
			LayerController layer = Child<LayerController>(layers.gameObject, name);
			layer._worldLayer = new WorldLayer { LayerObject = prefab, Depth = depth };
			return layer;
		}

		/// <summary>A sky: stripes from the top of the view down, faded to and from the other sky's top colour.</summary>
		static GameObject SkyLayer(string name, Color[] stripes, Color fade)
		{
			GameObject sky = Player.NewPrefab(name);
			sky.transform.localPosition = new Vector3(0f, 5f, 0f);
			sky.transform.localScale = Vector3.one * (10f / 1536f);
			WorldBackground background = sky.AddComponent<WorldBackground>();
			background._stripes = stripes.Select((color, i) => new WorldBackground.Stripe { _color = color, _height = 1f - i * 0.5f }).ToArray();
			background._fadeInColor = background._fadeOutColor = fade;
			return sky;
		}

		/// <summary>The mascot by the train: random idles, a whistle on a tap.</summary>
		static void Mascot(GameObject root)
		{
			GameObject lupi = Child(root, "Lupi");
			lupi.transform.localPosition = new Vector3(-3f, -1.5f, 0f);
			lupi.AddComponent<SkeletonAnimation>();
			LupiSkinnableController mascot = Popups.Add<LupiSkinnableController>(lupi);
			mascot._randomAnimations = new[] { "looking", "blinking" };
			mascot._lupiSoundOnClick = "LupiWhistle";
		}

		/// <summary>The sky above the train: a tap there bursts a particle; bursts come by themselves too.</summary>
		static void Sky(GameObject root, Camera camera)
		{
			GameObject sky = Child(root, "Sky");
			BoxCollider area = sky.AddComponent<BoxCollider>();
			area.center = new Vector3(0f, 3f, 0f);
			area.size = new Vector3(20f, 4f, 1f);
			GameObject sparkle = Player.NewPrefab("Sparkle");
			SimpleParticle particle = sparkle.AddComponent<SimpleParticle>();
			Wire(particle, "_particleSystem", sparkle.AddComponent<ParticleSystem>());
			Wire(particle, "_sounds", ParticleSounds);
			Transform[] spawnPoints = { Child(sky, "SpawnLeft").transform, Child(sky, "SpawnRight").transform };
			spawnPoints[0].localPosition = new Vector3(-4f, 3.5f, 0f);
			spawnPoints[1].localPosition = new Vector3(4f, 3f, 0f);
			SimpleParticleController particles = sky.AddComponent<SimpleParticleController>();
			foreach (var (field, value) in new (string, object)[]
			{
				("_camera", camera), ("_particlePrefabs", new[] { sparkle }), ("_poolSizePerParticle", 3), ("_particleDepth", 15f),
				("_spawnPoints", spawnPoints), ("_boxCollider", area),
			})
				Wire(particles, field, value);
		}

		/// <summary>
		/// The parent menu: it slides between leftX (open) and rightX (shut) and holds the settings,
		/// feedback and mute buttons. Tagged so that the world, shown again, does not hide them.
		/// </summary>
		static void Menu(GameObject root)
		{
			GameObject parentMenu = Child(Child(root, "ParentMenuPivot"), "ParentMenu");
			parentMenu.tag = SceneManager.NotDisableTag;
			ParentMenu menu = Popups.Add<ParentMenu>(parentMenu);
			(menu.leftX, menu.rightX, menu.thresholdX, menu.speed) = (-2f, 2f, 0f, 8f);
			Type[] buttons = { typeof(SettingsButton), typeof(FeedbackButton), typeof(VolumeButton) };
			for (int i = 0; i < buttons.Length; i++)
			{
				GameObject button = Child(parentMenu, buttons[i].Name);
				button.tag = SceneManager.NotDisableTag;
				button.transform.localPosition = new Vector3(-1f, 1.2f * (1 - i), 0f);
				button.AddComponent<UISprite>();
				Popups.Add(button, buttons[i]);
			}
		}

		// A train car: on its circle (placed by the train); a wagon has a Spine body 390 units long
		// between its connection bones, so it takes 10 degrees of the circle.
		static GameObject Car<T>(string name, out T component, params string[] slots) where T : Component
		{
			GameObject car = Player.NewPrefab(name);
			car.AddComponent<CircleController>()._autoInitialize = false;
			component = car.GetComponent<T>() ?? car.AddComponent<T>();
			if (component is SkinnableWagonController wagon)
			{
				SkeletonAnimation body = wagon._skeletonAnimation = car.AddComponent<SkeletonAnimation>();
				body.skeletonData = new Spine.SkeletonData
				{
					Bones = new[] { new Spine.BoneData { Name = "front", X = 0f }, new Spine.BoneData { Name = "rear", X = 390f } },
					Slots = new[] { new Spine.SlotData { Name = "front_connection", Bone = "front" }, new Spine.SlotData { Name = "rear_connection", Bone = "rear" } }
						.Concat(slots.Select(slot => new Spine.SlotData { Name = slot, Bone = "front" })).ToArray()
				};
			}
			return car;
		}

		static GameObject Spinner(GameObject parent)
		{
			GameObject spinner = Child(parent, "Spinner");
			spinner.AddComponent<Animation>().clip = new AnimationClip { name = "Spin", length = 1f };
			spinner.AddComponent<MeshRenderer>();
			return spinner;
		}

		/// <summary>Blank art: a sprite of 256 pixels a side, standing on its bottom edge.</summary>
		static Sprite Art(string name)
		{
			Sprite sprite = Sprite.Create(new Texture2D(256, 256, TextureFormat.ARGB32, false), new Rect(0f, 0f, 256f, 256f), new Vector2(0.5f, 0f));
			sprite.name = name;
			return sprite;
		}
	}
}
