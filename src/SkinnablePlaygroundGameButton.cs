/*
 * Drives a minigame launch button through four states, based on what BundlesManager reports about
 * that minigame's scene and resource bundles. CheckState picks the state. ChangeState sets the
 * skeleton's alpha and shows the spinner, the progress bar or the download icon. Download
 * callbacks registered in Setup feed progress and re-run CheckState when a download ends or
 * extraction fails. A tap launches through TouchNotification once both bundles are ready;
 * otherwise it starts a download. With bundles disabled the button goes straight to Available.
 */
using UnityEngine;
using System;

public class SkinnablePlaygroundGameButton : MonoBehaviour
{
    public enum PlaygroundButtonState
    {
        Unavailable,
        Loading,
        Available,
        Downloading
    }

    /// <summary>
    /// Holds Unavailable, the enum's first member, until a CheckState runs.
    /// </summary>
    PlaygroundButtonState _currentState;

    public SceneData.SceneCategory _minigameScene;

    SkeletonAnimation _skeleton;
    /// <summary>
    /// Spin direction for the spinner. Loading scales it by 360, so one full turn about z takes one
    /// second.
    /// </summary>
    Vector3 rotationsPerSecond = new Vector3(0.0f, 0.0f, -1.0f);

    public UISprite _progressSlider;
    public GameObject _spinner;
    public GameObject _downloadIcon;

    public PlaygroundButtonState CurrentState { get { return _currentState; } }

    public SceneData.SceneCategory MinigameScene { get { return _minigameScene; } }

    public Action<SceneData.SceneCategory> TouchNotification;

    // Use this for initialization
    void Awake()
    {
        _skeleton = GetComponent<SkeletonAnimation>();
        // The default listener loads the minigame scene. As a public field it can be replaced or
        // cleared, and a null value makes OnClick do nothing.
        TouchNotification = scene => SceneManager.Instance.LoadScene(scene, true);
    }

    void OnEnable()
    {
        Setup();
    }

    void Start()
    {
        // Setup runs on enable and again at Start. The resource handlers are assigned rather than
        // added, so repeating it replaces those callbacks instead of stacking them.
        Setup();
    }

    void OnDestroy()
    {
        UnregisterDownloadHandlers();
    }

    void Setup()
    {
        // Setup does nothing until the skeleton exists, since ChangeState reads its color.
        if (_skeleton.skeleton != null)
        {
            RegisterDownloadHandlers();
            CheckState();
        }
    }

    /// <summary>
    /// The loading state (spinner), it means we are checking if the minigame is available.
    /// The button will be disable until the check is done.
    /// </summary>
    public void Loading()
    {
        float angles = Time.deltaTime;
        angles *= 360.0f;

        Quaternion delta = Quaternion.Euler(rotationsPerSecond * angles);

        // Frame-rate independent: at a deltaTime of 0.02 the spinner turns 7.2 degrees.
        _spinner.transform.rotation = _spinner.transform.rotation * delta;
    }

    public void SetAsAvailable()
    {
        ChangeState(PlaygroundButtonState.Available);
    }

    /// <summary>
    /// Checks which state the Button should be in
    /// </summary>
    void CheckState()
    {
        // With bundles disabled nothing else is checked and the game counts as ready.
        if (BundlesManager.Instance.DisableBundles)
        {
            SetAsAvailable();
            return;
        }

        if (!IsGameDownloaded())
        {
            // The scene bundle is not ready yet, so the spinner shows.
            // DonwloadBundleSuccessHandler re-runs Setup when the bundle arrives.
            ChangeState(PlaygroundButtonState.Loading);

        } else if (IsGameDownloaded() && !IsResourcesDownloaded() && !ExecutingDownload())
        {
            // The scene bundle is present, the resources are missing and no download is running. A
            // cached, current copy is fetched at once; otherwise the button shows the download
            // icon and waits for a tap.
            if (HasCache() && !HasNewVersion())
            {
                StartDownload();
            } else
            {
                ChangeState(PlaygroundButtonState.Unavailable);
            }

        } else if (ExecutingDownload())
        {
            ChangeState(PlaygroundButtonState.Downloading);

        } else if (!IsReady() && !HasCache())
        {
            ChangeState(PlaygroundButtonState.Unavailable);

        } else
        {
            ChangeState(PlaygroundButtonState.Available);
        }
    }

    void ChangeState(PlaygroundButtonState state)
    {
        switch (_currentState)
        {
            case PlaygroundButtonState.Available:
                break;
            case PlaygroundButtonState.Loading:
                break;
            case PlaygroundButtonState.Unavailable:
                break;
            case PlaygroundButtonState.Downloading:
                break;
        }

        // Only this color's alpha is used, through SetSpineRendererColor: 1 when Available, 0.5 in
        // every other state.
        Color color = new Color(_skeleton.skeleton.r, _skeleton.skeleton.g, _skeleton.skeleton.b, _skeleton.skeleton.a);

        switch (state)
        {
            case PlaygroundButtonState.Available:
                // Available updates the visuals only when a Renderer is attached; the state is
                // still recorded below.
                if (GetComponent<Renderer>() != null)
                {
                    SetSpineRendererColor(new Color(color.r, color.b, color.b, 1.0f));
                    _progressSlider.fillAmount = 0;
                    _progressSlider.gameObject.SetActive(false);
                    _spinner.SetActive(false);
                    _downloadIcon.SetActive(false);
                    
                }

                break;
                
            case PlaygroundButtonState.Loading:
                SetSpineRendererColor(new Color(color.r, color.b, color.b, 0.5f));
                _progressSlider.gameObject.SetActive(false);
                _progressSlider.fillAmount = 0;
                _spinner.SetActive(true);
                _downloadIcon.SetActive(false);
                break;
            case PlaygroundButtonState.Downloading:
                SetSpineRendererColor(new Color(color.r, color.b, color.b, 0.5f));
                _progressSlider.gameObject.SetActive(true);
                _progressSlider.fillAmount = 0;
                _spinner.SetActive(false);
                _downloadIcon.SetActive(false);
                break;
            case PlaygroundButtonState.Unavailable:
                SetSpineRendererColor(new Color(color.r, color.b, color.b, 0.5f));
                _progressSlider.gameObject.SetActive(false);
                _progressSlider.fillAmount = 0;
                _spinner.SetActive(false);
                _downloadIcon.SetActive(true);
                break;
        }

        // The new state is stored last, after the visuals change. Update and
        // SkinnableRandomAnimationPlayer read it.
        _currentState = state;
    }

    /// <summary>
    /// Sets the Renderer background to a specific color
    /// </summary>
    void SetSpineRendererColor(Color color)
    {
        if (_skeleton.skeleton != null)
        {
            // Only alpha is applied to the skeleton; the color channels passed in go unused.
            _skeleton.skeleton.A = color.a;
        }
    }

    private bool IsGameDownloaded()
    {
        return BundlesManager.Instance.IsSceneBundleReady(_minigameScene);
    }

    private bool IsResourcesDownloaded()
    {
        return BundlesManager.Instance.IsResourcesBundleReady(_minigameScene);
    }

    /// <summary>
    /// Verifies if the game and its resources are ready
    /// </summary>
    private bool IsReady()
    {
        // Ready means both the scene and resources bundles report ready, or bundles are disabled.
        if (BundlesManager.Instance.DisableBundles)
            return true;

        var game = BundlesManager.Instance.IsSceneBundleReady(_minigameScene);
        var resources = BundlesManager.Instance.IsResourcesBundleReady(_minigameScene);
        return game && resources;
    }

    /// <summary>
    /// Verifies if the if all the game's resources exists in the device 
    /// </summary>
    private bool HasCache()
    {
        return BundlesManager.Instance.HasCache(_minigameScene);
    }

    private bool HasNewVersion()
    {
        return BundlesManager.Instance.WorldHasNewVersion(_minigameScene);
    }

    private bool ExecutingDownload()
    {
        return BundlesManager.Instance.ExecutingDownload(_minigameScene);
    }

    public void OnClick()
    {       
        // A ready game logs the play event and then notifies (Awake's listener loads its scene).
        // Otherwise a tap starts the download, unless one is already running.
        if (TouchNotification != null)
        {
            if (IsReady())
            {
                string sceneName = SkinManager.Instance.GetSceneName(_minigameScene);
                AnalyticsManager.Instance.LogEvent("play_a_game", MixpanelTool.BuildPlayAGameEvent(sceneName), AnalyticsPlatforms.MIXPANEL_AND_BIGQUERY, true);
                TouchNotification(_minigameScene);
                return;
            }
            else if (!ExecutingDownload())
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("Select", false);
                }
                StartDownload();
            }
            else
            {

                // A download is already running, so a tap only plays a voice line.
                AudioManager.Instance.PlayIfUnique("LupiSpeak07");
            }

        }
    }

    /// <summary>
    /// Starts the downloading, shows the progress bar and chance the state
    /// </summary>
    private void StartDownload()
    {
        // The progress bar is reset before the load starts; ChangeState then marks the button
        // Downloading.
        _progressSlider.gameObject.SetActive(true);
        _progressSlider.fillAmount = 0;
        BundlesManager.Instance.Load(_minigameScene);
        ChangeState(PlaygroundButtonState.Downloading);
    }

    /// <summary>
    /// Register to the broadcasts of the current minigame.
    /// We need to know the progress of the downloading and when it finishes
    /// </summary>
    private void RegisterDownloadHandlers()
    {
        // The success callback is needed only while the scene bundle is missing. Once it fires,
        // Setup registers the resource handlers again and re-checks the state.
        if (!BundlesManager.Instance.IsSceneBundleReady(_minigameScene))
        {
            if (_minigameScene == SceneData.SceneCategory.MemoryGame)
            {
                _progressSlider.fillAmount = 0;
            }

            BundlesManager.Instance.RegisterMinigameSuccessCallback(_minigameScene, DonwloadBundleSuccessHandler);
        }

        var bundleManager = BundlesManager.Instance.GetResourceBundleManager(_minigameScene);
        var zipManager = BundlesManager.Instance.GetResourceZipManager(_minigameScene);

        // Handlers go to the resource bundle manager when one exists, else to the zip manager.
        // Only the zip manager also reports extract errors.
        if (bundleManager != null)
        {
            bundleManager.NotifyJsonDownloaded = DownloadJsonHandler;
            bundleManager.NotifyDownloadProgress = DownloadProgressHandler;
            bundleManager.NotifyDownloadFinished = DownloadFinishedHandler;
        }
        else if (zipManager != null)
        {
            zipManager.NotifyJsonDownloaded = DownloadJsonHandler;
            zipManager.NotifyDownloadProgress = DownloadProgressHandler;
            zipManager.NotifyDownloadFinished = DownloadFinishedHandler;
            zipManager.NotifyExtractError = ExtractedHandler;
        }
    }

    private void UnregisterDownloadHandlers()
    {
        // Clears the same handlers that RegisterDownloadHandlers set, choosing the manager in the
        // same bundle-then-zip order.
        if (BundlesManager.Instance != null)
        {
            BundlesManager.Instance.UnregisterMinigameSuccessCallback(_minigameScene);

            var bundleManager = BundlesManager.Instance.GetResourceBundleManager(_minigameScene);
            var zipManager = BundlesManager.Instance.GetResourceZipManager(_minigameScene);

            if (bundleManager != null)
            {
                bundleManager.NotifyJsonDownloaded = null;
                bundleManager.NotifyDownloadProgress = null;
                bundleManager.NotifyDownloadFinished = null;
            }
            else if (zipManager != null)
            {
                zipManager.NotifyJsonDownloaded = null;
                zipManager.NotifyDownloadProgress = null;
                zipManager.NotifyDownloadFinished = null;
                zipManager.NotifyExtractError = null;
            }
        }
    }

    private void DownloadJsonHandler()
    {
        if (HasCache() && !HasNewVersion())
        {
        }
    }

    private void DownloadProgressHandler(float progress, int bytesRead, int totalBytes)
    {
        // The progress value is used directly as the fill fraction, so 0.4 shows the bar 40
        // percent full.
        _progressSlider.fillAmount = progress;

    }

    private void DownloadFinishedHandler(bool finished)
    {

        // An unfinished download plays a voice line. Either way the spinner hides, and CheckState
        // picks the next state from the bundles.
        if(!finished)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayIfDifferent("LupiSpeak05");
            }
        }

        _spinner.SetActive(false);
        CheckState();
    }

    private void ExtractedHandler()
    {
        // Extract errors show the low-memory popup, then the state is rechecked.
        WindowsManager.Instance.ShowInformationPopup(LocationProvider.Instance.GetString("LowMemoryMessageKey"), 10f);
        CheckState();
    }

    private void DonwloadBundleSuccessHandler()
    {
        Debug.Log("DownloadBundleSuccess");
        Setup();
    }

    void Update()
    {
        // The spinner turns only while in Loading.
        if(_currentState == PlaygroundButtonState.Loading)
        {
            Loading();
        }
    }
}
