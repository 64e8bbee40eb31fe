// The scenes the world's wagons and buttons open, as Unity would read them from the scene files:
// the video shelf (VideoWagon of each skin, VideoChest), the group shelf, the playground, the
// lullaby room and the skin selector, built as prefab roots with blank art.
using System.Linq;
using StandIn;
using UnityEngine;

namespace BravaVo.Host
{
	public static partial class Scenes
	{
		/// <summary>A scene's root (kept loaded when another scene opens), its SceneController holding the sounds its code plays
		/// and the train's motor, whose loop goes on under every scene opened from the world.</summary>
		static GameObject SceneRoot(string name, params string[] sounds)
		{
			GameObject root = SceneRoot(name, false);
			root.GetComponent<SceneController>()._audioDataCollection = Sounds(root, sounds.Append("Motor").ToArray());
			return root;
		}

		/// <summary>A shelf of one character's videos (its own, or a group's filtered list in the chest) with its video tile prefab.</summary>
		static GameObject VideoShelf(string name)
		{
			GameObject root = SceneRoot(name, "Back", "Select", "Confirm");
			WagonManager shelf = Shelf<WagonManager>(root, 300f);
			shelf._bannerLocation = Child<UITexture>(shelf._hierarchy.gameObject, "Banner");
			shelf._shaderTumb = Shader.Find("Thumb");

			VideoBoxController box = shelf._videoBoxPrefab = Tile<VideoBoxController, BadgeController>("VideoBox", "_badgeNew", "_badgeReady");
			box._playIcon = Widget<UISprite>(box.gameObject, "Play");
			box._addIcon = Child(box.gameObject, "Add");
			box._downloadingIcon = Child(box.gameObject, "Downloading");
			box._lockIcon = Child(box.gameObject, "Lock");
			box._downloadProgressBar = Child<UISlider>(box.gameObject, "Progress");
			box._unavailable = Child<VideoUnavailableController>(box.gameObject, "Unavailable");
			box._unavailable._frame = Child<UISprite>(box._unavailable.gameObject, "Frame");
			return root;
		}

		/// <summary>A group character's shelf of groups with its group tile prefab; it preloads the chest its tiles open.</summary>
		static GameObject GroupShelf(string name)
		{
			GameObject root = SceneRoot(name, "Back");
			root.GetComponent<SceneController>().PreLoadScenes = new[] { SceneData.SceneCategory.VideoChest };
			// The code lays the groups 200 pixels left of where it lays a shelf's videos.
			WagonGroupManager shelf = Shelf<WagonGroupManager>(root, 500f);
			// The last group stands in the strip's last 1024 pixels, which the code adds to the centre for it.
			UIWidget lastGroup = Child<UIWidget>(shelf._hierarchy.gameObject, "LastGroup");
			(lastGroup.width, lastGroup.leftAnchor.target, lastGroup.leftAnchor.absolute) = (1024, shelf._rightBackground, -1024);
			shelf._lastGroupPosition = lastGroup.gameObject;
			shelf._lastGroupSupport = Child(shelf._hierarchy.gameObject, "LastGroupSupport");

			VideoGroupBoxController box = shelf._videoGroupBoxPrefab = Tile<VideoGroupBoxController, GroupBadgeController>("GroupBox", "_badgeNew", "_badgeReady", "_badgeReadyAndNew", "_badgeAllNew");
			box._bannerParent = Child(box.gameObject, "Banner");
			box._offsetPivot = Child(box.gameObject, "Offset");
			return root;
		}

		/// <summary>The shelf (WagonManager or WagonGroupManager) with its camera (the sky's colour by day and by night), UI root, scroll view and the strip
		/// in it: the backgrounds, where the first tiles stand, the drag that moves the strip up to the right cap, the back button.</summary>
		static T Shelf<T>(GameObject root, float tilesAt) where T : MonoBehaviour
		{
			T shelf = Child<T>(root, "Shelf");
			// NGUI's camera: the screen is 2 units high, the UI root's 1536 pixels.
			Camera camera = Child<Camera>(root, "Camera");
			camera.orthographicSize = 1f;
			Transform ui = Child<UIRoot>(root, "UIRoot").transform;
			ui.localScale = Vector3.one * (2f / 1536f);
			// The scroll view's panel is clipped to the screen; its origin, where the strip starts, is the screen's left edge.
			float screen = 1536f * Screen.width / Screen.height;
			UIScrollView scrollView = Child<UIScrollView>(ui.gameObject, "ScrollView");
			scrollView.transform.localPosition = new Vector3(-screen / 2f, 0f, 0f);
			scrollView.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(screen / 2f, 0f, screen, 1536f);
			GameObject strip = Child(scrollView.gameObject, "Strip");
			GameObject left = Widget<UISprite>(strip, "Left"), center = Widget<UISprite>(strip, "Center", 512), right = Widget<UISprite>(strip, "Right");
			// The left cap at the strip's start, the centre anchored after it and the right cap after the centre, however wide the code makes it.
			left.transform.localPosition = new Vector3(100f, 0f, 0f);
			center.GetComponent<UISprite>().leftAnchor.target = left.GetComponent<UISprite>();
			right.GetComponent<UISprite>().leftAnchor.target = center.GetComponent<UISprite>();
			// Where the code lays the tiles, placed so that their first column stands right after the left cap.
			GameObject tiles = Child(strip, "Tiles");
			tiles.transform.localPosition = new Vector3(tilesAt, 0f, 0f);
			WagonDragBehaviour drag = Child<WagonDragBehaviour>(root, "Drag");
			drag._root = ui;
			drag._offset = strip.transform;
			drag._lastTile = right.transform;
			drag._camera = camera;
			foreach (var (field, value) in new (string, object)[]
			{
				("_camera", camera), ("_root", ui), ("_scrollView", scrollView), ("_hierarchy", tiles.transform), ("_leftBackground", left.GetComponent<UISprite>()),
				("_centerBackgroundSprite", center.GetComponent<UISprite>()), ("_rightBackground", right.GetComponent<UISprite>()), ("_shelfFirstPositionUp", Child(tiles, "Up").transform),
				("_shelfFirstPositionDown", Child(tiles, "Down").transform), ("_backButton", Child<BackButton>(root, "Back")), ("_dragBehaviour", drag),
				("_dayColor", DaySky[0]), ("_nightColor", NightSky[0]),
			})
				Wire(shelf, field, value);
			return shelf;
		}

		/// <summary>A tile prefab: its controller with the thumbnail frame, the preview and the badges (each badge object and their label).</summary>
		static T Tile<T, TBadges>(string name, params string[] badges) where T : Component where TBadges : Component
		{
			GameObject tile = Player.NewPrefab(name);
			T controller = tile.AddComponent<T>();
			Wire(controller, "_thumb", Widget<UISprite>(tile, "Thumb"));
			Wire(controller, "_preview", Child<UITexture>(tile, "Preview"));
			TBadges badge = Child<TBadges>(tile, "Badges");
			foreach (string field in badges)
				Wire(badge, field, Child(badge.gameObject, field));
			Wire(badge, "_badgeLabel", Child<UILabel>(badge.gameObject, "Label"));
			Wire(controller, "_badgeController", badge);
			return controller;
		}

		/// <summary>The playground: a game button (its progress bar, spinner, download icon and idle animations) for each mini-game of the
		/// scenes list. Its code offers no back button: a resume brings the world back.</summary>
		static GameObject Playground(string name, ScenesList scenesList)
		{
			GameObject root = SceneRoot(name, "Select");
			foreach (SceneData.SceneCategory game in scenesList.SceneData.Select(s => s.Category).Where(MiniGame).Distinct())
			{
				GameObject g = Child(root, game.ToString());
				g.AddComponent<SkeletonAnimation>();
				g.AddComponent<MeshRenderer>();
				SkinnablePlaygroundGameButton button = g.AddComponent<SkinnablePlaygroundGameButton>();
				button._minigameScene = game;
				button._progressSlider = Child<UISprite>(g, "Progress");
				button._spinner = Child(g, "Spinner");
				button._downloadIcon = Child(g, "Download");
				SkinnableRandomAnimationPlayer idle = g.AddComponent<SkinnableRandomAnimationPlayer>();
				SkinnableRandomAnimationPlayer.SkinnableAnimation jump = new SkinnableRandomAnimationPlayer.SkinnableAnimation();
				Wire(jump, "_animation", "jump");
				Wire(idle, "_idleAnimation", "idle");
				Wire(idle, "_randomAnimations", new[] { jump });
			}
			return root;
		}

		/// <summary>The lullaby room: its background with the lamp hung on the "lamp" slot (the lamp's collider fills the
		/// view; two songs, its on/off animations and sound, its light), the camera (the sky's colour by day and by night) and the back button.</summary>
		static GameObject Lullaby(string name)
		{
			GameObject root = SceneRoot(name, "Back", "Lamp", "Song1", "Song2");
			GameObject lamp = Player.NewPrefab("LampLullaby");
			lamp.AddComponent<SkeletonAnimation>();
			lamp.AddComponent<BoxCollider>().size = new Vector3(1e6f, 1e6f, 1f);
			SkinnableLullabyPlayer player = lamp.AddComponent<SkinnableLullabyPlayer>();
			foreach (var (field, value) in new (string, object)[] { ("_songs", new[] { "Song1", "Song2" }), ("_lampOnAnimation", "on"), ("_lampOffAnimation", "off"), ("_lampSound", "Lamp"), ("_lightFxPrefab", Player.NewPrefab("LightFx")) })
				Wire(player, field, value);
			GameObject roomObject = Child(root, "Room");
			SkinnableLullabyController room = roomObject.AddComponent<SkinnableLullabyController>();
			SkinnableLullabyController.LullabyObject lampSlot = new SkinnableLullabyController.LullabyObject();
			Wire(lampSlot, "_slotName", "lamp");
			Wire(lampSlot, "_prefab", lamp);
			Camera camera = Child<Camera>(root, "Camera");
			camera.transform.localPosition = new Vector3(0f, 0f, -10f);
			foreach (var (field, value) in new (string, object)[] { ("_lullabyObjects", new[] { lampSlot }), ("_backButton", Child<BackButton>(root, "Back")), ("_background", Child<SkeletonAnimation>(roomObject, "Background")), ("_backgroundAspectRatio", 16f / 9f), ("_camera", camera), ("_lampSlot", "lamp"), ("_dayColor", DaySky[0]), ("_nightColor", NightSky[0]) })
				Wire(room, field, value);
			return root;
		}

		/// <summary>The skin selector: its title, back button, the scroll view (clipped to the screen) holding one card
		/// (open and locked Spine skins) for each skin of the scenes list, 600 units apart.</summary>
		static GameObject SkinChange(string name, ScenesList scenesList)
		{
			GameObject root = SceneRoot(name, "Back");
			SkinWagonController selector = Child<SkinWagonController>(root, "Selector");
			selector._titleLabel = Child<UILabel>(root, "Title");
			selector._backButton = Child<BackButton>(root, "Back");
			selector._scrollView = Child<UIScrollView>(root, "Cards");
			selector._scrollView.gameObject.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 1280f, 720f);
			SceneData.SkinType[] skins = scenesList.SceneData.Where(s => s.Category == SceneData.SceneCategory.World).Select(s => s.Type).Distinct().ToArray();
			selector._skinCards = skins.Select((skin, i) =>
			{
				SkinCardController card = Child<SkinCardController>(selector._scrollView.gameObject, skin.ToString());
				card.gameObject.AddComponent<SkeletonAnimation>();
				card.transform.localPosition = new Vector3(600f * i, 0f, 0f);
				card._skin = skin;
				card._wagonController = selector;
				card._spineSkinName = "open";
				card._spineSkinLockedName = "locked";
				return card;
			}).ToArray();
			return root;
		}
	}
}
