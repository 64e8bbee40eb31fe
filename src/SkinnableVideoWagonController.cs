/*
 * Runs a video wagon that shows a preview image, a flag badge and day/night body states, and that
 * opens only after its texture, video and bundle chain have loaded without error. Start attaches
 * the stripe, flag and banner objects to Spine slots and launches two coroutines.
 * CheckAssetsStatus polls every half second and ends in SetAssetsStatusSuccess or
 * SetAssetsStatusError. SetWagonFlagState applies the badge state one frame later. OnClick retries
 * failed loads on ERROR and opens the wagon on SUCCESS. OnEnable restores the body state for
 * whatever status was reached before a disable. While enabled, the wagon listens for day/night and
 * flag-update events, and OnDisable removes both subscriptions.
 */
using Syvelix.BravaVo;
using System.Collections;
using UnityEngine;

public class SkinnableVideoWagonController : SkinnableWagonController, IDayCycleListener
{
    public GameObject _flagObject;
    public GameObject _spinObject;
    public GameObject _retryButton;
    public GameObject _imagePivot;
    public GameObject _imageObject;
    public GameObject _blueStripeWithText;
    public GameObject _whiteBackground;
    /// <summary>
    /// Holds a slot name and two states: State1 is shown after success, and State2 while loading or
    /// after an error. An empty SlotName means the states are skin names.
    /// </summary>
    public DoubleStateAttachments _loadingCartState;

    /// <summary>
    /// TurnLight switches each pair to State1 at night and State2 by day.
    /// </summary>
    public DoubleStateAttachments[] _doubleStateElements;

    private SpriteRenderer _currentWagonSprite;
    public TextMesh _badgeLabel;
    private Spine.Skeleton _flagSkeleton;

    /// <summary>
    /// Starts as None and changes only one frame after a request, through SetWagonFlagState.
    /// </summary>
    private WagonBadgeInfo.FlagState _currentflagState = WagonBadgeInfo.FlagState.None;

    private string FlagSlotPosition = "flag_position";
    private string BlueStripePosition = "blue_stripe";
    private string BannerPosition = "banner_position";

    private WagonAssetStatus _status;
    private bool _disabled;

    public Color _unaviableColor = Color.white;

    private void Start()
    {
        base.Start();

        _badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");
        StartCoroutine(CheckAssetsStatus());
        AttachObjectsToSpine();        
        // The flag starts hidden. UpdateFlagState shows it a frame later unless the badge state is
        // None.
        _flagObject.gameObject.SetActive(false);
        // Cached so UpdateFlagState can swap the flag's skin directly.
        _flagSkeleton = _flagObject.GetComponent<SkeletonAnimation>().skeleton;
        StartCoroutine(SetWagonFlagState(BadgeManager.GetWagonState(_wagonId)));
    }

    /// <summary>
    /// Set's up the GameObjects from CartBundled Prefab as children of the corresponding slot
    /// </summary>
    private void AttachObjectsToSpine()
    {
        _skeletonAnimation.skeleton.FindSlot(BlueStripePosition).Attachment = new Spine.GameObjectAttachment(_blueStripeWithText, "Badge");
        _skeletonAnimation.skeleton.FindSlot(FlagSlotPosition).Attachment = new Spine.GameObjectAttachment(_flagObject, "Flag");
        _skeletonAnimation.skeleton.FindSlot(BannerPosition).Attachment = new Spine.GameObjectAttachment(_imagePivot.gameObject, "PreviewBanner");
    }

    private void OnClick()
    {
        // Nothing happens unless WorldManager.DragReleased is true.
        if (WorldManager.DragReleased)
        {
            if (_status == WagonAssetStatus.ERROR)
            {
                CharacterData characterData = WagonCharacterDataProvider.Instance.GetCharacterById(WagonId);

                if (characterData == null)
                {
                    Debug.LogError("[VideoWagonController] Unexpected error character not found");
                    return;
                }

                // Only the loads that ended in ERROR are restarted, each in its own coroutine.
                // CheckAssetsStatus then waits again for the result.
                if (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR)
                {
                    StartCoroutine(WagonTextureDataProvider.Instance.Load(characterData));
                }
                if (WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR)
                {
                    StartCoroutine(WagonVideoDataProvider.Instance.Load(characterData));
                }

                StartCoroutine(CheckAssetsStatus());
            }
            else if(_status == WagonAssetStatus.SUCCESS)
            {
                AnalyticsManager.Instance.CurrentCharacter = _wagonId;
                AnalyticsManager.Instance.LogEvent("open_video_cart",
                    MixpanelTool.BuildOpenedVideoCart(cartPosition: _wagonPosition, characterName: _wagonId,
                        hasNewVideos: _currentflagState == WagonBadgeInfo.FlagState.New ||
                               _currentflagState == WagonBadgeInfo.FlagState.ReadyAndNew));

                base.OnClick();
            }
            else if (!BundlesManager.Instance.IsVideoWagonBundlesChainReady())
                AudioManager.Instance.PlayIfUnique("LupiSpeak03");
        }
    }

    private void OnDisable()
    {
        DayCycleManager.UnregisterWorldTimeListener(this);
        BadgeManager.notifyUpdateWagonFlag -= UpdateFlag;
        _disabled = true;
    }

    private void OnEnable()
    {
        DayCycleManager.RegisterWorldTimeListener(this);
        BadgeManager.notifyUpdateWagonFlag += UpdateFlag;

        // The spinner and retry button are hidden on every enable, and the status handling below
        // shows them again as needed. After success both fields are null, so these calls are
        // skipped.
        if (_spinObject != null)
            _spinObject.SetActive(false);

        if (_retryButton != null)
            _retryButton.SetActive(false);

        // Coroutines stop on deactivation, so after a disable the body state is restored from the
        // last status and a LOADING check is restarted. On the first enable _disabled is still
        // false, and Start does this work instead.
        if (_disabled)
        {
            if (!string.IsNullOrEmpty(WagonId))
            {
                switch (_status)
                {
                    case WagonAssetStatus.SUCCESS:
                        SetBodyState(_loadingCartState.SlotName, _loadingCartState.State1);
                        break;

                    case WagonAssetStatus.LOADING:
                        SetBodyState(_loadingCartState.SlotName, _loadingCartState.State2);
                        StartCoroutine(CheckAssetsStatus());
                        break;

                    case WagonAssetStatus.ERROR:
                        // Re-applies the full error display, which re-activates the retry button
                        // hidden above.
                        SetAssetsStatusError();
                        SetBodyState(_loadingCartState.SlotName, _loadingCartState.State2);
                        break;
                }
            }
        }

        _disabled = false;
        // The badge is re-read on every enable, because flag updates are not received while
        // disabled.
        StartCoroutine(SetWagonFlagState(BadgeManager.GetWagonState(_wagonId)));
        base.OnEnable();
    }

    private void UpdateFlag()
    {
        StartCoroutine(SetWagonFlagState(BadgeManager.GetWagonState(_wagonId)));
    }
    #region day/night handling

    public void HandleDay()
    {
        StartCoroutine(TurnLight(false));
    }

    public void HandleNight()
    {
        StartCoroutine(TurnLight(true));
    }

    public IEnumerator TurnLight(bool on)
    {
        yield return null;

        if (on)
        {
            // on is true at night, so each element shows State1 at night and State2 by day.
            foreach (var element in _doubleStateElements)
            {
                SetBodyState(element.SlotName, element.State1);
            }
        }
        else
        {
            foreach (var element in _doubleStateElements)
            {
                SetBodyState(element.SlotName, element.State2);
            }
        }
    }
    #endregion

    #region load video status

    private void SetAssetsStatusError()
    {
        _spinObject.SetActive(false);
        _imageObject.SetActive(false);
        _whiteBackground.SetActive(false);
        _retryButton.SetActive(true);
        ApplySpineColor(_skeletonAnimation, _unaviableColor);
        _imageObject.SetActive(false);
        _status = WagonAssetStatus.ERROR;
    }

    /// <summary>
    /// Shows only the spinner. This runs on every half-second poll while loading, not just once.
    /// </summary>
    private void SetAssetsStatusLoading()
    {
        _retryButton.SetActive(false);
        _spinObject.SetActive(true);
        _imageObject.SetActive(false);
        _whiteBackground.SetActive(false);
    }

    private void SetAssetsStatusSuccess()
    {
        _imageObject.SetActive(true);

        // Setting mainTexture through material rather than sharedMaterial gives this renderer its
        // own material copy, so other renderers sharing the material keep their texture.
        _imageObject.GetComponent<Renderer>().material.mainTexture = WagonTextureDataProvider.Instance.GetVideoTextureById(WagonId);

        SetBodyState(_loadingCartState.SlotName, _loadingCartState.State1);

        _spinObject.SetActive(false);
        _whiteBackground.SetActive(true);
        ApplySpineColor(_skeletonAnimation, Color.white);
        _retryButton.SetActive(false);
        // Both fields are nulled after hiding, so OnEnable's null checks skip them from then on.
        _retryButton = null;
        _spinObject = null;
        
        _status = WagonAssetStatus.SUCCESS;
    }

    public IEnumerator CheckAssetsStatus()
    {
        _status = WagonAssetStatus.LOADING;
        ApplySpineColor(_skeletonAnimation, _unaviableColor);

        // Both providers must leave LOADING and the bundle chain must be ready before the result
        // is judged. For example, texture ERROR with video still LOADING keeps waiting.
        while (((WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING) ||
                (WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING)) ||
               !BundlesManager.Instance.IsVideoWagonBundlesChainReady())
        {
            SetAssetsStatusLoading();
            yield return new WaitForSeconds(0.5f);
        }

        // Either asset in ERROR fails the whole wagon. Otherwise it succeeds.
        if ((WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR) ||
            (WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR))
        {
            SetAssetsStatusError();
        }
        else
        {
            SetAssetsStatusSuccess();
        }
    }

    #endregion

    #region FlagHandling

    /// <summary>
    /// Switch on SkeletonUtility Skin based on the current FlagState
    /// </summary>
    private void UpdateFlagState()
    {
        switch (_currentflagState)
        {
            case WagonBadgeInfo.FlagState.New:
                // For New, the blue stripe is shown only when every video of this wagon is new.
                _blueStripeWithText.SetActive(BadgeManager.AllWagonVideosAreNew(_wagonId));
                _flagObject.gameObject.SetActive(true);
                _flagSkeleton.SetSkin("status_new");
                break;
            case WagonBadgeInfo.FlagState.Ready:
                _blueStripeWithText.SetActive(false);
                _flagObject.gameObject.SetActive(true);
                _flagSkeleton.SetSkin("status_ready");
                break;
            case WagonBadgeInfo.FlagState.ReadyAndNew:
                _blueStripeWithText.SetActive(false);
                _flagObject.gameObject.SetActive(true);
                _flagSkeleton.SetSkin("status_mixed");
                break;
            case WagonBadgeInfo.FlagState.None:
                _blueStripeWithText.gameObject.SetActive(false);
                _flagObject.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Set the current flag state by deltaFrames to prevent
    /// it to change during the entrance motion of the wagons
    /// </summary>
    IEnumerator SetWagonFlagState(WagonBadgeInfo.FlagState flagState)
    {
        // The state is read when the request is made and applied after a frame. If several
        // requests are pending, the one started last is applied last.
        yield return null;
        _currentflagState = flagState;
        UpdateFlagState();
    }
    #endregion    

    public int GetWidth()
    {
        // Width of the preview image's world-space bounds, truncated to whole units. For example,
        // 4.8 gives 4.
        return (int)_imageObject.GetComponent<MeshRenderer>().bounds.size.x;
    }

    #region SpineHandlers
    private void SetBodyState(string slotName, string state)
    {
        // An empty slot name means state is a skin name for the whole skeleton. Otherwise state
        // names the attachment to put in that slot.
        if (string.IsNullOrEmpty(slotName))
        {
            _skeletonAnimation.skeleton.SetSkin(state);
        }
        else
            _skeletonAnimation.skeleton.SetAttachment(slotName, state);
    }
    #endregion
}
