/*
 * Builds and tears down the group-selection shelf for the current character. On activation,
 * ConfigureWagon copies the character's groups into per-group filtered video responses and creates
 * one box per group under a grid parent. It then sets badges, sizes the tiled background, and
 * starts coroutines that lay out the boxes and download banner thumbnails as each box scrolls into
 * view. Tapping a ready group stores its id and video list on WagonManager and loads the
 * video-chest scene, while the back button or Escape loads the world scene. Deactivation stops
 * coroutines, unhooks box events and destroys the created objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;
using Syvelix.BravaVo;

public class WagonGroupManager : MonoBehaviour,IDayCycleListener, ISceneLifeCycleListener
{
    #region Private Static Variables
    private const string ThumbsFolder = "GroupThumbs";
    private const string GroupPrefix = "GroupThumb_";
    private static WagonGroupManager _instance;
    private static bool _blockDrag;
    #endregion
    #region Public Variables
    public Camera _camera;
    public Color _dayColor;
    public Color _nightColor;
    public VideoGroupBoxController _videoGroupBoxPrefab;
    public UIScrollView _scrollView;

    private Transform _cleanupParent;
    public Transform _root;
    public Transform _hierarchy;

    private Vector3 _leftBackgroundVector;
    private Vector3 _rightBackgroundVector;
    public UISprite _leftBackground;
    public UISprite _centerBackgroundSprite;
    public UISprite _rightBackground;

    private string _folderName;
    private int _numberOfGroups;
    #endregion
    #region Private Variables
    private VideoGroupBoxController[] _videoGroupBoxController;
    private Vector3 _shelfFirstPositionUpVector;
    private Vector3 _shelfFirstPositionDownVector;
    public Transform _shelfFirstPositionUp;
    public Transform _shelfFirstPositionDown;
    public float _distanceBetweenVideoBoxes;
    private static CharacterData _character;
    #endregion


    public static bool BlockDrag {
        get{ return _blockDrag; }
        set{ _blockDrag = value; }
    }
    /// <summary>
    /// Awake sets this and OnDestroy clears it, so the scene search below runs only while no
    /// instance has registered.
    /// </summary>
    public static WagonGroupManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = (WagonGroupManager)GameObject.FindObjectOfType(typeof(WagonGroupManager));
                if (_instance == null)
                    Debug.LogWarning("WagonGroupManager: Something is realy wrong here!");
            }
            return _instance;
        }
    }
    /// <summary>
    /// This must be assigned before Activated runs, because InitilizeWagon reads its id both to
    /// look up the group list and to build the thumbnail folder name.
    /// </summary>
    public static CharacterData Character
    { 
        get { return _character; }
        set { _character = value; }
    }

    public int _shelfY = 320;

    /// <summary>
    /// The value -1 means not captured yet. CreateBackground records the sprite's own width once,
    /// so later activations tile from that width rather than from the enlarged one.
    /// </summary>
    private float _originalCenterSize = -1f;
    public int _minNumberOfCenterTiles = 5;

    public BackButton _backButton;
    public WagonDragBehaviour _dragBehaviour;
    private float _videoBoxSizeX;
    private VideoGroupResponse _groupResponse;
    private List<VideoResponse> _response;

    /// <summary>
    /// Keeps a held or repeated Escape from loading the world scene more than once per activation.
    /// </summary>
    private bool _androidBackPressed;
	#region watching recommendations
	public GameObject _lastGroupPosition;
	public GameObject _lastGroupSupport;
	#endregion
	#region Public
	public void Activated(bool reuse, string lastSceneName)
	{
		// Clearing the flag re-arms Escape each time the scene becomes active. The music lowered
		// below is raised again in GoToWorld.
		_androidBackPressed = false;

		if(AudioManager.Instance != null)
		{
			AudioManager.Instance.DecreaseBackgroundVolumeWithFade(0.1f); 
		}
		_androidBackPressed = false;
        this.ConfigureWagon();
	}

    public void Desactived()
    {
        this.CleanupWagon();
    }

    /// <summary>
    /// Creates the thumbnail root and one subfolder per character id. Directory.CreateDirectory
    /// does nothing for folders that already exist, so this can be called repeatedly.
    /// </summary>
    public static void CreateDirectories()
    {
	    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/" + ThumbsFolder);
	    foreach(CharacterData charData in WagonCharacterDataProvider.Instance.CharacterResponse.data.characters)
	    {
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/" + ThumbsFolder+ "/" + charData.id);
	    }
    }

    public void Destroyed() {}
    #endregion

    #region Private

    private void Awake()
    {
        _instance = this;
        SceneManager.RegisterLifeCycleListener(this.gameObject, this);
    }

    private void CleanupWagon()
    {
        // Coroutines are stopped first so that layout and download steps no longer reach boxes
        // that are about to be destroyed.
        base.StopAllCoroutines();
        this._dragBehaviour.DisableDrag();
		if(_videoGroupBoxController.Length > 0)
		{
        	foreach(VideoGroupBoxController videoBoxControler in _videoGroupBoxController)
        	   {
                    if(videoBoxControler.EnterGroup != null)
                    {
						videoBoxControler.EnterGroup -= EnterGroup;
                    }
        	   }
			// The last box is parented under _lastGroupPosition rather than _cleanupParent, so
			// destroying the parent below would not remove it; it has to be destroyed here.
			if(_videoGroupBoxController[_numberOfGroups-1] != null)
			{
				Destroy(_videoGroupBoxController[_numberOfGroups-1].gameObject);
			}
		}
        Destroy(this._cleanupParent.gameObject);
		this._cleanupParent.GetComponent<UIGrid>().Reposition();
		_videoGroupBoxController = null;
		_numberOfGroups = 0;
		_videoBoxSizeX = 0f;
		Resources.UnloadUnusedAssets();
    }

    private  void ConfigureWagon()
    {
        // InitilizeWagon must come first because it sets _numberOfGroups, the controller array and
        // _response. CreateGroupBoxes fills the array before UpdateGroupStates and
        // CreateVideoThumbs read it.
        this.InitilizeWagon();
        StartCoroutine(CreateBackground());
		this.CreateGroupBoxes();
        this.UpdateGroupStates();
        StartCoroutine(CreateVideoThumbs());
        // Removing the handler before adding it keeps exactly one subscription across repeated
        // activations.
        this._backButton.TouchNotification -= this.GoToWorld;
        this._backButton.TouchNotification += this.GoToWorld;
    }

    private void InitilizeWagon()
    {
		this._groupResponse = WagonVideoDataProvider.Instance.VideoGroupResponses[_character.id];
        this._response = new List<VideoResponse>();
        
        this._cleanupParent = new GameObject().transform;

		this._cleanupParent.transform.localPosition += new Vector3(-200.0f, this._shelfY);
        this._cleanupParent.SetParentAndCopyTransform(this._hierarchy);
        
        this._cleanupParent.name = "CleanupParent";
        this._cleanupParent.gameObject.AddComponent<UIGrid>();
        this._numberOfGroups = this._groupResponse.groups.Length;
        this._videoGroupBoxController = new VideoGroupBoxController[this._numberOfGroups];
        this._videoBoxSizeX = this._videoGroupBoxPrefab.GetSize().x;
        
        this._folderName = _character.id.Replace(" ", string.Empty);
        
        // Builds one response per group, index-aligned with groups and boxes. EnterGroup and
        // UpdateGroupStates index _response by the group index.
        for (int i = 0; i < this._numberOfGroups; i++)
		{
	        VideoResponse filteredResponse = new VideoResponse();
			VideoResponse response = WagonVideoDataProvider.Instance.GetVideoResponseById(this._groupResponse.groups[i].id);
		    if(response != null)
			{
				filteredResponse.DeepCopy(response);
				filteredResponse.data.FilterVideos(this._groupResponse.groups[i].videoList);
			}	
		    else
		    {
			    // The entry is still added with null data so that later indices stay aligned.
			    filteredResponse.data = null;
		    }

	        this._response.Add(filteredResponse);
		}
    }

	private  IEnumerator CreateBackground()
    {
        yield return null;
        
        if (_originalCenterSize < 0)
        {
            _originalCenterSize = _centerBackgroundSprite.width;
		}
		// For an odd count the last group is dropped; for an even count the last two are. For
		// example, 5 groups gives 5-(2-1)=4, and 6 groups gives 6-2=4.
		int numberOfStackGroups = this._numberOfGroups - (2 - this._numberOfGroups % 2);

		float headLength = _leftBackground.width;
		float tailLength = _rightBackground.width;
		float groupBoxesLength = ((_videoBoxSizeX + _distanceBetweenVideoBoxes)*(numberOfStackGroups/2+1)) + 1024 - tailLength; 
		float aspectRatio = PortabilityConstraints.AspectRatio();
		float screenSize = this._root.GetComponent<UIRoot>().maximumHeight*aspectRatio;
		float emptySpace = screenSize - (headLength + tailLength);
		float centerLength = Mathf.Max(groupBoxesLength, emptySpace);
		
		// The result is at least one tile. For example, with an original width of 512 and a center
		// length of 1500, ceil(2.93)=3 tiles, so the width becomes 1536.
		float numberOfTiles = Math.Max(1, Mathf.Ceil((centerLength)/this._originalCenterSize));
		this._centerBackgroundSprite.width = (int)(this._originalCenterSize*((int)numberOfTiles));
        // A second frame is waited before the scroll view is reset. Drag is enabled only after the
        // background has been resized.
        yield return null;

		this._scrollView.ResetPosition();
		this._scrollView.panel.Refresh ();
		
		this._rightBackground.width += 1;
		this._rightBackground.width -= 1;
		this._dragBehaviour.EnableDrag();
	}

    private void CreateGroupBoxes()
    {
		// Boxes 0 to n-2 alternate between two name counters: even i uses the right counter
		// starting at 0, odd i uses the left counter starting at ceil(n/2). With n=5 the names are
		// _0, _3, _1 and _4, and CompareGroupGrid sorts them into rows of maxPerLine.
		int initialLeftPosRight = 0;
		int initialLeftPosLeft = Mathf.CeilToInt(_numberOfGroups/2f);
		int lastLeftPos;
		for (int i = 0; i < this._numberOfGroups - 1; i++)
		{
			bool lineup = false;
			GameObject boxObject = Instantiate(this._videoGroupBoxPrefab.gameObject) as GameObject;
			if(i%2 > 0)
			{
		    	lineup = true;
			}
			int position = (lineup) ? initialLeftPosLeft : initialLeftPosRight;
			// This runs when the box before the last one has an even index. With n=4, the
			// placeholder takes _1 and box 2 is named _4, so the grid order is _0, _1, _2, _4.
			if((i == this._numberOfGroups-2) && !lineup)
			{
				GameObject placeholder = new GameObject();
				placeholder.name = GroupPrefix + position;
				placeholder.transform.SetParentAndCopyTransform(_cleanupParent);
				boxObject.name = GroupPrefix + (initialLeftPosLeft+1);
			}
			else
			{
				boxObject.name = GroupPrefix + position;
			}
			
			boxObject.transform.SetParentAndCopyTransform(this._cleanupParent);
			
			this._videoGroupBoxController[i] = boxObject.GetComponent<VideoGroupBoxController>();
			this._videoGroupBoxController[i].EnterGroup += EnterGroup;
			this._videoGroupBoxController[i].VideoIndex = i;
			if (lineup)
			{
				initialLeftPosLeft += 1;
			}
			else
			{
				initialLeftPosRight += 1;
			}
		}
		lastLeftPos = this._numberOfGroups-1;
		GameObject lastBoxObject = Instantiate(this._videoGroupBoxPrefab.gameObject) as GameObject;
		lastBoxObject.name = GroupPrefix + (lastLeftPos + 1);
		lastBoxObject.transform.SetParentAndCopyTransform(_lastGroupPosition.transform);
		this._videoGroupBoxController[lastLeftPos] = lastBoxObject.GetComponent<VideoGroupBoxController>();
		this._videoGroupBoxController[lastLeftPos].EnterGroup += EnterGroup;
		this._videoGroupBoxController[lastLeftPos].VideoIndex = this._numberOfGroups-1;

        UIGrid grid = this._cleanupParent.GetComponent<UIGrid>();
		// For example, lastLeftPos 4 gives 2 per line, and lastLeftPos 3 gives 3/2+1=2.
		if(lastLeftPos%2 > 0)
		{
			grid.maxPerLine = lastLeftPos/2 + 1;
		}
		else
		{
			grid.maxPerLine = lastLeftPos/2 ;
		}

        grid.cellWidth = _videoGroupBoxController[0].Thumb.GetComponent<UISprite>().width + this._distanceBetweenVideoBoxes;
		grid.cellHeight = _videoGroupBoxController[0].Thumb.GetComponent<UISprite>().height - 5f;
		
        StartCoroutine(RepositionGrid(grid));
    }

    private IEnumerator RepositionGrid(UIGrid grid)
    {
		// The one-frame wait means this runs after CreateVideoThumbs has already set each box's
		// localPosition.
		yield return null;
		grid.repositionNow = true;
        grid.sorting = UIGrid.Sorting.Custom;
        grid.onCustomSort = CompareGroupGrid;
        grid.Reposition();

        int lastGroupBoxIndex = _numberOfGroups - 1;
		for (int i = 0; i < lastGroupBoxIndex; i++)
		{
            _videoGroupBoxController[i].AddOffset();
	    }

        // The last box sits at its own anchor's origin. The support is then placed one cell to the
        // right of the box before it.
        _videoGroupBoxController[lastGroupBoxIndex].gameObject.transform.localPosition = Vector3.zero;

        if (lastGroupBoxIndex > 0)
		{
			Vector3 supportPosition = _lastGroupSupport.transform.localPosition;
			supportPosition.x = _videoGroupBoxController[lastGroupBoxIndex-1].transform.localPosition.x + grid.cellWidth;
			_lastGroupSupport.transform.localPosition = supportPosition;
		}
    }

    public int CompareGroupGrid(Transform left, Transform right)
    {
         // Every grid child, placeholders included, must be named GroupPrefix followed by an
         // integer, or int.Parse throws. Comparing numbers puts _3 before _10, which string order
         // would not.
         int leftIndex = int.Parse(left.name.Replace(GroupPrefix, string.Empty));
         int rightIndex = int.Parse(right.name.Replace(GroupPrefix, string.Empty)) ;
                                       
		 if(leftIndex > rightIndex)
		 {
		 	return 1;
		 }
		 if(rightIndex == leftIndex)
		 {
		 	return 0;
		 }
		 return -1;
    }

    public void UpdateGroupStates()
    {
        // After cleanup, or before any activation, _numberOfGroups is 0, so the badge-update event
        // triggers no work.
        for (int i = 0; i < this._numberOfGroups; i++)
        {
            var videoResponse = this._response[i];
            GroupBadgeInfo.BadgeState state = VideoManager.Instance.GetGroupBadgeState(videoResponse);
            this._videoGroupBoxController[i].SetBadge(state);
        }
    }

	private void EnterGroup(int index)
	{
		// The index comes from the box's VideoIndex. Groups without data or that are not yet ready
		// only play a sound.
		if (this._response != null && this._response[index] != null && this._response[index].isReady())
		{			
			CharacterData data = new CharacterData();
			data.id = _groupResponse.groups[index].id;
			data.bannerImageUrl = _groupResponse.groups[index].bannerImageUrl;
			
			WagonManager.Character = data;
			WagonManager.VideoList = this._groupResponse.groups[index].videoList;
			SceneManager.Instance.LoadScene(SceneData.SceneCategory.VideoChest, true);
		}
		else
		{
			AudioManager.Instance.PlayIfDifferent("LupiSpeak07");
		}
	}


	private void Update()
	{
		// Escape, which is Android's back key, is honoured only when no window is stacked.
		if( Input.GetKeyUp( KeyCode.Escape ) && WindowsManager.Instance.GetStackSize() == 0 && !_androidBackPressed)
		{
			_androidBackPressed = true;
			this.GoToWorld();
		}
	}

	private IEnumerator CreateVideoThumbs()
	{
        Vector3 firstVideoPositionUp = _shelfFirstPositionUp.transform.localPosition;
        Vector3 firstVideoPositionDown = _shelfFirstPositionDown.transform.localPosition;

		Vector3 scale = this._shelfFirstPositionUp.localScale;
        for(int i = 0; i < _numberOfGroups; i++)
        {
            // Even indices go on the lower row and odd indices on the upper row, with column i/2.
            // For example, i=3 goes up at column 1, shifted by (Size.x + spacing) × scale.x.
            bool up = i % 2 == 1;
            int lineIndex = i / 2;
            Vector3 videoPosition = (!up) ? firstVideoPositionDown : firstVideoPositionUp;
            float xOffset = lineIndex * (_videoGroupBoxController[i].Size.x + _distanceBetweenVideoBoxes)*scale.x;
            videoPosition.x += xOffset;

            this._videoGroupBoxController[i].transform.localPosition = videoPosition;
		}

		yield return StartCoroutine(GetImages());
	}

    private IEnumerator GetImages()
    {
        yield return StartCoroutine(GetThumbs());
    }

	private string GetThumbFolder()
	{
		return Application.persistentDataPath + "/" + ThumbsFolder + "/" + this._folderName + "/";
	}

	private IEnumerator GetThumbs()
	{
		// The thumbnails load in order, and each one waits for its box to become visible. A box is
		// therefore fetched only after every earlier box has been seen.
		for (int i = 0; i < this._numberOfGroups; i++)
		{
			yield return StartCoroutine(GetThumb(i, this._groupResponse.groups));
		}
		yield return null;
	}

	private bool VideoBoxIsVisible(int index, UIPanel panel)
	{
        if (this._videoGroupBoxController[index] != null)
        {
            UISprite sprite = this._videoGroupBoxController[index].Thumb.GetComponent<UISprite>();
			Vector3[] boxCorners = sprite.worldCorners;
			return panel.IsVisible(boxCorners[0], boxCorners[1], boxCorners[2], boxCorners[3]);
		}
		return false;
	}

	private  IEnumerator GetThumb(int index, VideoGroupResponse.VideoGroup[] groups)
	{
		while (!this.VideoBoxIsVisible (index, this._scrollView.panel))
		{
			yield return null;
		}
        // The URL must be absolute or new Uri throws. The cached file takes the last segment of
        // the URL path, so a path ending /banner.png is saved as folder + banner.png.
        string imageUrl = groups[index].bannerImageUrl;
        Uri imageUri = new Uri(imageUrl);

		string filePath = GetThumbFolder() + Path.GetFileName(imageUri.LocalPath);

        // DownloadManager fills this 1×1 texture. The first callback hands it to the box and the
        // second destroys it.
        Texture2D bannerImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		yield return StartCoroutine(DownloadManager.Instance.DownloadImage(filePath, imageUrl, bannerImage, () =>
		{
            this._videoGroupBoxController[index].SetPreview(bannerImage);
		}, () =>
        {
            UnityEngine.Object.Destroy(bannerImage);
        }, true));
    }

	private void GoToWorld()
	{
		
		if(AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("Back", false);
			// Restores the background volume that Activated lowered to 0.1.
			AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1); 
		}
		
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
    }

    private void OnDestroy()
    {
        // Clears the singleton and unhooks the back button, so a destroyed manager receives no
        // more touches.
        _instance = null;
		this._backButton.TouchNotification -= this.GoToWorld;

		base.StopAllCoroutines();
    }

	private void OnEnable()
	{
		// This registration and the one in OnDisable are paired, so the listeners follow the
		// object's enabled state.
		DayCycleManager.RegisterWorldTimeListener(this);
		
		BadgeManager.notifyUpdateWagonFlag += UpdateGroupStates;
	}
	
	private void OnDisable()
	{
		DayCycleManager.UnregisterWorldTimeListener(this);

		BadgeManager.notifyUpdateWagonFlag -= UpdateGroupStates;
	}

	/// <summary>
	/// Called as an IDayCycleListener; only the camera's background color changes.
	/// </summary>
	public void HandleNight()
	{
		_camera.backgroundColor = _nightColor;
	}
	
	public void HandleDay()
	{
		_camera.backgroundColor = _dayColor;
	}

    #endregion
}
