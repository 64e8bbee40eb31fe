using System.Collections;
using UnityEngine;

using Syvelix.BravaVo;

/// <summary>
/// Scene-persistent manager of the downloadable zips: reads the zip index beside the bundle index
/// and sets up one ResourceZipManager per zip. Only the learn-to-draw content comes as a zip.
/// </summary>
public class ZipManager : MonoBehaviour
{
    private const string ZipsPropertiesFileName = "ZipsProperties";
    private const string ZipsPropertiesFolder = "ZipsProperties";
    private const string ResourcesFolder = "/resources/";
    private const string ZipExtension = ".zip";

    public const string LearnToDrawResourceName = "_learntodrawgameresource";
    public const string LearnToDrawFolder = "MiniGames/LearnToDraw/";

    private ResourceZipManager _learnToDrawResource;

    private static ZipManager _instance;
    /// <summary>
    /// Falls back to a scene search when Awake has not run yet; null if there is none.
    /// </summary>
    public static ZipManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ZipManager)GameObject.FindObjectOfType(typeof(ZipManager));
            }
            return _instance;
        }
    }

    /// <summary>
    /// Exists from Awake on, so readiness can be asked before SetupZip; until then it knows only
    /// what was unpacked before.
    /// </summary>
    public ResourceZipManager LearnToDrawResource
    {
        get { return _learnToDrawResource; }
    }

    void Awake()
    {
        _instance = this;
        UnityEngine.Object.DontDestroyOnLoad(this);
        _learnToDrawResource = new ResourceZipManager(this, LearnToDrawResourceName.Substring(1), Application.persistentDataPath + "/" + LearnToDrawFolder);
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Reads the zip index (the cached copy when the download fails) and hands each zip its
    /// properties. Nothing is downloaded here; a zip missing from the index never becomes ready.
    /// </summary>
    public IEnumerator SetupZip()
    {
        string mainUrl = BundlesManager.Instance.MainUrl + BundlesManagerConfig.Path;
        string fileName = BundlesManager.Product + ZipsPropertiesFileName + BundlesManager.JsonExtension;
        string localFolder = Application.persistentDataPath + "/" + ZipsPropertiesFolder;
        FileHelper.CheckDirectory(localFolder);

        ZipProperties properties = new ZipProperties();
        yield return StartCoroutine(DownloadManager.Instance.DownloadZipsProperties(localFolder + "/" + fileName, mainUrl + "/" + fileName, properties));

        string key = LearnToDrawResourceName.Substring(1);
        AssetZipProperties learnToDrawProperties = properties.IsValid() && properties.Zips.ContainsKey(key) ? properties.Zips[key] : null;
        string learnToDrawUrl = mainUrl + ResourcesFolder + BundlesManager.Product + LearnToDrawResourceName + PortabilityConstraints.GetLearnToDrawVideoResolutionSuffix() + ZipExtension;
        _learnToDrawResource.SetupZip(learnToDrawUrl, learnToDrawProperties);
    }
}
