/*
 * Builds a scrolling shelf of video boxes for one character and tears it down again as the scene
 * is activated and deactivated. Activated calls ConfigureWagon, which picks the video response,
 * creates a temporary CleanupParent holding a UIGrid, spawns one box per video, and starts
 * coroutines that size the background, load the banner and fetch thumbnails. Update polls every
 * video's state each frame and handles the Escape key. Desactived stops those coroutines and
 * destroys everything under CleanupParent. The static Character and VideoList must be set before
 * activation, because InitilizeWagon reads both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syvelix.BravaVo;
using UnityEngine;
using Path = System.IO.Path;

public class WagonManager : MonoBehaviour, IDayCycleListener, ISceneLifeCycleListener {

	private const string ThumbsFolder = "Thumbs";
	
	private const string BannerFolder = "Banner";

	private const string VideoPrefix = "Thumb_";
	
	private const string CharsV3Folder = "chars_v3";
	
	private const string CharsFolder = "chars";
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Instance falls back to a scene search when it is
	/// null.
	/// </summary>
	private static WagonManager _instance;

	public Camera _camera;
	public Color _dayColor;
	public Color _nightColor;

	public VideoBoxController _videoBoxPrefab;
	public UIScrollView _scrollView;
	private Transform _cleanupParent;
	public int _shelfY = 320;
	public Transform _root;
	public Transform _hierarchy;

	private Vector3 _leftBackgroundVector;
	private Vector3 _rightBackgroundVector;
	/// <summary>
	/// Holds -1 until CreateBackground first reads the center sprite's width. Later activations
	/// then tile from that first width, not from a width already stretched by an earlier run.
	/// </summary>
	private float _originalCenterSize = -1;

	public UISprite _leftBackground;
	public UISprite _centerBackgroundSprite;
	public UISprite _rightBackground;

	private Vector3 _bannerLocationVector;
	public UITexture _bannerLocation;

	public Texture2D _tumbsMask;
	public Shader _shaderTumb;

	private String _folderName;
	private int _numberOfVideos;

	private static bool _blockDrag;
	private VideoBoxController[] _videoBoxController;

	private Vector3 _shelfFirstPositionUpVector;
	private Vector3 _shelfFirstPositionDownVector;
	public Transform _shelfFirstPositionUp;
	public Transform _shelfFirstPositionDown;

	public float _distanceBetweenVideoBoxes;
	
	/// <summary>
	/// Read by InitilizeWagon, GetBanner, UpdateBadges, UpdateVideoStates and PlayVideo, so it must
	/// be non-null before Activated runs.
	/// </summary>
	private static CharacterData _character;

	/// <summary>
	/// When non-null, the wagon shows a filtered copy of the character's videos, and GoBack returns
	/// to the video group scene instead of the world.
	/// </summary>
	private static string[] _videoList;

	public BackButton _backButton;
	public WagonDragBehaviour _dragBehaviour;

	private float _videoBoxSizeX; 
	private VideoResponse _response;
	private bool _androidBackPressed;

	public static bool BlockDrag
	{
		get { return _blockDrag; }
		set { _blockDrag = value; }
	}
	
	public static CharacterData Character
	{
		get { return _character; }
		set { _character = value; }
	}
	
	public static string[] VideoList
	{
		get { return _videoList; }
		set { _videoList = value; }
	}

	/// <summary>
	/// Lazily searches the scene when Awake has not run yet or OnDestroy has cleared the field. It
	/// logs a warning and returns null if no WagonManager exists.
	/// </summary>
	public static WagonManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (WagonManager) FindObjectOfType(typeof(WagonManager));
				if (_instance == null)
				{
					Debug.LogWarning("WagonManager: Something is realy wrong here!");
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Resets the Escape guard so Update can call GoBack again, and lowers the background music to
	/// 0.1. GoBack raises it back to 1 on the world path.
	/// </summary>
	public void Activated(bool reuse, string lastSceneName)
	{
		_androidBackPressed = false;
		
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.DecreaseBackgroundVolumeWithFade(0.1f);
		}
		_androidBackPressed = false;
		ConfigureWagon();
	}
	
	public void Desactived()
	{ 
		CleanupWagon();
	}

	/// <summary>
	/// Builds the Thumbs and Banner folders, including the chars_v3 banner subfolder, and one
	/// Thumbs subfolder per character id from the character response.
	/// </summary>
	public static void CreateDirectories()
	{
		Directory.CreateDirectory(Application.persistentDataPath + "/" + ThumbsFolder);
		Directory.CreateDirectory(Application.persistentDataPath + "/" + BannerFolder);
		Directory.CreateDirectory(Application.persistentDataPath + "/" + BannerFolder + "/" + CharsV3Folder + "/");
		
		foreach (CharacterData characterData in WagonCharacterDataProvider.Instance.CharacterResponse.data.characters)
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/" + ThumbsFolder + "/" + characterData.id);
		}
	}
	
	public void Destroyed()
	{
		
	}

	void Awake()
	{
		_instance = this;

		SceneManager.RegisterLifeCycleListener(gameObject, this);
	}

	/// <summary>
	/// StopAllCoroutines runs first so pending thumbnail and banner callbacks cannot touch boxes
	/// that are about to be destroyed.
	/// </summary>
	private void CleanupWagon()
	{
		StopAllCoroutines();
		_dragBehaviour.DisableDrag();
				
		if (_videoBoxController.Length > 0)
		{
			foreach (var videoBox in _videoBoxController)
			{
				if (videoBox.PlayVideo != null)
				{
					videoBox.PlayVideo -=  PlayVideo;
				}
			}
		}

		_videoBoxController = null;
		_numberOfVideos = 0;
		_videoBoxSizeX = 0;

		// Destroy is deferred until the end of the frame, so the UIGrid is still reachable on the
		// next line.
		Destroy(_cleanupParent.gameObject);

		_cleanupParent.GetComponent<UIGrid>().Reposition();

		// Only a Texture2D created by GetBanner is destroyed here. The banner object stays hidden
		// until the next successful download.
		Texture2D banner = _bannerLocation.mainTexture as Texture2D;
		if (banner != null)
		{
			_bannerLocation.mainTexture = null;
			Destroy(banner);
			_bannerLocation.gameObject.SetActive(false);
		}

		Resources.UnloadUnusedAssets();
	}

	private void ConfigureWagon()
	{
		InitilizeWagon();
		StartCoroutine(CreateBackground());

		StartCoroutine(GetBanner());
		
		CreateVideoBoxes();
		
		UpdateBadges();
		UpdateVideoStates();
		
		StartCoroutine(CreateVideoThumbs());
		
		_backButton.TouchNotification -= GoBack;
		_backButton.TouchNotification += GoBack;
		ShowInformationPopup();
		
	}

	/// <summary>
	/// Because an array Length is never negative, the filtered branch runs whenever VideoList is
	/// non-null. DeepCopy keeps FilterVideos from changing the provider's shared response.
	/// </summary>
	private void InitilizeWagon()
	{
		if (_videoList != null && _videoList.Length >= 0)
		{
			VideoResponse filteredResponse = new VideoResponse();
			filteredResponse.DeepCopy(WagonVideoDataProvider.Instance.GetVideoResponseById(_character.id));
			filteredResponse.data.FilterVideos(_videoList);
			
			_response = filteredResponse;
		}
		else
		{
			_response = WagonVideoDataProvider.Instance.GetVideoResponseById(_character.id);
		}
		
		// Every video box is parented here, so destroying this one object in CleanupWagon removes
		// the whole shelf.
		_cleanupParent = new GameObject().transform;
		_cleanupParent.transform.localPosition += new Vector3(0, _shelfY, 0);
		
		_cleanupParent.SetParentAndCopyTransform(_hierarchy);
		_cleanupParent.name = "CleanupParent";
		_cleanupParent.gameObject.AddComponent<UIGrid>();
		
		_numberOfVideos = _response.data.videos.Length;
		_videoBoxController = new VideoBoxController[_numberOfVideos];

		_videoBoxSizeX = _videoBoxPrefab.GetSize().x;

		// The folder name is the character id with its spaces removed. It names the thumbnail
		// folder and the origin passed for locked videos.
		_folderName = _character.id.Replace(" ", String.Empty);
	}

	private IEnumerator CreateBackground()
	{
		// Waits one frame before the widths are read.
		yield return null; // needed to apply portability constraints
		
		if(_originalCenterSize < 0)
		{
			_originalCenterSize = _centerBackgroundSprite.width;
		}
				
		float headLength = _leftBackground.width;
		float tailLength = _rightBackground.width;
		
		// Two rows share the length, so the column count is ceil(n/2). Example: box 200, gap 50, 5
		// videos and a tail of 100 give 250*3-50 = 700.
		float totalVideoBoxLength = (_videoBoxSizeX + _distanceBetweenVideoBoxes)*(Mathf.CeilToInt(_numberOfVideos/2f)) - tailLength/2f;
		
		float aspectRatio = PortabilityConstraints.AspectRatio();
		
		// Example: a maximum height of 768 at aspect 1.5 gives a screen width of 1152. With a head
		// and tail of 100 each, that leaves 952 of empty space.
		float screenSize = _root.GetComponent<UIRoot>().maximumHeight*aspectRatio;
		
		float emptySpace = screenSize - (headLength + tailLength);
		
		float centerLength = Mathf.Max(totalVideoBoxLength, emptySpace); 
		// With the example values, center = max(700, 952) = 952. An original width of 400 then
		// gives ceil(2.38) = 3 tiles, so the width becomes 1200. At least one tile is always used.
		float numberOfTiles = Mathf.Max(1, Mathf.CeilToInt(centerLength/_originalCenterSize));

		_centerBackgroundSprite.width = (int) _originalCenterSize * (int) numberOfTiles;

		yield return null;
		
		_scrollView.ResetPosition();
		_scrollView.panel.Refresh();
		// Adding and then subtracting 1 leaves the width unchanged, but passes through the width
		// setter twice after the resize.
		_rightBackground.width += 1;
		_rightBackground.width -= 1;
		// Dragging is enabled only after the background has its final size and the scroll view has
		// been reset.
		_dragBehaviour.EnableDrag();
	}
	
	//Creates the video boxes from the prefab
	private void CreateVideoBoxes()
	{
		// Even loop indices go to the first row, named from 0 upward. Odd indices are named from
		// ceil(n/2) upward. Example with 5 videos: the names are 0, 3, 1, 4, 2, so after the grid
		// sorts by name, indices 0, 2 and 4 form the first line and 1 and 3 the second.
		int index = 0;
		
		int down = Mathf.CeilToInt(_numberOfVideos/2f);
		int up =  0;
		for (int i = 0; i < _numberOfVideos; i++)
		{
			bool goDown = false;
			GameObject instance = Instantiate(_videoBoxPrefab.gameObject) as GameObject;
			if (i % 2 > 0)
			{
				goDown = true;
			}

			index = goDown ? down : up;

			instance.name = VideoPrefix + (index);

			instance.transform.SetParentAndCopyTransform(_cleanupParent);
			_videoBoxController[i] = instance.GetComponent<VideoBoxController>();
			
			_videoBoxController[i].PlayVideo += PlayVideo;
			// VideoIndex is the position in _response.data.videos that PlayVideo later receives,
			// whatever name the box has.
			_videoBoxController[i].VideoIndex = i;
			_videoBoxController[i].Unavailable();

			if (goDown)
			{
				down++;
			}
			else
			{
				up++;
			}
		}

		var grid = _cleanupParent.GetComponent<UIGrid>();
		// maxPerLine is ceil(n/2), which matches the naming split above. For example, 5 videos
		// give 3 per line.
		if (_numberOfVideos % 2 > 0)
		{
			grid.maxPerLine = _numberOfVideos / 2 + 1;
		}
		else
		{
			grid.maxPerLine = _numberOfVideos / 2;
		}
		
		// Box 0 sets the cell size, so this needs at least one video. With zero videos, index 0 is
		// out of range.
		grid.cellWidth = _videoBoxController[0].Thumb.GetComponent<UISprite>().width + _distanceBetweenVideoBoxes;
		grid.cellHeight = _videoBoxController[0].Thumb.GetComponent<UISprite>().height + 100;
		
		StartCoroutine(RepositionGrid(grid));

	}
	
	/// <summary>
	/// Waits a frame before sorting and repositioning the newly instantiated boxes with
	/// CompareVideoGrid.
	/// </summary>
	private IEnumerator RepositionGrid(UIGrid grid)
	{
		yield return null;
		grid.repositionNow = true;
		grid.sorting = UIGrid.Sorting.Custom;
		grid.onCustomSort = CompareVideoGrid;
		grid.Reposition();
	}
	
	/// <summary>
	/// Compares the numbers after the prefix, so Thumb_10 sorts after Thumb_2. int.Parse throws if
	/// any grid child's name is not the prefix followed by digits.
	/// </summary>
	public int CompareVideoGrid(Transform left, Transform right)
	{
		var leftIndex = int.Parse(left.name.Replace(VideoPrefix, string.Empty));
		var rightIndex = int.Parse(right.name.Replace(VideoPrefix, string.Empty));
		
		return leftIndex > rightIndex ? 1 : (rightIndex != leftIndex ? -1 :0);
	}

	public void UpdateBadges()
	{
		for (int i = 0; i < _numberOfVideos; i++)
		{
			VideoData videoData = _response.data.videos[i];
			bool isVideoAvailable = VideoManager.Instance.IsVideoAvailable(videoData);
 		
			VideoBadgeInfo.BadgeState badgeState =
					VideoManager.Instance.GetVideoBadgeStateById(_character.id, videoData.id);

			// A Ready badge is shown only for a video the user can access; otherwise the badge is
			// cleared. Badge states not listed leave the box as it is.
			switch(badgeState)
			{
				case VideoBadgeInfo.BadgeState.New:
					_videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.New);
					break;
				
				case VideoBadgeInfo.BadgeState.Ready:
					if (isVideoAvailable)
					{
						_videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.Ready);
					}
					else
					{
						_videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.None);
					}
					break;
				case VideoBadgeInfo.BadgeState.None:
					_videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.None);
					break;
			}
		}
	}

	/// <summary>
	/// Called every frame from Update, so download progress and connectivity changes show up
	/// without any separate notification.
	/// </summary>
	public void UpdateVideoStates()
	{
		for (int i = 0; i < _numberOfVideos; i++)
		{
			VideoData videoData = _response.data.videos[i];
			bool isVideoAvailable = VideoManager.Instance.IsVideoAvailable(videoData);
			bool isStreamingAvailable = VideoManager.Instance.IsVideoAvailableForStream(videoData);

			VideoManager.VideoState videoState = VideoManager.Instance.GetVideoStateById(_character.id, videoData.id);

			switch(videoState)
			{	
				case VideoManager.VideoState.Downloaded:
					if (isVideoAvailable)
					{
						_videoBoxController[i].ReadyToPlay();
					}
					else
					{
						_videoBoxController[i].Locked();
					}
					break;

				case VideoManager.VideoState.Downloading:
					float percent = VideoManager.Instance.GetVideoDownloadProgress(_character.id, videoData);
					_videoBoxController[i].Downloading();
					_videoBoxController[i].SetProgress(percent);
					break;
				
				// Order matters: locked first, then download-only, then streaming. The network
				// test groups as (mobile data without Download3G) or (no connection). Otherwise
				// the video is treated as streamable now.
				default:
					if (!isVideoAvailable)
					{
						_videoBoxController[i].Locked();
					}
					else if (!VideoManager.Instance.StreamVideos || isStreamingAvailable == false)
					{
						_videoBoxController[i].ReadyToDownload();
					}
					else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
							 && !VideoManager.Instance.Download3G ||
							Application.internetReachability == NetworkReachability.NotReachable)
					{
						_videoBoxController[i].ReadyToStreamWithNoInternet();
					}
					else
					{
						_videoBoxController[i].ReadyToPlay();
					}
					break;
			}
		}
	}

	private void ShowInformationPopup()
	{
		if (!String.IsNullOrEmpty(_response.message))
		{
			WindowsManager.Instance.ShowInformationPopup(_response.message, 10);
		}
	}
	
	/// <summary>
	/// Ignored while any video is playing. An accessible video that is not already downloading
	/// switches its box to Downloading and is handed to PlayOrDownloadVideo. One that is already
	/// downloading only plays a sound. A locked video goes to the locked-video flow, tagged with
	/// the wagon origin and folder name.
	/// </summary>
	private void PlayVideo(int index)
	{
		if (!VideoManager.playingVideo)
		{
			VideoData videoData = _response.data.videos[index];
		
			VideoManager.VideoState videoState = VideoManager.Instance.GetVideoStateById(_character.id, videoData.id);		

			if(VideoManager.Instance.IsVideoAvailable(videoData)) 
			{ // Play Video
				if (videoState != VideoManager.VideoState.Downloading)
				{
					_videoBoxController[index].Downloading();
					VideoManager.Instance.PlayOrDownloadVideo(_response.data, index);
				}
				else
				{
					AudioManager.Instance.PlayIfUnique("LupiSpeak03");
				}
			}
			else
			{
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.Play("Select", false);
				}

				SubscriptionUtils.SetOrigin(SubscriptionUtils.OriginType.Wagon, _folderName);
				ScenarioManager.Instance.HandleOnClickLockedVideo(_folderName);
			}
		}	
	}

	private void Update()
	{
		UpdateVideoStates();

		// The back action runs only when no window is stacked. _androidBackPressed keeps it from
		// firing twice before the scene changes, and Activated resets it.
		if (Input.GetKeyUp(KeyCode.Escape) && WindowsManager.Instance.GetStackSize() == 0 && !_androidBackPressed)
		{
			_androidBackPressed = true;
			GoBack();
		}
	}

	#region Video Thumbnail handling

	private IEnumerator CreateVideoThumbs()
	{	
		Vector3 firstVideoPositionUp = _shelfFirstPositionUp.transform.localPosition;
		Vector3 firstVideoPositionDown = _shelfFirstPositionDown.transform.localPosition;
		Vector3 scale = _shelfFirstPositionUp.localScale;
		
		for (int i = 0; i < _numberOfVideos; i++)
		{
			var up = (i % 2 == 1);
			var lineIndex = i / 2;
			Vector3 videoPosition = up ? firstVideoPositionUp : firstVideoPositionDown;
			float xOffset = lineIndex*(_videoBoxController[i].Size.x + _distanceBetweenVideoBoxes)*scale.x;
			videoPosition.x += xOffset;
			
			_videoBoxController[i].transform.localPosition = videoPosition; 
		}
		
		yield return StartCoroutine(GetImages());

	}
	
	private IEnumerator GetImages()
	{
		yield return StartCoroutine(GetThumbs());
	}
	
	private string GetThumbFolder()
	{
		return Application.persistentDataPath + "/" + ThumbsFolder + "/" + _folderName + "/";
	}
	
	private string GetBannerFolder()
	{
		string bannerLoc = Application.persistentDataPath + "/" + BannerFolder + "/";
		if(SkinManager.Instance.UseBannerV3())
		{
			bannerLoc += CharsV3Folder + "/";
		}
		return bannerLoc;
	}
	

	/// <summary>
	/// Thumbnails load strictly in order, one coroutine at a time. Because each one waits until its
	/// own box is visible, a box scrolled into view waits until every earlier box has appeared.
	/// </summary>
	private IEnumerator GetThumbs()
	{
		for ( int i = 0; i < _numberOfVideos; i++)
		{
			yield return StartCoroutine(GetThumb(i, _response.data.videos));
		}
		yield return null ;
	}

	/// <summary>
	/// Returns true only when all four world corners of the thumb sprite are passed to the panel's
	/// visibility test and it reports them visible.
	/// </summary>
	private bool VideoBoxIsVisible(int index, UIPanel panel)
	{
		if (_videoBoxController[index] != null)
		{
			var thumb = _videoBoxController[index].Thumb.GetComponent<UISprite>();
			var corners = thumb.worldCorners;
			return panel.IsVisible(corners[0], corners[1], corners[2], corners[3]);
		}

		return false;
	}
	
	private IEnumerator GetThumb(int index, VideoData[] videos)
	{
		while (!VideoBoxIsVisible(index, _scrollView.panel))
		{
			yield return null;
		}

		// The local cache file is the thumbnail folder plus the last segment of the URL's path, so
		// two URLs ending in the same file name share one cache file.
		String imageUrl = videos[index].imageUrl;
		var uri = new Uri(imageUrl);
		String filePath = GetThumbFolder() + Path.GetFileName(uri.LocalPath);
		// The 1x1 texture is a placeholder that DownloadImage fills. On success it is handed to
		// the box as a masked preview; on failure it is destroyed so it does not leak.
		Texture2D thumbImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		yield return StartCoroutine(DownloadManager.Instance.DownloadImage(filePath, imageUrl, 
			                                                           thumbImage,
			                                                           ()=>{ _videoBoxController[index].SetPreview(_shaderTumb, thumbImage, _tumbsMask); },
			                                                           ()=>{ Destroy(thumbImage); }, true));
	}

	#endregion


	#region Banner Stuff

	private IEnumerator GetBanner()
	{
		
		//HACK: Change Banner Location to V3 folder. Temporary solution until backend supports for new response
		string imageUrl = _character.bannerImageUrl;
		// With V3 banners, the chars segment of the URL path is switched to chars_v3, matching the
		// chars_v3 folder that GetBannerFolder adds.
		if(SkinManager.Instance.UseBannerV3())
		{
			imageUrl = imageUrl.Replace("/" + CharsFolder + "/", "/" + CharsV3Folder + "/");
		}

		var uri = new System.Uri(imageUrl);
		string filePath = GetBannerFolder() + Path.GetFileName(uri.LocalPath);
		// Hidden before the download, the banner object is shown again only by the success
		// callback. On failure the texture is destroyed and the banner stays hidden.
		Texture2D banner = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		
		//Disable banner before file downlaod/load to hide previous
		_bannerLocation.gameObject.SetActive(false);
		
		yield return StartCoroutine(DownloadManager.Instance.DownloadImage(filePath, imageUrl,
			                                                           banner,
			                                                           () =>
			                                                           {
			                                                           	_bannerLocation.mainTexture = banner;
			                                                           	_bannerLocation.gameObject.SetActive(true);
			                                                           },
			                                                           () =>
			                                                           {
				                                                           // onFail
				                                                           Destroy(banner);
			                                                           }, true));
	}
	
	#endregion


	private void GoBack()
	{
		// With a video list set, this returns to the video group wagon. Otherwise it returns to
		// the world and restores the music volume that Activated lowered.
		if (_videoList != null && _videoList.Length >= 0)
		{
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.Play("Back", false);
			}
			SceneManager.Instance.LoadScene(SceneData.SceneCategory.VideoGroupWagon, true);
		}
		else
		{
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.Play("Back", false);
				AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1f);
			}
			SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
		}
	}
	
	void OnDestroy()
	{	
		// Clearing the static field makes Instance search the scene again, instead of returning a
		// destroyed object.
		_instance = null;
		_backButton.TouchNotification -= GoBack;
		StopAllCoroutines();
	}
	
	//Register to wolrd day cycle events for changing background.
	private void OnEnable()
	{
		// Registration is tied to the enabled state, so day and night changes and badge updates
		// arrive only while the object is active.
		DayCycleManager.RegisterWorldTimeListener(this);
		BadgeManager.notifyUpdateWagonFlag += UpdateBadges;
	}

	private void OnDisable()
	{
		DayCycleManager.UnregisterWorldTimeListener(this);
		BadgeManager.notifyUpdateWagonFlag -= UpdateBadges;
	}
	
	/// <summary>
	/// Only the camera background color changes. The wagon sprites are not touched.
	/// </summary>
	public void HandleNight()
	{
		_camera.backgroundColor = _nightColor;
	}
    	
	public void HandleDay()
	{
		_camera.backgroundColor = _dayColor;
	}
}
