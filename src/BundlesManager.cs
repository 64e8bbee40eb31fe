/*
 * Keeps one persistent Unity component that fetches, caches and exposes downloaded asset bundles
 * for scenes, resource games, localized audio and a content banner. Awake builds the base URL and
 * clears Unity's bundle cache and the saved properties folder when the stored version code is
 * below a threshold or a texture heuristic changed. SetupBundles must run next: it fetches a
 * properties JSON, retrying until valid, then builds one BundleDownloader per scene whose
 * lower-cased name is a key in it, filed by category and skin, plus three resource bundle managers
 * and a content downloader. The download coroutines run those downloaders one after another, and
 * most readiness queries read them, answering true outright when bundles are disabled.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Syvelix.BravaVo;

public class BundlesManager : MonoBehaviour
{
    /// <summary>
    /// Prefix of the properties file name and of the resource, content and audio bundle file names;
    /// world and scene bundle URLs spell the same text as a literal instead.
    /// </summary>
    public const string Product = "bravavo";

    private const string MainBundleName = "Bundle";
    private const string LocalizedAudioBundleName = "LocalizedAudio";

    /// <summary>
    /// The leading underscore stays in the file name, while Substring(1) drops it for the
    /// properties key, so "_puzzlesgameresource" is looked up as "puzzlesgameresource".
    /// </summary>
    public const string AnimalsResourceBundleName = "_animalsgameresource";
    public const string ColoringBookResourceBundleName = "_coloringbookgameresource";
    public const string PuzzlesResourceBundleName = "_puzzlesgameresource";

    public const string BundleExtension = ".unity3d";
    public const string JsonExtension = ".json";

    /// <summary>
    /// Same text as BundlesPropertiesFolder, but this one is part of the JSON file name while that
    /// one names the local folder.
    /// </summary>
    private const string BundlesPropertiesFileName = "BundlesProperties";

    public const string BannersFolder = "banners/";

    private const string BundlesPropertiesFolder = "BundlesProperties";

    /// <summary>
    /// When true, SetupBundles builds the properties locally, the download coroutines skip their
    /// downloads and most readiness checks return true.
    /// </summary>
    public bool _disableBundles = false;
    public bool _localBundles = false;

    /// <summary>
    /// Read only through Host and BundlesFolder, which Awake uses once to build _mainUrl.
    /// </summary>
    public bool _useStageHost;

    /// <summary>
    /// PlayerPrefs key holding the version code saved on the previous launch; VerifyCacheCleanUp
    /// compares it with the two thresholds below.
    /// </summary>
    private const string LastVersionCodeKey = "LastVersionCodeKey";
    /// <summary>
    /// A stored version code below this clears Unity's bundle cache and the properties folder; a
    /// code below _bundlesPropertiesVersionThreshold clears only the folder.
    /// </summary>
    public int _versionThreshold;
    public int _bundlesPropertiesVersionThreshold;

    private const string StageHost = "https://stage.example/";
    private const string ProductionHost = "https://cdn.example/";

    private const string StageFolder = "bravavo_unity_homolog/bundles/";
    private const string ProductionFolder = "bravavo_unity/bundles/";
    private const string PlatformFolder = "android/";

    /// <summary>
    /// Set once in Awake and prefixed to every download URL built here.
    /// </summary>
    private string _mainUrl;

    /// <summary>
    /// Template instantiated three times by the Setup...ResourceBundles methods, giving each
    /// resource game its own GameObject.
    /// </summary>
    public ResourceBundleManager _prefabResourceBundle;

    /// <summary>
    /// Keyed by the scene's Name as written, not lower-cased; filled in SetupBundles, and a second
    /// scene with the same name overwrites the first.
    /// </summary>
    private Dictionary<string, BundleDownloader> _downloaders = new Dictionary<string, BundleDownloader>();

    // resource bundles
    private ResourceBundleManager _animalsResource = null;
    private ResourceBundleManager _coloringBookResource = null;
    private ResourceBundleManager _puzzlesResource = null;

    /// <summary>
    /// These four dictionaries stay null until SetupBundles runs and are keyed by skin, so each
    /// category holds at most one downloader per skin and a later scene of the same skin wins.
    /// </summary>
    private Dictionary<SceneData.SkinType, BundleDownloader> _worldBundleDownloaders = null;
    private Dictionary<SceneData.SkinType, BundleDownloader> _videoWagonBundleDownloaders = null;
    private Dictionary<SceneData.SkinType, BundleDownloader> _videoGroupWagonBundleDownloaders = null;
    private Dictionary<SceneData.SkinType, BundleDownloader> _playgroundBundleDownloaders = null;
    /// <summary>
    /// Share their BundleDownloader instances with _downloaders, so readiness and callbacks seen
    /// through either path are the same object.
    /// </summary>
    private BundleDownloader _videoChestDownloader;
    private BundleDownloader _lullabyDownloader;
    private BundleDownloader _contentDownloader;

    public bool DisableBundles
    {
        get { return _disableBundles; }
    }

    public bool LocalBundles
    {
        get { return _localBundles; }
    }

    public bool UseStageHost
    {
        get { return _useStageHost; }
    }

    public string MainUrl { get { return _mainUrl; } }

    private string Host
    {
        get { return (!UseStageHost) ? ProductionHost : StageHost; }
    }

    private string BundlesFolder
    {
        get { return (!UseStageHost) ? ProductionFolder : StageFolder; }
    }

    public ResourceBundleManager AnimalsResource
    {
        get { return _animalsResource; }
    }

    public ResourceBundleManager ColoringBookResource
    {
        get { return _coloringBookResource; }
    }

    public ResourceBundleManager PuzzlesResource
    {
        get { return _puzzlesResource; }
    }

    /// <summary>
    /// Static so callers can test it without Instance; SetWorldBundleReady and SetupBundles set it
    /// to true and nothing here sets it back to false.
    /// </summary>
    public static bool WorldBundleReady
    {
        get 
        {
            return _worldBundleReady;
        }
    }

    private static bool _worldBundleReady = false;

    // integration
    public Action NotifyInternetError;
    public Action NotifyCorruptedFileError;
    public Action NotifyGenericDownloadError;

    public Action<float, int, int> NotifyProgress;

    public Action NotifyMainJsonDownloaded;

    private BundlesProperties _properties;

    private static BundlesManager _instance;
    /// <summary>
    /// Awake sets _instance directly; before that, the getter searches the scene and can still
    /// return null after logging a warning.
    /// </summary>
    public static BundlesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (BundlesManager)GameObject.FindObjectOfType(typeof(BundlesManager));
                if (_instance == null)
                {
                    Debug.LogWarning("BundleManager: Something is realy wrong here!");
                }
            }

            return _instance;
        }
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Assigning _instance first lets Instance skip its scene search, and running
    /// VerifyCacheCleanUp here means the cache is cleared before SetupBundles or any download reads
    /// it.
    /// </summary>
    void Awake()
    {
        _instance = this;

        //when this object is created, we don't want to Destroy it between scenes
        UnityEngine.Object.DontDestroyOnLoad(this);

        // Base URL for every bundle, for example the production host, then
        // "bravavo_unity/bundles/", then "android/". The stage flag is read once here, so
        // changing it later has no effect.
        _mainUrl = Host + this.BundlesFolder + PlatformFolder;

        VerifyCacheCleanUp();
    }

    /// <summary>
    /// Must be called after SetupBundles, which creates the three resource managers;
    /// LearnToDrawGame is answered by ZipManager, giving false when there is none, and other
    /// categories count as ready.
    /// </summary>
    public bool IsResourcesBundleReady(SceneData.SceneCategory category)
    {
        switch (category) {
            case SceneData.SceneCategory.AnimalsGame: 
                return AnimalsResource.IsReady();
            case SceneData.SceneCategory.ColoringBookGame: 
                return ColoringBookResource.IsReady();
            case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource.IsReady();
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.IsReady();
            default:
                return true;
        }
    }

    /// <summary>
    /// LearnToDrawGame returns null here because its resource is a zip, reached through
    /// GetResourceZipManager.
    /// </summary>
    public ResourceBundleManager GetResourceBundleManager(SceneData.SceneCategory category) {
        switch (category) {
            case SceneData.SceneCategory.AnimalsGame: 
                return AnimalsResource;
            case SceneData.SceneCategory.ColoringBookGame: 
                return ColoringBookResource;
            case SceneData.SceneCategory.PuzzlesGame:
                return PuzzlesResource;
            default: 
                return null;
        }
    }

    /// <summary>
    /// Categories without a resource bundle or zip are ignored.
    /// </summary>
    public void Load(SceneData.SceneCategory category) {
        switch (category) {
            case SceneData.SceneCategory.AnimalsGame: 
                AnimalsResource.Load();
                break;
            case SceneData.SceneCategory.ColoringBookGame: 
                ColoringBookResource.Load();
                break;
            case SceneData.SceneCategory.PuzzlesGame:
                PuzzlesResource.Load();
                break;
            case SceneData.SceneCategory.LearnToDrawGame:
                ZipManager.Instance.LearnToDrawResource.Load();
                break;
        }
    }
    
    public ResourceZipManager GetResourceZipManager(SceneData.SceneCategory category) {
        switch (category) {
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null ? ZipManager.Instance.LearnToDrawResource : null;
            default: 
                return null;
        }
    }

    /// <summary>
    /// Categories with no resource bundle report true, so callers treat them as already cached.
    /// </summary>
    public bool HasCache(SceneData.SceneCategory category)
    {
        switch (category)
        {
            case SceneData.SceneCategory.AnimalsGame: 
                return AnimalsResource.HasCache();
            case SceneData.SceneCategory.ColoringBookGame: 
                return ColoringBookResource.HasCache();
            case SceneData.SceneCategory.PuzzlesGame: 
                return PuzzlesResource.HasCache();
            case SceneData.SceneCategory.LearnToDrawGame: 
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.HasCache();
            default: 
                return true;
        }
    }

    /// <summary>
    /// Asks the resource bundle or zip of the category, not the world downloaders; categories
    /// without one report false.
    /// </summary>
    public bool WorldHasNewVersion(SceneData.SceneCategory category) {
        switch (category) {
            case SceneData.SceneCategory.AnimalsGame: 
                return AnimalsResource.HasNewVersion();
            case SceneData.SceneCategory.ColoringBookGame: 
                return ColoringBookResource.HasNewVersion();
            case SceneData.SceneCategory.PuzzlesGame: 
                return PuzzlesResource.HasNewVersion();
            case SceneData.SceneCategory.LearnToDrawGame:
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.HasNewVersion();
            default: 
                return false;
        }
    }

    /// <summary>
    /// True only when every world downloader has a cache; an empty dictionary gives true, and the
    /// dictionary must already exist, so SetupBundles has to run first.
    /// </summary>
    public bool WorldBundleCached()
    {
        var cached = true;

        foreach(var downloader in _worldBundleDownloaders.Values)
        {
            if (!downloader.HasCache())
            {
                cached = false;
                break;
            }
        }

        return cached;
    }

    /// <summary>
    /// Resource categories report their own downloading flag; any other category counts as
    /// downloading while its scene bundle isn't ready, which with bundles disabled is never.
    /// </summary>
    public bool ExecutingDownload(SceneData.SceneCategory category)
    {
        switch (category)
        {
            case SceneData.SceneCategory.AnimalsGame: 
                return AnimalsResource.ExecutingDownloading;
            case SceneData.SceneCategory.ColoringBookGame: 
                return ColoringBookResource.ExecutingDownloading;
            case SceneData.SceneCategory.PuzzlesGame: 
                return PuzzlesResource.ExecutingDownloading;
            case SceneData.SceneCategory.LearnToDrawGame: 
                return ZipManager.Instance != null && ZipManager.Instance.LearnToDrawResource.ExecutingDownloading;
            default:
                return !IsSceneBundleReady(category);
        }
    }

    /// <summary>
    /// Deletes the folder with its contents; TryToDownloadBundlesProperties recreates it before the
    /// next download.
    /// </summary>
    public static void RemoveBundlesPropertiesFolder()
    {
        String persistentBundlesPropertiesFolderPath = Application.persistentDataPath + "/" + BundlesPropertiesFolder;
        if (Directory.Exists(persistentBundlesPropertiesFolderPath))
        {
            Directory.Delete(persistentBundlesPropertiesFolderPath, true);
        }
    }

    /// <summary>
    /// On a first launch the stored code defaults to 0, below any positive threshold, so both
    /// clean-ups run. Example with _bundlesPropertiesVersionThreshold 70 and _versionThreshold 65:
    /// a stored 68 removes only the properties folder, a stored 60 also cleans the cache, and a
    /// stored 72 does neither unless a heuristic changed.
    /// </summary>
    private void VerifyCacheCleanUp()
    {
        var versionCode = PlatformUtils.GetVersionCode();
        var lastVersionCode = PlayerPrefs.GetInt(LastVersionCodeKey, 0);
        if (lastVersionCode <= 50)
        {
            // We have at least 1 version without correct sampling configuration. We need to force it, because we can't receive an status code
            AnalyticsManager.Instance.ForceMixpanelSamplingUpdate = true;
        }
        // A change in any of the three texture heuristics forces the full clean-up whatever the
        // stored version.
        var uncompressedTextures = PortabilityConstraints.isHeuristicChangedV1();
        var heuristicV2 = PortabilityConstraints.isHeuristicChangedV2();
        var heuristicV3 = PortabilityConstraints.isHeuristicChangedV3();
        var forceCacheClean = uncompressedTextures || heuristicV2 || heuristicV3;

        if (lastVersionCode < _bundlesPropertiesVersionThreshold)
        {
            RemoveBundlesPropertiesFolder();
        }

        if (lastVersionCode < _versionThreshold || forceCacheClean)
        {
            Debug.Log(String.Format("[Bundles Manager] cleaning cache v{0} -> {1}", lastVersionCode, _versionThreshold));
            Caching.CleanCache();
            RemoveBundlesPropertiesFolder();
        }
        else
        {
            Debug.Log(String.Format("[Bundles Manager] no need to clean cache v{0} -> {1}", lastVersionCode, _versionThreshold));
        }

        // Saved on every launch, so the next comparison is against this version.
        PlayerPrefs.SetInt(LastVersionCodeKey, versionCode);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Downloads the properties JSON into the persistent folder until IsValid holds, with no
    /// attempt limit. The file name is "bravavo" + "BundlesProperties" + compression suffix +
    /// resolution suffix + ".json". The first retry runs at once and later ones are spaced 2, 4, 6,
    /// 8 and then 10 seconds apart; each attempt reports errors through InternetError and
    /// GenericDownloadError.
    /// </summary>
    private IEnumerator TryToDownloadBundlesProperties(BundlesProperties properties)
    {
        var stopWatch = new System.Diagnostics.Stopwatch();

        var compressionSuffix = PortabilityConstraints.GetTextureCompressionSuffix();
        var resolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
        var bundlesPropertiesFileName = Product + BundlesPropertiesFileName + compressionSuffix + resolutionSuffix + JsonExtension;
        string bundlesPropertiesUrl = this._mainUrl + "2.2.5.unity5.0China" + '/' + bundlesPropertiesFileName;
        String localBundlesPropertiesFolder = Application.persistentDataPath + "/" + BundlesPropertiesFolder;
        String localBundlesPropertiesFilePath = localBundlesPropertiesFolder + "/" + bundlesPropertiesFileName; 

        // The local file path handed to DownloadBundlesProperties needs its folder to exist.
        if (!Directory.Exists(localBundlesPropertiesFolder))
        {
            Directory.CreateDirectory(localBundlesPropertiesFolder);
        }

        int attempts = 0;

        while (!properties.IsValid())
        {
            stopWatch.Reset();
            stopWatch.Start();
            yield return StartCoroutine(DownloadManager.Instance.DownloadBundlesProperties(localBundlesPropertiesFilePath, bundlesPropertiesUrl, properties, InternetError, GenericDownloadError));
            stopWatch.Stop();

            Debug.Log(String.Format("[BundlesManager] DownloadBundlesProperties: {0} ms", stopWatch.ElapsedMilliseconds));

            if (!properties.IsValid())
            {
                Debug.Log("[BundlesManager] Invalid BundlesProperties");
            }

            if (attempts > 0)
            {
                yield return new WaitForSeconds(2*(attempts <= 5 ? attempts : 5));
            }

            attempts++;
        }
    }

    /// <summary>
    /// Must finish before any download or readiness query, since every dictionary and downloader
    /// used elsewhere is built here from _properties.
    /// </summary>
    public IEnumerator SetupBundles()
    {
        _properties = new BundlesProperties();

        if (DisableBundles)
        {
            _properties = new BundlesProperties();
            // FakeBundlesProperties fills the properties locally, so no request is made.
            _properties.FakeBundlesProperties();
        }
        else
        {
            yield return StartCoroutine(TryToDownloadBundlesProperties(_properties));
        }

        SetupAnimalsResourceBundles(_mainUrl, _properties);
        SetupColoringBookResourceBundles(_mainUrl, _properties);
        SetupPuzzlesResourceBundles(_mainUrl, _properties);

        // With bundles disabled no world download runs to set this flag, so it is set here.
        if (DisableBundles) _worldBundleReady = true;

        // compression
        var compressionSuffix = PortabilityConstraints.GetTextureCompressionSuffix();
        // resolution
        var resolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
        // complete suffix
        var finalSuffix = compressionSuffix + resolutionSuffix + BundleExtension;

        this._worldBundleDownloaders = new Dictionary<SceneData.SkinType, BundleDownloader>();

        this._playgroundBundleDownloaders = new Dictionary<SceneData.SkinType, BundleDownloader>();

        this._videoWagonBundleDownloaders = new Dictionary<SceneData.SkinType, BundleDownloader>();

        this._videoGroupWagonBundleDownloaders = new Dictionary<SceneData.SkinType, BundleDownloader>();

        // Every properties key is compared with every scene; only scenes with a BundleName whose
        // lower-cased Name equals the key get a downloader, so keys must already be lower case.
        foreach (var key in _properties.Bundles.Keys)
        {
           foreach (var scene in SceneManager.Instance.ScenesList.SceneData)
            {
                if (!string.IsNullOrEmpty(scene.BundleName) && string.Equals(key, scene.Name.ToLower()))
                {
                    var bundleInformation = _properties.Bundles[key];

                    string sceneName = scene.Name;
                    // For a path "v1" and BundleName "World" this gives _mainUrl +
                    // "v1/bravavoWorld" + finalSuffix.
                    var url = _mainUrl + bundleInformation.path + "/bravavo" + scene.BundleName + finalSuffix;
                    // Only World scenes pass true as the last constructor argument.
                    var showDataUseDialog = SceneData.SceneCategory.World == scene.Category;
                    _downloaders[sceneName] = new BundleDownloader(this, url, bundleInformation, true, true, showDataUseDialog);

                    // Scenes of other categories, such as the minigames, are reachable only
                    // through _downloaders by name.
                    switch (scene.Category)
                    {
                        case SceneData.SceneCategory.World:
                            this._worldBundleDownloaders[scene.Type] = _downloaders[sceneName];
                            break;
                        case SceneData.SceneCategory.Playground:
                            this._playgroundBundleDownloaders[scene.Type] = _downloaders[sceneName];
                            break;
                        case SceneData.SceneCategory.VideoWagon:
                            this._videoWagonBundleDownloaders[scene.Type] = _downloaders[sceneName];
                            break;
                        case SceneData.SceneCategory.VideoGroupWagon:
                            this._videoGroupWagonBundleDownloaders[scene.Type] = _downloaders[sceneName];
                            break;
                        case SceneData.SceneCategory.VideoChest:
                            this._videoChestDownloader = _downloaders[sceneName];
                            break;
                        case SceneData.SceneCategory.Lullaby:
                            this._lullabyDownloader = _downloaders[sceneName];
                            break;
                    }
                }
            }            
        }

        // The key is "content" plus the lower-cased location group, e.g. "contentbr" for group
        // "BR"; when the properties lack it, "contentus" is used and must exist.
        var locationGroup = LocationProvider.Instance.CurrentContentLocation.LocationGroup;
        BundleInformation contentBundleInformation = null;
        var contentBundleKey = "content" + locationGroup.ToLower();
        if (this._properties.Bundles.ContainsKey(contentBundleKey))
        {
            contentBundleInformation = this._properties.Bundles[contentBundleKey];
        }
        else
        {
            contentBundleInformation = this._properties.Bundles["contentus"];
        }

        // Content bundles sit under the banners folder as Product + content scene name + "Bundle"
        // + finalSuffix.
        var contentBundleFileName = Product + ContentTextureManager.GetContentSceneName(locationGroup) + MainBundleName + finalSuffix;
        var contentBundleUrl = _mainUrl + contentBundleInformation.path + "/" + BannersFolder + contentBundleFileName;
        _contentDownloader = new BundleDownloader(this, contentBundleUrl, contentBundleInformation, true, true, false);

        // Registers the world relays; the content downloader relays only its internet errors.
        if (this._worldBundleDownloaders != null)
        {
            RegisterWorldNotifiers();
            _contentDownloader.NotifyInternetError += InternetError;
        }
    }

    /// <summary>
    /// Each step waits for the previous one: localized audio, content, skin-change wagon, then
    /// every world bundle; _properties and the downloaders come from SetupBundles.
    /// </summary>
    public IEnumerator DownloadInitialBundles()
    {
        yield return StartCoroutine(DownloadLocalizedAudioBundle(_properties));

        yield return StartCoroutine(DownloadContentBundle());

        yield return StartCoroutine(DownloadSkinChangeWagonBundle());

        yield return StartCoroutine(DownloadWorldBundle());
    }

    /// <summary>
    /// Each world downloader gets an equal share of progress and a starting offset; with 4
    /// downloaders the weight is 0.25 and the offsets are 0, 0.25, 0.5 and 0.75. With none, the
    /// loop body never runs.
    /// </summary>
    private void RegisterWorldNotifiers()
    {
        var weight = 1.0f/this._worldBundleDownloaders.Count;
        var progressOffset = 0.0f;
        foreach (var downloader in this._worldBundleDownloaders.Values)
        {
            downloader.NotifySuccess += SetWorldBundleReady;
            downloader.NotifyInternetError += InternetError;
            downloader.NotifyGenericError += GenericDownloadError;
            downloader.NotifyCorruptedFileError += CorruptedFileError;
            downloader.NotifyJsonDownloaded += MainJsonDownloaded;
            downloader.ProgressOffset = progressOffset;
            downloader.ProgressWeight = weight;
            downloader.NotifyProgress += SetProgress;
            progressOffset += weight;
        }
    }

    /// <summary>
    /// Removes exactly the handlers RegisterWorldNotifiers added, so the downloaders stop calling
    /// back into this object.
    /// </summary>
    private void UnregisterWorldNotifiers()
    {
        foreach (var downloader in this._worldBundleDownloaders.Values)
        {
            downloader.NotifySuccess -= SetWorldBundleReady;
            downloader.NotifyInternetError -= InternetError;
            downloader.NotifyGenericError -= GenericDownloadError;
            downloader.NotifyCorruptedFileError -= CorruptedFileError;
            downloader.NotifyJsonDownloaded -= MainJsonDownloaded;
            downloader.NotifyProgress -= SetProgress;
        }
    }

    void OnDestroy()
    {
        // Null when SetupBundles never ran, in which case nothing was registered.
        if (this._worldBundleDownloaders != null)
        {
            UnregisterWorldNotifiers();
            _contentDownloader.NotifyInternetError -= InternetError;
        }

        // Stops every download coroutine started from this component.
        StopAllCoroutines();
    }

    private void SetWorldBundleReady()
    {
        _worldBundleReady = true;
    }

    /// <summary>
    /// Animals always uses the "_etc" compression suffix, whatever the device's compression, so its
    /// file is Product + "_animalsgameresource_etc" + resolution suffix + ".unity3d" under
    /// "/resources/".
    /// </summary>
    private void SetupAnimalsResourceBundles(string mainUrl, BundlesProperties bundlesProperties)
    {
        var animalsResourceBundleInformation = bundlesProperties.Bundles[AnimalsResourceBundleName.Substring(1)];

        var animalsResourceCompressionSuffix = "_etc";
        var animalsResourceResolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
        var animalsResourceBundleFileName = Product + AnimalsResourceBundleName + animalsResourceCompressionSuffix + animalsResourceResolutionSuffix + BundleExtension;
        var animalsResourceBundleUrl = mainUrl + animalsResourceBundleInformation.path + "/resources/" + animalsResourceBundleFileName;

        this._animalsResource = (UnityEngine.Object.Instantiate(_prefabResourceBundle.gameObject) as GameObject).GetComponent<ResourceBundleManager>();
        this._animalsResource.SetupBundle(animalsResourceBundleUrl, "AnimalsBundle", animalsResourceBundleInformation);
    }

    private void SetupColoringBookResourceBundles(string mainUrl, BundlesProperties bundlesProperties)
    {
        var coloringBookResourceBundleInformation = bundlesProperties.Bundles[ColoringBookResourceBundleName.Substring(1)];

        // Coloring book always uses "_a8" rather than the device compression suffix.
        var coloringBookResourceCompressionSuffix = "_a8";
        var coloringBookResourceResolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
        var coloringBookResourceBundleFileName = Product + ColoringBookResourceBundleName + coloringBookResourceCompressionSuffix + coloringBookResourceResolutionSuffix + BundleExtension;
        var coloringBookResourceBundleUrl = mainUrl + coloringBookResourceBundleInformation.path + "/resources/" + coloringBookResourceBundleFileName;

        Debug.Log("setting up coloring book resources " + coloringBookResourceBundleUrl);
        this._coloringBookResource = (UnityEngine.Object.Instantiate(_prefabResourceBundle.gameObject) as GameObject).GetComponent<ResourceBundleManager>();
        this._coloringBookResource.SetupBundle(coloringBookResourceBundleUrl, "ColoringBookBundle", coloringBookResourceBundleInformation);
    }

    private void SetupPuzzlesResourceBundles(string mainUrl, BundlesProperties bundlesProperties)
    {

        var puzzlesResourceBundleInformation = bundlesProperties.Bundles[PuzzlesResourceBundleName.Substring(1)];

        // Unlike the other two resource games, puzzles follows the device's compression suffix.
        var puzzlesResourceCompressionSuffix = PortabilityConstraints.GetTextureCompressionSuffix();
        var puzzlesResourceResolutionSuffix = PortabilityConstraints.GetBundleResolutionSuffix();
        var puzzlesResourceBundleFileName = Product + PuzzlesResourceBundleName + puzzlesResourceCompressionSuffix + puzzlesResourceResolutionSuffix + BundleExtension;
        var puzzlesResourceBundleUrl = mainUrl + puzzlesResourceBundleInformation.path + "/resources/" + puzzlesResourceBundleFileName;

        Debug.Log("setting up puzzles resources " + puzzlesResourceBundleUrl);
        this._puzzlesResource = (UnityEngine.Object.Instantiate(_prefabResourceBundle.gameObject) as GameObject).GetComponent<ResourceBundleManager>();
        this._puzzlesResource.SetupBundle(puzzlesResourceBundleUrl, "PuzzlesBundle", puzzlesResourceBundleInformation);
    }

    /// <summary>
    /// The null checks let this run before SetupBundles.
    /// </summary>
    public void UnloadResourceBundles()
    {
        if (_animalsResource != null)
        {
            _animalsResource.Unload();
        }
        if (_coloringBookResource != null)
        {
            _coloringBookResource.Unload();
        }
        if (_puzzlesResource != null)
        {
            _puzzlesResource.Unload();
        }
    }

    /// <summary>
    /// True only when every world downloader has a new version; one without gives false, and a null
    /// or empty dictionary gives true.
    /// </summary>
    public bool WorldHasNewVersion()
    {
        var result = true;

        if (this._worldBundleDownloaders != null)
        {
            foreach (var downloader in this._worldBundleDownloaders.Values)
            {
                if (!downloader.HasNewVersion())
                {
                    result = false;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Starts the world download without waiting for it.
    /// </summary>
    public void StartDownloadWorldBundle()
    {
        StartCoroutine(DownloadWorldBundle());
    }

    /// <summary>
    /// Downloads one skin's world bundle at a time, in the dictionary's key order.
    /// </summary>
    public IEnumerator DownloadWorldBundle()
    {
        if (!DisableBundles)
        {
            foreach (var skin in this._worldBundleDownloaders.Keys)
            {
                yield return StartCoroutine(this._worldBundleDownloaders[skin].Download());
            }
        }
    }

    /// <summary>
    /// The chain counts as ready only when the wagon, group wagon and chest bundles all are.
    /// </summary>
    public bool IsVideoWagonBundlesChainReady()
    {
        if (DisableBundles)
        {
            return true;
        }

        return IsVideoWagonBundleReady() && IsVideoGroupWagonBundleReady() && IsVideoChestBundleReady();
    }

    /// <summary>
    /// Uses the current skin as key, so a skin with no video wagon downloader makes the Dictionary
    /// indexer throw.
    /// </summary>
    public bool IsVideoWagonBundleReady()
    {
        // Only for tests
        if (DisableBundles)
        {
            return true;
        }

        return this._videoWagonBundleDownloaders[SkinManager.Instance.CurrentSkin].IsReady();
    }
       
    public bool IsVideoGroupWagonBundleReady()
    {
        // Only for tests
        if (DisableBundles)
        {
            return true;
        }

        return this._videoGroupWagonBundleDownloaders[SkinManager.Instance.CurrentSkin].IsReady();
    }

    public bool IsVideoChestBundleReady()
    {
        // Only for tests
        if (DisableBundles)
        {
            return true;
        }

        return this._videoChestDownloader.IsReady();
    }

    public bool IsPlaygroundBundleReady()
    {
        // Only for tests
        if (DisableBundles)
        {
            return true;
        }

        return this._playgroundBundleDownloaders[SkinManager.Instance.CurrentSkin].IsReady();
    }

    public bool IsLullabyBundleReady()
    {
        // Only for tests
        if (DisableBundles) {
            return true;
        }

        return this._lullabyDownloader.IsReady();
    }

    /// <summary>
    /// A scene name with no downloader gives false rather than throwing.
    /// </summary>
    public bool IsSceneBundleReady(SceneData.SceneCategory scene)
    {
        // Only for tests
        if (DisableBundles)
        {
            return true;
        }

        var sceneName = SkinManager.Instance.GetSceneName(scene);
        return this._downloaders.ContainsKey(sceneName) && this._downloaders[sceneName].IsReady();
    }

    /// <summary>
    /// Assigning with = replaces every NotifySuccess handler on that downloader, including any
    /// registered elsewhere.
    /// </summary>
    public void RegisterMinigameSuccessCallback(SceneData.SceneCategory scene, System.Action successCallback)
    {
        if (SkinManager.Instance != null)
        {
            var minigameName = SkinManager.Instance.GetSceneName(scene);
            if (this._downloaders.ContainsKey(minigameName))
            {
                this._downloaders[minigameName].NotifySuccess = successCallback;
            }        
        }
    }

    /// <summary>
    /// Clears every NotifySuccess handler on that downloader, not only the one this class set.
    /// </summary>
    public void UnregisterMinigameSuccessCallback(SceneData.SceneCategory scene)
    {
        if (SkinManager.Instance != null)
        {
            var minigameName = SkinManager.Instance.GetSceneName(scene);
            if (this._downloaders.ContainsKey(minigameName))
            {
                this._downloaders[minigameName].NotifySuccess = null;
            }       
        }
    }

    // Integration

    public bool IsContentBundleReady()
    {
        // Only for tests
        if (DisableBundles)
        {
            return true;
        }

        return this._contentDownloader.IsReady();
    }
            

    /// <summary>
    /// Runs every download in a fixed order: chest, lullaby, then wagon, group wagon and playground
    /// for Farm, Submarine, Classic and China, then the minigames by scene name. Every one of these
    /// must exist in the dictionaries, or the indexer throws and the remaining downloads never
    /// start.
    /// </summary>
    public IEnumerator StartDownloadBundles()
    {
        if (!DisableBundles)
        {
            // Chest's bundle must be the first to be downloaded
            yield return StartCoroutine(LogAndDownload(this._videoChestDownloader));
            yield return StartCoroutine(LogAndDownload(this._lullabyDownloader));

            yield return StartCoroutine(LogAndDownload(this._videoWagonBundleDownloaders[SceneData.SkinType.Farm]));
            yield return StartCoroutine(LogAndDownload(this._videoGroupWagonBundleDownloaders[SceneData.SkinType.Farm]));
            yield return StartCoroutine(LogAndDownload(this._playgroundBundleDownloaders[SceneData.SkinType.Farm]));

            yield return StartCoroutine(LogAndDownload(this._videoWagonBundleDownloaders[SceneData.SkinType.Submarine]));
            yield return StartCoroutine(LogAndDownload(this._videoGroupWagonBundleDownloaders[SceneData.SkinType.Submarine]));
            yield return StartCoroutine(LogAndDownload(this._playgroundBundleDownloaders[SceneData.SkinType.Submarine]));

            yield return StartCoroutine(LogAndDownload(this._videoWagonBundleDownloaders[SceneData.SkinType.Classic]));
            yield return StartCoroutine(LogAndDownload(this._videoGroupWagonBundleDownloaders[SceneData.SkinType.Classic]));
            yield return StartCoroutine(LogAndDownload(this._playgroundBundleDownloaders[SceneData.SkinType.Classic]));

            yield return StartCoroutine(LogAndDownload(this._videoWagonBundleDownloaders[SceneData.SkinType.China]));
            yield return StartCoroutine(LogAndDownload(this._videoGroupWagonBundleDownloaders[SceneData.SkinType.China]));
            yield return StartCoroutine(LogAndDownload(this._playgroundBundleDownloaders[SceneData.SkinType.China]));


            yield return StartCoroutine(LogAndDownload(this._downloaders["MemoryGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["AnimalsGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["ConnectDotsGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["MagicPianoGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["ShadowsGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["ColoringBookGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["LearnToDrawGame"]));
            yield return StartCoroutine(LogAndDownload(this._downloaders["PuzzlesGame"]));
        }
    }

    /// <summary>
    /// Logs the queue event before each download starts.
    /// </summary>
    private IEnumerator LogAndDownload(BundleDownloader bundleDownloader)
    {
        bundleDownloader.LogQueueEvent();        
        yield return StartCoroutine(bundleDownloader.Download());
    }

    /// <summary>
    /// The content scene is loaded additively even with bundles disabled, after the download
    /// finishes; the load itself is not awaited.
    /// </summary>
    public IEnumerator DownloadContentBundle()
    {
        if (!DisableBundles)
        {
            yield return StartCoroutine(_contentDownloader.Download());
        }

        Application.LoadLevelAdditiveAsync(ContentTextureManager.GetContentSceneName(LocationProvider.Instance.CurrentContentLocation.LocationGroup));
    }

    /// <summary>
    /// For language "en" the key is "localizedaudio_en", the file is
    /// "/audio/bravavoLocalizedAudio_en.unity3d" and the scene loaded is "LocalizedAudio_en". The
    /// scene is loaded only when the downloader reports a non-empty LastVersion.
    /// </summary>
    public IEnumerator DownloadLocalizedAudioBundle(BundlesProperties bundlesProperties)
    {
        var language = LocationProvider.Instance.GetAudioLanguage().ToLower();

        if (!DisableBundles)
        {
            var localizedAudioBundleKey = LocalizedAudioBundleName.ToLower() + "_" + language;
            var bundleInformation = bundlesProperties.Bundles[localizedAudioBundleKey];

            var localizedAudioBundleUrl = _mainUrl + bundleInformation.path + "/audio/" + Product + LocalizedAudioBundleName + "_" + language + BundleExtension;
            var localizedAudioDownloader = new BundleDownloader(this, localizedAudioBundleUrl, bundleInformation, false, true, false);
            localizedAudioDownloader.NotifyInternetError += InternetError;
            yield return StartCoroutine(localizedAudioDownloader.Download());

            if (!string.IsNullOrEmpty(localizedAudioDownloader.LastVersion))
            {
                Application.LoadLevelAdditiveAsync(LocalizedAudioBundleName + "_" + language);
            }
        }
        else
        {
            Application.LoadLevelAdditiveAsync(LocalizedAudioBundleName + "_" + language);
        }
    }

    /// <summary>
    /// Requires a "SkinChangeWagon" scene among those SetupBundles registered.
    /// </summary>
    public IEnumerator DownloadSkinChangeWagonBundle() 
    {
        if (!DisableBundles) 
        {
            yield return StartCoroutine(_downloaders["SkinChangeWagon"].Download());
        }
    }

    /// <summary>
    /// These relays let the downloaders hold private handlers while the public Action fields can be
    /// swapped by other code.
    /// </summary>
    private void InternetError()
    {
        NotifyInternetError.Fire();
    }

    private void CorruptedFileError()
    {
        NotifyCorruptedFileError.Fire();
    }

    private void GenericDownloadError()
    {
        NotifyGenericDownloadError.Fire();
    }

    /// <summary>
    /// Unlike the other relays, this one invokes the Action directly after a null check.
    /// </summary>
    private void SetProgress(float progress, int bytesRead, int totalBytes)
    {
        if (NotifyProgress != null)
            NotifyProgress(progress, bytesRead, totalBytes);
    }

    private void MainJsonDownloaded()
    {
        NotifyMainJsonDownloaded.Fire();
    }
}
