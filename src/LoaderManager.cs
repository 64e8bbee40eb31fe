/*
 * Runs the loading screen. One coroutine, Load, runs the startup steps strictly in sequence: badge
 * info, geo-IP module, bundle setup, character JSON, characters, initial bundles and zip. It logs
 * each step's time and wraps groups of steps in analytics timed events, then loads the World scene
 * and starts the remaining bundle downloads. Bundle-manager events are subscribed in Awake and
 * removed in OnDestroy. While the steps run, they drive a single localized error label and the
 * progress bar.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Syvelix.BravaVo;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class LoaderManager : MonoBehaviour
{
    /// <summary>
    /// Static, so a value assigned before this component's Awake becomes the camera's background
    /// color, and it carries over to later instances.
    /// </summary>
    public static Color _background = Color.white;

    public UILabel _errorLabel;
    public LoadingController _loadingController;
    public GameObject _syvelixLogo;
    public GameObject _spinner;
    public GameObject _progressBar;
    public Camera _camera;

    private LocationProvider _locationProvider;

    /// <summary>
    /// Pool of message numbers appended to "LoadingMessage" to form localization keys.
    /// SetLoadingRandomMessage reorders it in place.
    /// </summary>
    private readonly int[] _loadingMessagesIndex = new[]
    {
        1, 2, 3, 4, 5, 6, 7
    };

    /// <summary>
    /// Entries before this index have already been shown in the current cycle; entries from here on
    /// are still unpicked.
    /// </summary>
    private int _initialIndex = 0;
    
    private void Awake()
    {
        _camera.backgroundColor = _background;

        _locationProvider = LocationProvider.Instance;

        // Without a BundlesManager no handlers are attached, so no progress or download errors
        // reach this screen.
        if (BundlesManager.Instance != null)
        {
            BundlesManager.Instance.NotifyInternetError += ShowInternetNotFoundError;
            BundlesManager.Instance.NotifyCorruptedFileError += ShowCorruptedFileError;
            BundlesManager.Instance.NotifyGenericDownloadError += this.ShowGenericDownloadError;
            BundlesManager.Instance.NotifyProgress += MainBundleProgressHandler;
            BundlesManager.Instance.NotifyMainJsonDownloaded += MainJsonDownloadedHandler;
        }
    }

    private void Start()
    {
        AudioManager.Instance.Play("Vignette", false);

        PortabilityConstraints.SendDeviceInformation();

        Debug.Log("[LoaderManager] Loading initial data.");

        StartCoroutine(Load());
    }

    private void OnDestroy()
    {
        // Halts Load so no further steps or scene loads run once this object is gone.
        StopAllCoroutines();

        // Removes the same handlers added in Awake, so the singleton stops calling into a
        // destroyed component.
        if (BundlesManager.Instance != null)
        {
            BundlesManager.Instance.NotifyInternetError -= ShowInternetNotFoundError;
            BundlesManager.Instance.NotifyCorruptedFileError -= ShowCorruptedFileError;
            BundlesManager.Instance.NotifyGenericDownloadError -= this.ShowGenericDownloadError;
            BundlesManager.Instance.NotifyProgress -= MainBundleProgressHandler;
            BundlesManager.Instance.NotifyMainJsonDownloaded -= MainJsonDownloadedHandler;
        }
    }

    private void MainJsonDownloadedHandler()
    {
        HideError();

        // The spinner is turned off only when the world has a new version; otherwise its state is
        // left unchanged.
        if (BundlesManager.Instance.WorldHasNewVersion())
        { 
              _spinner.SetActive(false);
          
        }
    }

    private void MainBundleProgressHandler(float percent, int bytesRead, int totalBytes)
    {
        // Progress is forwarded to the loading controller only when a progress bar object is
        // assigned. The bar becomes visible once the total size is known to be positive.
        if (_progressBar != null)
        {
            _loadingController.SetProgress(percent);

            if (totalBytes > 0)
            {
                _progressBar.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Draws a message without repeating within a cycle of seven calls, like an incremental
    /// shuffle. For example, with _initialIndex 0 and a draw of 4, value 5 is shown, the array
    /// becomes 5,2,3,4,1,6,7, and the next draw comes from positions 1 to 6. After the index wraps
    /// to 0, all seven are eligible again.
    /// </summary>
    private void SetLoadingRandomMessage()
    {
        try
        {
            //Sorteando as mensagens a cada recarregamento de página
            var index = Random.Range(_initialIndex, _loadingMessagesIndex.Length);
            var value = _loadingMessagesIndex[index];

            var last = _loadingMessagesIndex[_initialIndex];

            _loadingMessagesIndex[_initialIndex] = value;
            _loadingMessagesIndex[index] = last;

            _initialIndex = (_initialIndex + 1) % _loadingMessagesIndex.Length;

            _loadingController.SetMesage(LocationProvider.Instance.GetString("LoadingMessage" + value));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Each yield waits for a nested coroutine, so a step starts only after the previous one has
    /// finished. stopWatch is reset per step, while stopWatchTotal spans the whole load.
    /// </summary>
    private IEnumerator Load()
    {
        var stopWatchTotal = new Stopwatch();
        var stopWatch = new Stopwatch();

        stopWatchTotal.Start();
        stopWatch.Start();

        BadgeManager.ReadBadgeInfo();

        AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 1 (GeoIp)");

        stopWatch.Stop();

        Debug.Log("[LoaderManager] ReadBadgeInfo: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();

        // No-internet and server failures from the geo-IP step are reported through the error
        // label.
        yield return StartCoroutine(LoadDataManager.Instance.LoadGeoIpModule(ShowInternetNotFoundError, ShowServerError));

        stopWatch.Stop();

        Debug.Log("[LoaderManager] LoadGeoIpModule: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 1 (GeoIp)");

        // lendo maim json
        AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 2 (MainJson)");

        // Clears any error left from the geo-IP step before bundle setup starts.
        HideError();

        yield return StartCoroutine(BundlesManager.Instance.SetupBundles());

        stopWatch.Stop();

        Debug.Log("[LoaderManager] SetupBundles: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();

        // caso nao existe o bundle do mundo, mostra o LW
        if (!BundlesManager.Instance.WorldBundleCached())
        {
            // If the world bundle is not cached, the little-world intro is awaited. Otherwise only
            // the spinner is shown and loading continues immediately.
            yield return this.StartCoroutine(this._loadingController.ShowLittleWorld());
        }
        else
            _spinner.SetActive(true);

        stopWatch.Stop();

        Debug.Log("[LoaderManager] Little World Intro: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();

        SetLoadingRandomMessage(); //Chamada do novo método

        // lendo character json
        yield return StartCoroutine(LoadDataManager.Instance.LoadCharacterJson(ShowInternetNotFoundError, null));

        stopWatch.Stop();

        Debug.Log("[LoaderManager] LoadCharacterJson: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();

        SetLoadingRandomMessage(); //Chamada do novo método

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 2 (MainJson)");

        // loading character
        AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 3 (CharacterJson)");

        yield return StartCoroutine(LoadDataManager.Instance.LoadCharacters());
        // Thumbnail loading is started but not awaited.
        DownloadManager.Instance.LoadCharactersThumbs();

        stopWatch.Stop();

        Debug.Log("[LoaderManager] LoadCharacters: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();
        SetLoadingRandomMessage(); //Chamada do novo método

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 3 (CharacterJson)");

        AnalyticsManager.Instance.LogFlurryTimedEvent("Loader - Step 4 (AudioLanguage)");

        // loading bundles
        HideError();

        yield return StartCoroutine(BundlesManager.Instance.DownloadInitialBundles());

        stopWatch.Stop();

        Debug.Log("[LoaderManager] DownloadInitialBundles: " + stopWatch.ElapsedMilliseconds + " ms");
        stopWatch.Reset();
        stopWatch.Start();

        // loading zip
        yield return StartCoroutine(ZipManager.Instance.SetupZip());

        stopWatch.Stop();

        Debug.Log("[LoaderManager] SetupZip: " + stopWatch.ElapsedMilliseconds + " ms");

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Loader - Step 4 (AudioLanguage)");

        stopWatchTotal.Stop();

        Debug.Log("[LoaderManager] Total: " + stopWatchTotal.ElapsedMilliseconds + " ms");

        // Set only after every step above has completed.
        VideoManager.Instance.VideoManagerReady = true;

        SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true, new Color(0.35f, 0.86f, 0.90f, 1.0f), true);
        // Runs on BundlesManager's own coroutine, so this component's StopAllCoroutines in
        // OnDestroy does not stop these downloads when the scene changes.
        BundlesManager.Instance.StartCoroutine(BundlesManager.Instance.StartDownloadBundles());
        CarrierIAB.SetLocationCode();
    }

    private void ShowInternetNotFoundError()
    {
        ShowError("InternetNotFoundKey");
    }

    private void ShowServerError()
    {
        ShowError("ServerErrorKey");
    }

    private void ShowCorruptedFileError()
    {
        ShowError("CorruptedFileErrorKey");
    }

    private void ShowGenericDownloadError()
    {
        ShowError("GenericDownloadErrorKey");
    }

    /// <summary>
    /// Every error kind shares one label; a new error replaces the previous text.
    /// </summary>
    private void ShowError(string errorKey)
    {
        _errorLabel.gameObject.SetActive(true);
        _errorLabel.text = _locationProvider.GetString(errorKey);
    }

    private void HideError()
    {
        _errorLabel.gameObject.SetActive(false);
        _errorLabel.text = string.Empty;
    }
    
    void QuitApplication()
    {
        // Quits only on Android; on other platforms nothing happens.
        if(Application.platform == RuntimePlatform.Android)
            Application.Quit();
    }
}
