/*
 * Drives a video wagon on the world circle. On start it polls the texture, video and bundle
 * providers and shows a spinner while anything is loading, a reload button if a load failed, or
 * the video thumbnail over a white-backed sprite once everything is ready. The resulting _status
 * decides what a click does: on error it retries the failed loads, once loaded it logs analytics
 * and hands over to the base rotation and scene load, and while loading it may only play a sound.
 * The corner flags and the "new" badge follow BadgeManager's state, read on start and on enable,
 * and on each notifyUpdateWagonFlag event while enabled.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class VideoWagonController : WagonController
{
	public SpriteRenderer SpriteWithWhiteBackground;
	public SpriteRenderer FlagNewVideoAvailable;
	public SpriteRenderer FlagReadyVideoAvailable;
	public SpriteRenderer FlagReadyAndNewVideoAvailable;

	public GameObject _imageObject;
	public GameObject _reloadButtonObject;
	public GameObject _whiteBackground;
	public GameObject _spinObject;
   	public SpriteRenderer _sprite;
    /// <summary>
    /// Holds the sprite SwapSprite should hide next. It starts as _sprite and becomes
    /// SpriteWithWhiteBackground only on success.
    /// </summary>
    private SpriteRenderer _currentWagonSprite;

	public GameObject _badge;
	public UILabel _badgeLabel;

	private WagonBadgeInfo.FlagState _currentflagState = WagonBadgeInfo.FlagState.None;

	/// <summary>
	/// Set to LOADING by the first line of CheckAssetsStatus, and later to ERROR or SUCCESS;
	/// OnClick and OnEnable branch on it.
	/// </summary>
	private WagonAssetStatus _status;
	private bool _disabled = false;

    public SpriteRenderer WagonSprite { get { return _sprite; } }
    
    void Start()
    {
		base.Start();
		_currentWagonSprite = _sprite;
		_badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");
		// Unity runs the coroutine up to its first yield here, so _status is already LOADING when
		// Start returns, and the check finishes at once if nothing is loading.
		StartCoroutine(CheckAssetsStatus());
		FlagNewVideoAvailable.gameObject.SetActive (false);
		FlagReadyVideoAvailable.gameObject.SetActive (false);
		FlagReadyAndNewVideoAvailable.gameObject.SetActive (false);
		SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
    }

	void OnClick()
	{
		// Clicks are ignored while DragReleased is false, which WorldCameraController sets during
		// its zoom animations.
		if(WorldManager.DragReleased) {
			if(_status == WagonAssetStatus.ERROR) {
				CharacterData character = WagonCharacterDataProvider.Instance.GetCharacterById(WagonId);
				if(character == null)
				{
					Debug.LogError("[VideoWagonController] Unexpected error character not found");
				}
				else {
					// Only a provider in ERROR is reloaded, so a part that succeeded is not
					// fetched again; the new poll then waits on both.
					if(WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR) {
						StartCoroutine(WagonTextureDataProvider.Instance.Load(character));
					}
					if(WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR) {
						StartCoroutine(WagonVideoDataProvider.Instance.Load(character, false));
					}
					StartCoroutine(CheckAssetsStatus());
				}
				// An error click never reaches the base OnClick, so it cannot select the wagon.
				return;

			}

			// Reached in SUCCESS; the analytics flag is true for the None and ReadyAndNew flag
			// states.
			if(_status != WagonAssetStatus.LOADING) {
				
				//  Analytics
				AnalyticsManager.Instance.CurrentCharacter = _wagonId;
				AnalyticsManager.Instance.LogEvent("open_video_cart",
				                                   MixpanelTool.BuildOpenedVideoCart(_wagonPosition, _wagonId, _currentflagState == WagonBadgeInfo.FlagState.None || _currentflagState == WagonBadgeInfo.FlagState.ReadyAndNew),
				                                   MixpanelTool.FlagOptions.AllProviders);

				base.OnClick();
			} else if(!BundlesManager.Instance.IsVideoWagonBundlesChainReady())
			{
				// A click during loading plays an audio cue only while the bundle chain is not
				// ready; a click that waits on the texture or video alone does nothing.
				AudioManager.Instance.PlayIfUnique("LupiSpeak03");
			}
		}
	}

	void OnDisable() {
		// OnEnable subscribes again, so flag events reach only enabled wagons.
		BadgeManager.notifyUpdateWagonFlag -= UpdateFlag;
		_disabled = true;
	}

	void OnEnable() {
		BadgeManager.notifyUpdateWagonFlag += UpdateFlag;
		// On re-enable, a check that was still loading is restarted, because disabling the object
		// stopped its coroutines; a loaded wagon shows the white-background sprite again.
		if(_disabled && !string.IsNullOrEmpty(WagonId)) {
			if (_status == WagonAssetStatus.LOADING)
	        {
	            StartCoroutine(CheckAssetsStatus());
	        }else if (_status == WagonAssetStatus.SUCCESS){
				_sprite.gameObject.SetActive(false);
				SpriteWithWhiteBackground.gameObject.SetActive(true);
			}
		}

		_disabled = false;
		// Picks up any flag change that happened while disabled, since no events arrive then.
		SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
	}

	private void UpdateFlag() {
		SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
	}
    
    /// <summary>
    /// Polls every half second until neither provider reports LOADING for this WagonId and the
    /// video bundle chain is ready. The spinner block runs whenever the spin clip is not playing,
    /// which is the first pass and any pass after the clip has stopped. If either provider is in
    /// ERROR, that wins over success. On success the spinner and reload button are destroyed and
    /// their fields are set to null.
    /// </summary>
    public IEnumerator CheckAssetsStatus()
    {
        _status = WagonAssetStatus.LOADING;
        while (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING
            || WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING
            || !BundlesManager.Instance.IsVideoWagonBundlesChainReady())
        {
            if (!_spinObject.GetComponent<Animation>().isPlaying)
            {
                _spinObject.GetComponent<Animation>().Play();
                SwapSprite(_currentWagonSprite, _sprite);

                _spinObject.GetComponent<Renderer>().enabled = true;
				_imageObject.GetComponent<Renderer>().enabled = false;
				_whiteBackground.GetComponent<Renderer>().enabled = false;
				_reloadButtonObject.GetComponent<Renderer>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);
        }

        if (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR
            || WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR)
        {
			_spinObject.GetComponent<Animation>().Stop();
			_spinObject.GetComponent<Renderer>().enabled = false;
			_imageObject.GetComponent<Renderer>().enabled = false;
			_reloadButtonObject.GetComponent<Renderer>().enabled = true;
            _status = WagonAssetStatus.ERROR;
            SwapSprite(_currentWagonSprite, _sprite);
        }
        else
        {
            _imageObject.GetComponent<Renderer>().material.mainTexture = WagonTextureDataProvider.Instance.GetVideoTextureById(WagonId);
            SwapSprite(_currentWagonSprite, SpriteWithWhiteBackground);
            _currentWagonSprite = SpriteWithWhiteBackground;
            _imageObject.GetComponent<Renderer>().enabled = true;
            _whiteBackground.GetComponent<Renderer>().enabled = true;
			Destroy(_spinObject);
			Destroy(_reloadButtonObject);
			_reloadButtonObject = null;
			_spinObject = null;
            _status = WagonAssetStatus.SUCCESS;
        }
        
    }

    /// <summary>
    /// When currentSprite and nextSprite are the same renderer, it is deactivated and then
    /// activated again, so it stays visible.
    /// </summary>
    private void SwapSprite(SpriteRenderer currentSprite, SpriteRenderer nextSprite)
    {
        if (currentSprite != null)
        {
            currentSprite.gameObject.SetActive(false);
        }
        nextSprite.gameObject.SetActive(true);
    }

	/// <summary>
	/// Stores the state for OnClick's analytics and shows at most one of the three flag sprites.
	/// New and ReadyAndNew also show the badge and its label, Ready shows only its flag, and None
	/// hides everything; a value that matches no case only updates the stored state.
	/// </summary>
	private void SetWagonFlagState(WagonBadgeInfo.FlagState flagState) {
		_currentflagState = flagState;
		switch (_currentflagState) {
			case WagonBadgeInfo.FlagState.New:
				_badge.SetActive(true);
				_badgeLabel.gameObject.SetActive(true);
				FlagNewVideoAvailable.gameObject.SetActive (true);
				FlagReadyVideoAvailable.gameObject.SetActive (false);
				FlagReadyAndNewVideoAvailable.gameObject.SetActive (false);
				break;
			case WagonBadgeInfo.FlagState.Ready:
				_badge.SetActive(false);
				_badgeLabel.gameObject.SetActive(false);
				FlagReadyVideoAvailable.gameObject.SetActive (true);
				FlagNewVideoAvailable.gameObject.SetActive (false);
				FlagReadyAndNewVideoAvailable.gameObject.SetActive (false);
				break;
			case WagonBadgeInfo.FlagState.ReadyAndNew:
				_badge.SetActive(true);
				_badgeLabel.gameObject.SetActive(true);
				FlagReadyAndNewVideoAvailable.gameObject.SetActive (true);
				FlagNewVideoAvailable.gameObject.SetActive (false);
				FlagReadyVideoAvailable.gameObject.SetActive (false);
				break;
			case WagonBadgeInfo.FlagState.None:
				_badge.gameObject.SetActive(false);
				_badgeLabel.gameObject.SetActive(false);
				FlagNewVideoAvailable.gameObject.SetActive (false);
				FlagReadyVideoAvailable.gameObject.SetActive (false);
				FlagReadyAndNewVideoAvailable.gameObject.SetActive (false);
				break;
		}
	}
}
