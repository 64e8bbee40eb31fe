/*
 * Downloads one asset bundle to a temporary file under persistentDataPath, loads it through
 * Unity's cache, and stores the loaded file CRC in PlayerPrefs so a matching later run can skip
 * the fetch. Download starts TryDownloadBundle, which repeats DownloadAndCacheBundle with growing
 * waits while the state is Error. That coroutine marks the download as started, waits for
 * Caching.ready, then runs DownloadingAndCachingBundle. That step fetches the file through
 * DownloadManager when needed and hands the load to HandleLoadFromCacheOrDownload. DownloadManager
 * reports failures through the Set...Error callbacks, which write the _state and _errorType that
 * the retry loop reads, and every coroutine runs on the MonoBehaviour given to the constructor.
 */
using System;
using System.Collections;
using System.IO;
using MiniJSON;
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public class BundleDownloader
    {    
        /// <summary>
        /// Relative folder under persistentDataPath where the temporary bundle file is written; the
        /// constructor creates it.
        /// </summary>
        private const string BundlesTempFolder = "Temp/Bundles";

        private BundleInformation _bundleInformation;

        private DownloadState _state;
        private DownloadErrorType _errorType;

        private string _path;
        private string _url;
        /// <summary>
        /// PlayerPrefs key formed from the URL file name without its extension plus the bundle
        /// path, so a URL ending in world.unity3d with path a/b gives world_a/b.
        /// </summary>
        private string _lastVersionKey;
        private MonoBehaviour _coroutineStarter;
        private bool _retryIfFailed;
        private bool _showDataUseDialog;
        private bool _isMainBundle;

        private AssetBundle _bundle;
        
        private DataUseHelper _dataUseManager = new DataUseHelper();

        public Action NotifyInternetError;
        public Action NotifyCorruptedFileError;
        public Action NotifyGenericError;
        /// <summary>
        /// Receives overall progress after offset and weight are applied, plus bytes read and total
        /// bytes; the load phase reports 0 and -1 for the byte counts.
        /// </summary>
        public Action<float, int, int> NotifyProgress;
        public Action NotifyJsonDownloaded;
        public Action NotifySuccess;

        /// <summary>
        /// Decimal string of the fileCrc last loaded successfully; it stays empty until one is
        /// stored.
        /// </summary>
        private string _lastVersion = string.Empty;
        /// <summary>
        /// Weight and offset map this download's 0 to 1 progress onto a slice of a shared progress
        /// bar; see UpdateProgress.
        /// </summary>
        private float _progressWeight = 1f;
        private float _progressOffset = 0f;

        /// <summary>
        /// bundleInformation must be non-null, because its path is read immediately. The stored
        /// version is read here, and the temp directory is created if it is missing.
        /// </summary>
        public BundleDownloader(MonoBehaviour coroutineStarter, string url, BundleInformation bundleInformation, bool isMainBundle, bool retryIfFailed, bool showDataUseDialog)
        {
            this._bundleInformation = bundleInformation;
            this._coroutineStarter = coroutineStarter;
            this._retryIfFailed = retryIfFailed;
            this._showDataUseDialog = showDataUseDialog;
            this._isMainBundle = isMainBundle;
            
            _url = url;
            _path = this._bundleInformation.path;

            _lastVersionKey = Path.GetFileNameWithoutExtension(url) + "_" + _path;
            _lastVersion = this.GetLastVersion();

            _state = DownloadState.None;

            string bundlesTempDirectory = Application.persistentDataPath + "/" + BundlesTempFolder;
            if (!Directory.Exists(bundlesTempDirectory))
            {
                Directory.CreateDirectory(bundlesTempDirectory);
            }
        }

        public AssetBundle Bundle { get { return _bundle; } }

        public bool downloadStarted { get { return _state == DownloadState.Started; } }
        public bool DownloadFinished { get { return _state == DownloadState.Finished; } }
        public bool DownloadError { get { return _state == DownloadState.Error; } }

        public string LastVersion { get { return this._lastVersion; } }
        public float ProgressWeight { set { this._progressWeight = value; } }
        public float ProgressOffset { set { this._progressOffset = value; } }

        string GetLastVersion() { return PlayerPrefs.GetString(_lastVersionKey, string.Empty); }
        void SetLastVersion(string version) 
        { 
            PlayerPrefs.SetString(_lastVersionKey, version);
            PlayerPrefs.Save();
        }

        void SetInternetError()
        {
            _state = DownloadState.Error;
            _errorType = DownloadErrorType.InternetNotFound;
        }

        void SetGenericError()
        {
            _state = DownloadState.Error;
            _errorType = DownloadErrorType.Other;
        }

        void SetCorruptedFileError()
        {
            _state = DownloadState.Error;
            _errorType = DownloadErrorType.CorruptedFile;
        }

        void SetWrongBundleCrcError()
        {
            _state = DownloadState.Error;
            _errorType = DownloadErrorType.WrongBundleCrc;
        }

        void SetDownloadStarted()
        {
            _state = DownloadState.Started;
            _errorType = DownloadErrorType.None;
        }

        /// <summary>
        /// True when the stored version equals the current fileCrc, and also when there is no
        /// bundle information.
        /// </summary>
        public bool HasCache()
        {
            return !HasNewVersion();
        }
        
        /// <summary>
        /// A version that was never stored is an empty string, which never equals a long's decimal
        /// text, so a first run always reports a new version.
        /// </summary>
        public bool HasNewVersion()
        {

            if(_bundleInformation != null)
            {
                string currentFileCrcString = _bundleInformation.fileCrc.ToString();

                return !string.Equals(currentFileCrcString, this._lastVersion);
            }

            return false;
        }

        public bool IsReady()
        {
            return (_bundle != null);
        }

        /// <summary>
        /// Returns at once when a bundle is already loaded; after Unload, calling it fetches or
        /// loads again.
        /// </summary>
        public IEnumerator Download()
        {
            if (_bundle != null)
                yield break;

            yield return _coroutineStarter.StartCoroutine(TryDownloadBundle());
        }

        /// <summary>
        /// WrongBundleCrc and None fire nothing here, because HandleLoadFromCacheOrDownload fires
        /// NotifyCorruptedFileError itself for the CRC case.
        /// </summary>
        private void NotifyError()
        {
            switch (_errorType)
            {
                case DownloadErrorType.CorruptedFile:
                    NotifyCorruptedFileError.Fire();
                    break;
                case DownloadErrorType.InternetNotFound:
                    NotifyInternetError.Fire();
                    break;
                case DownloadErrorType.Other:
                    NotifyGenericError.Fire();
                    break;
            }
        }

        IEnumerator TryDownloadBundle()
        {
            // Each pass after the first reports the previous failure, stops if retrying is off,
            // and otherwise waits 2 × min(attempts, 5) seconds: 2, 4, 6, 8, 10, then 10 for every
            // later pass. The loop ends once a pass leaves the state anything other than Error. A
            // declined data-use popup leaves it Started, so the loop ends then too.
            int attempts = 0;

            do
            {
                if (attempts > 0)
                {
                    NotifyError();
                    if (!_retryIfFailed)
                    {
                        yield break;
                    }
                }

                if (attempts > 0)
                {
                    yield return new WaitForSeconds(2 * (attempts <= 5 ? attempts : 5));
                }

                yield return _coroutineStarter.StartCoroutine(DownloadAndCacheBundle());
                attempts++;
            }
            while (DownloadError);
        }

        IEnumerator WaitForCachingSystem()
        {
            while (!Caching.ready)
            {
                yield return null;
            }
        }

        IEnumerator DownloadAndCacheBundle()
        {
            // Clears the error type so each retry starts clean; DownloadError stays false until a
            // callback sets Error again.
            SetDownloadStarted();

            // Waits for Caching.ready, because the Caching checks and cache loads below need the
            // cache system to be ready.
            yield return _coroutineStarter.StartCoroutine(WaitForCachingSystem());
            NotifyJsonDownloaded.Fire();

            yield return _coroutineStarter.StartCoroutine(DownloadingAndCachingBundle());                               
        }

        IEnumerator DownloadingAndCachingBundle()
        {
            string fileName = FileHelper.GetFileNameFromURL(_url);
            // The temp file is persistentDataPath/Temp/Bundles/temp_ followed by the URL's file
            // name.
            string filePath = Application.persistentDataPath + "/" + BundlesTempFolder + "/temp_" + fileName;
                
            // logIfdownloaded marks a main-bundle fetch whose timed event must be ended later.
            // bundleCached stays true only when no file was fetched, and in that case load
            // progress and the Asset Downloaded log are skipped.
            bool logIfdownloaded = false;
            bool bundleCached = true;

            string versionCachedPath = "file://" + filePath;
            // Version 1 is always used, so a changed fileCrc is fetched again even when the temp
            // file URL was cached before.
            if (HasNewVersion() || !Caching.IsVersionCached(versionCachedPath, 1))
            {
                Debug.Log("Version Not Cached: " + filePath);

                // Only the download with a zero progress offset asks, and only in the Brazil
                // location group. Declining quits on Android, and elsewhere it returns with the
                // state still Started.
                if (_showDataUseDialog && this._progressOffset == 0)
                {
                    //Just show DataUsePopup once, in case of any other File is download
                    if (LocationProvider.Instance.CurrentContentLocation.LocationGroup.Equals(LocationGroup.Brazil.ToString()))
                    {
                        yield return _coroutineStarter.StartCoroutine(_dataUseManager.ShowDataUsePopup(DataUseHelper.DataUseLocation.Intro));
                        
                        if (!_dataUseManager.DataUseAgreed)
                        {
                            if(Application.platform == RuntimePlatform.Android)
                            {
                                Application.Quit();
                            }
                            yield break;
                        }
                    }
                }
                
                // The timed event started here records the texture compression and resolution
                // suffixes, and it is ended in HandleLoadFromCacheOrDownload.
                if ( this._isMainBundle )
                {
                    logIfdownloaded = true;
                    
                    //log the download start with resolution, compression,  etc
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("Compression", PortabilityConstraints.GetTextureCompressionSuffix());
                    parameters.Add("Resolution", PortabilityConstraints.GetBundleResolutionSuffix());
                    AnalyticsManager.Instance.LogFlurryTimedEvent("MainBundle download - Started", parameters);
                }
                
                // Removes any earlier temp file before the new one is written.
                FileHelper.DeleteFile(filePath);
                
                // fileCrc is given to DownloadManager for the file check, and the three error
                // callbacks set the state that the check below and the retry loop read.
                yield return _coroutineStarter.StartCoroutine(DownloadManager.Instance.DownloadBundleToFile(_url, filePath,
                                                                                                            this._bundleInformation.fileCrc, // the fileCrc is the crc of the file!
                                                                                                            UpdateProgress, SetInternetError, SetGenericError, SetCorruptedFileError ));
                // A failed fetch returns with the state set to Error, so TryDownloadBundle either
                // retries or stops.
                if (DownloadError) 
                {
                    yield break;
                }
                
                bundleCached = false;
            }

            string currentFileCrcString = this._bundleInformation.fileCrc.ToString();

            // When the version is unchanged, the bundle is loaded without a CRC.
            if (string.Equals(this._lastVersion, currentFileCrcString))
            {
                //we are not updating to a new version, load from disk cache (it's much faster!):
                Debug.Log("[BundleDownloader] Loading from cache: " + fileName);

                using (WWW www = WWW.LoadFromCacheOrDownload("file://" + filePath, 1))
                {
                    yield return _coroutineStarter.StartCoroutine(HandleLoadFromCacheOrDownload(www, bundleCached, logIfdownloaded, filePath));
                }
            } 
            else
            {
                //we are updating to a new version, load the new version, which will cause a deep-down-in-the-core-cache-update:
                Debug.Log("[BundleDownloader] Updating bundle: " + fileName);

                using (WWW www = WWW.LoadFromCacheOrDownload("file://" + filePath, 1, this._bundleInformation.bundleCrc))
                {
                    yield return _coroutineStarter.StartCoroutine(HandleLoadFromCacheOrDownload(www, bundleCached, logIfdownloaded, filePath));
                }
            }

        }

        private IEnumerator HandleLoadFromCacheOrDownload(WWW www, bool bundleCached, bool logIfdownloaded, string filePath)
        {
            while (!www.isDone)
            {
                if (!bundleCached)
                {
                    this.UpdateProgress(0.75f + www.progress * 0.25f, 0, -1);
                }

                yield return null;
                    
            }
            
            // Any load error is recorded as WrongBundleCrc. The state becomes Error, so
            // TryDownloadBundle retries, and NotifyCorruptedFileError is fired here because
            // NotifyError skips this type.
            if (www.error != null)
            {               
                SetWrongBundleCrcError();
                NotifyCorruptedFileError.Fire();
                Debug.LogWarning("[BundleDownloader] HandleLoadFromCacheOrDownload had an error:" + www.error);
            }
            else
            {
                _bundle = www.assetBundle;
                string currentFileCrcString = this._bundleInformation.fileCrc.ToString();
                
                bool logBundleDeleted = false;
                
                // The new CRC is saved only when it changed, and a change also marks that the temp
                // file's size should be logged before the file is deleted.
                if (!string.Equals(currentFileCrcString, this._lastVersion))
                {
                    _lastVersion = currentFileCrcString;
                    SetLastVersion(_lastVersion);
                    logBundleDeleted = true;
                }
        
                // The state is set to Finished before NotifySuccess, so listeners already see
                // DownloadFinished as true.
                _state = DownloadState.Finished;
                           
                if(logBundleDeleted && File.Exists(filePath))
                {
                    string fileName = FileHelper.GetFileNameFromURL(filePath);
                    long size = FileHelper.GetFileSizeInBytes(filePath);
                    LogEvent("Asset Deleted", fileName, size);
                }
                
                // The temp file is removed after every successful load, while the loaded
                // AssetBundle stays in _bundle.
                FileHelper.DeleteFile(filePath);
                    
                NotifySuccess.Fire();
            }
            
            // The main-bundle timed event is ended whether the load succeeded or failed.
            if (logIfdownloaded)
            {
                AnalyticsManager.Instance.LogFlurryEndTimedEvent("MainBundle download - Started");
                AnalyticsManager.Instance.LogEvent("MainBundle download - Finished", 1);
            }
            
            // For a fresh fetch, the bundle path is passed as the Version field of the Asset
            // Downloaded event.
            if(!bundleCached)
            {
                LogEvent("Asset Downloaded", FileHelper.GetFileNameFromURL(_url), this._bundleInformation.fileSize, this._bundleInformation.path);
            }
           
        }

        /// <summary>
        /// Unloads the bundle and clears _bundle, so IsReady turns false and the next Download
        /// loads again; unloadAllObjects is passed straight to AssetBundle.Unload.
        /// </summary>
        public void Unload(bool unloadAllObjects = true)
        {
            if (_bundle != null)
            {
                _bundle.Unload(unloadAllObjects);
                _bundle = null;
            }
        }

        /// <summary>
        /// With offset 0.5, weight 0.25 and progress 0.8, listeners receive 0.5 + 0.2 = 0.7;
        /// nothing is sent when no listener is attached.
        /// </summary>
        void UpdateProgress(float progress, int bytesRead, int totalBytes)
        {
            if (NotifyProgress != null)
            {
                NotifyProgress(_progressOffset + (progress * _progressWeight), bytesRead, totalBytes);
            }
        }

        /// <summary>
        /// The Version key is added only when version is non-empty.
        /// </summary>
        void LogEvent(string eventName, string fileName, long size, string version = "")
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["File Name"] = fileName;
            parameters["Size"] = size.ToString();
            parameters["Type"] = GetTypeFromFileName(fileName);
            if(!version.Equals(string.Empty))
            {
                parameters["Version"] = version;
            }
            AnalyticsManager.Instance.LogEvent(eventName, parameters, 9, true);
        }

        public void LogQueueEvent()
        {
            LogEvent("Assets In Queue", FileHelper.GetFileNameFromURL(_url), this._bundleInformation.fileSize, this._bundleInformation.path);
        }

        /// <summary>
        /// Returns the first name in knownTypes, in array order, that the upper-cased file name
        /// contains, so skin_world matches SKIN before WORLD. No match returns an empty string and
        /// logs a warning.
        /// </summary>
        string GetTypeFromFileName(string fileName)
        {
            string type = string.Empty;
            string[] knownTypes = new string[] { "AUDIO", "CONTENT", "GAME", "LULLABY", "PLAYGROUND", "SKIN", "VIDEOCHEST", "WAGON", "WORLD" };
            for(int i=0; i<knownTypes.Length; i++)
            {
                if(fileName.ToUpper().Contains(knownTypes[i]))
                {
                    type = knownTypes[i];
                    break;
                }
            }
            if(type.Equals(string.Empty))
            {
                Debug.LogWarning("[BundleDownloader] Bundle with no type: " + fileName);
            }
            return type;
        }

        /// <summary>
        /// Error is the only state that keeps TryDownloadBundle looping, and Finished is set only
        /// after a successful load.
        /// </summary>
        enum DownloadState
        {
            None,
            Started,
            Finished,
            Error
        }

        /// <summary>
        /// CorruptedFile, InternetNotFound and Other come from the DownloadManager callbacks, while
        /// WrongBundleCrc marks a failed cache load.
        /// </summary>
        enum DownloadErrorType
        {
            None,
            CorruptedFile,
            InternetNotFound,
            WrongBundleCrc,
            Other
        }
    }
}
