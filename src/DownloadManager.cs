/*
 * Fetches remote content for a Unity app and reports each outcome through caller-supplied
 * callbacks. It covers thumbnails, JSON descriptors, asset bundles, zips, and videos with
 * subtitles. Most methods are coroutines: they run an HTTPDownloader, then parse the bytes into an
 * object the caller passes in, or write them to disk. Several JSON loaders cache the downloaded
 * text locally and fall back to that file when the network or parsing fails. Video and subtitle
 * downloads are handed to an Android Java class. Progress comes back through
 * DownloadSubtitleAndVideoProgress into a shared per-URL dictionary, which DownloadContentProgress
 * polls every frame.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;
using MiniJSON;
using Syvelix.BravaVo;

public class DownloadManager : MonoBehaviour
{
	
	private const string EmbeddedWagonThumbsFolder = "Embedded/WagonThumbs";
	
	private AndroidJavaClass _downloadManagerClass;
	
	/// <summary>
	/// Resolution suffix inserted before ".jpg" in thumbnail URLs; it stays empty until Awake fills
	/// it.
	/// </summary>
	private string _currentThumbResolutionSuffix = string.Empty;

	/// <summary>
	/// Once set, AlertForbidenMainJson logs nothing more for the rest of this component's life.
	/// </summary>
	private bool characterJsonDownloadFirstAtempt;

	/// <summary>
	/// Progress state for one content download: -1 means failed, 0 to 99 means running, and 100 or
	/// more counts as finished.
	/// </summary>
	public class DownloadInfo
	{
		public DownloadInfo(int progress, int sizeInBytes)
		{
			this.Progress = progress;
			this.SizeInBytes = sizeInBytes;
		}

		public int Progress
		{
			get;
			set;
		}

		public int SizeInBytes
		{
			get;
			set;
		}

		/// <summary>
		/// Maps the percentage to 0..1, so a Progress of 50 gives 0.5.
		/// </summary>
		public float GetProgress()
		{
			return (float)this.Progress / 100f;
		}

		public bool IsOnProgress()
		{
			return this.Progress >= 0 && this.Progress < 100;
		}

		public bool IsFailed()
		{
			return this.Progress == -1;
		}
	}

	/// <summary>
	/// Keyed by the URL string passed to the Java downloader. Entries are added by
	/// DownloadSubtitleAndVideoProgress and removed by DownloadContent, DownloadContentProgress and
	/// StopAllContentDownloads.
	/// </summary>
	private Dictionary<string, DownloadInfo> SubtitleAndVideoProgress
	{
		get;
		set;
	}

	private static DownloadManager _instance = null;

	/// <summary>
	/// Awake normally sets the instance; if it is read earlier, the scene is searched once, and
	/// null is returned if nothing is found.
	/// </summary>
	public static DownloadManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (DownloadManager)FindObjectOfType(typeof(DownloadManager));
				if (_instance == null)
				{
					Debug.LogWarning("[DownloadManager] Something is realy wrong here!");
				}
			}
			return _instance;
		}
	}

	private void Awake()
	{
		// Keeps this component alive across scene loads, so the cached Java class and the progress
		// dictionary persist.
		DontDestroyOnLoad(this);
		_instance = this;
		this._currentThumbResolutionSuffix = PortabilityConstraints.GetThumbResolutionSuffix();
	}

	/// <summary>
	/// Replaces every ".jpg" in the URL. With a suffix "_hd", "x/a.jpg" becomes "x/a_hd.jpg".
	/// </summary>
	public string GetImageURL(string imageUrl)
	{
		string suffixedExtension = this._currentThumbResolutionSuffix + ".jpg";
		return imageUrl.Replace(".jpg", suffixedExtension);
	}

	/// <summary>
	/// Tries three sources in order: a thumbnail embedded in Resources, then a file already on
	/// disk, then a fresh download to filePath. The last two are read through WWW as a file URL.
	/// </summary>
	public IEnumerator DownloadImage(string filePath, string imageUrl, Texture2D texture, Action successHandler, Action errorHandler, bool addSuffix = true)
	{
		string filename = Path.GetFileNameWithoutExtension(filePath);
		string resourcesPath = "Embedded/WagonThumbs/" + PortabilityConstraints.GetEmbeddedThumbsResolutionFolder() + "/" + filename;
		TextAsset asset = Resources.Load(resourcesPath, typeof(TextAsset)) as TextAsset;
		if (asset != null)
		{
			texture.LoadImage(asset.bytes);
			Resources.UnloadAsset(asset);
			// A loaded texture with height of 1 or less is not accepted here, so control falls
			// through to the disk and network path instead of reporting success.
			if (texture.height > 1)
			{
				texture.filterMode = FilterMode.Bilinear;
				successHandler.Fire();
				yield break;
			}
		}
		if (!File.Exists(filePath))
		{
			// With addSuffix false the URL is used as given, so callers can request images that
			// have no resolution variants.
			string url = (!addSuffix) ? imageUrl : this.GetImageURL(imageUrl);
			// The outcome of the download is not inspected here; success or failure is decided by
			// whether the file then loads with a height above 1.
			yield return StartCoroutine(Instance.DownloadToFile(url, filePath, 4096, null));
		}
		using (WWW www = new WWW("file://" + filePath))
		{
			yield return www;
			try
			{
				if (www.error == null)
				{
					www.LoadImageIntoTexture(texture);
					if (texture.height > 1)
					{
						texture.filterMode = FilterMode.Bilinear;
						successHandler.Fire();
					}
					else
					{
						errorHandler.Fire();
					}
				}
				else
				{
					Debug.Log("[DownloadManager] Error: Could not load " + filePath + ". " + www.error);
					errorHandler.Fire();
				}
			}
			catch (Exception e)
			{
				Debug.Log("[DownloadManager] Error: Could not load " + filePath + ". " + e.Message);
				errorHandler.Fire();
			}
		}
	}

	/// <summary>
	/// FileMode.Create overwrites an existing file. Returns false, after logging, if any step
	/// throws.
	/// </summary>
	public bool SaveFile(byte[] bytes, string filePath)
	{
		bool result = false;
		try
		{
			using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
			{
				fileStream.Write(bytes, 0, bytes.Length);
				fileStream.Close();
			}
			result = true;
		}
		catch (Exception ex)
		{
			Debug.Log("[DownloadManager] Error: Could Not Store the file " + filePath + " - " + ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Returns true only when the file existed and was deleted; a missing file gives false without
	/// logging.
	/// </summary>
	public bool EraseFile(string filePath)
	{
		bool result = false;
		try
		{
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
				result = true;
			}
		}
		catch (Exception ex)
		{
			Debug.Log("[DownloadManager] Error: Could Not Delete the file " + filePath + " - " + ex.Message);
		}
		return result;
	}

	/// <summary>
	/// Deletes only the files directly inside the folder; subfolders and the folder itself remain.
	/// Returns true if at least one file was deleted, even if a later deletion throws.
	/// </summary>
	public bool EraseFolder(string folderPath)
	{
		bool result = false;
		try
		{
			string[] files = Directory.GetFiles(folderPath);
			foreach (string file in files)
			{
				if (File.Exists(file))
				{
					File.Delete(file);
					result = true;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log("[DownloadManager] Error: Could Not Delete the file " + folderPath + " - " + ex.Message);
		}
		return result;
	}

	public void LoadCharactersThumbs()
	{
		StartCoroutine(this.WaitAndLoadCharactersThumbs());
	}

	/// <summary>
	/// Polls once per frame until the world bundle is ready, then waits for LoadDataManager to
	/// finish loading character thumbnails.
	/// </summary>
	public IEnumerator WaitAndLoadCharactersThumbs()
	{
		while (!BundlesManager.WorldBundleReady)
		{
			yield return null;
		}
		yield return StartCoroutine(LoadDataManager.Instance.LoadCharactersThumbs());
		yield break;
	}

	/// <summary>
	/// Reports exactly one of three outcomes: connection failure, parse failure, or success after
	/// copying the parsed data into the caller's object.
	/// </summary>
	public IEnumerator DownloadGeoIpData(string url, GeoIpData data, Action successHandler, Action connectionErrorHandler, Action jsonErrorHandler)
	{
		HTTPDownloader downloader = new HTTPDownloader(url);
		yield return StartCoroutine(downloader.Download(null, 0.5f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
			connectionErrorHandler.Fire();
		}
		else
		{
			try
			{
				string jsonString = Encoding.UTF8.GetString(downloader.Bytes);
				GeoIpData geoIpData = GeoIpData.FromJson(jsonString);
				data.Copy(geoIpData);
				successHandler.Fire();
				yield break;
			}
			catch
			{
				Debug.LogWarning("[DownloadManager] Could not parse Json file");
				jsonErrorHandler.Fire();
				yield break;
			}
		}
		yield break;
	}

	/// <summary>
	/// When the cache is missing or forceUpdate is set, the network is tried first, and a good
	/// response is parsed, copied into response and cached as text. Otherwise, or if that attempt
	/// fails, the cached file is read if it existed when the call began. errorHandler fires only
	/// when neither source yields a parsed response.
	/// </summary>
	public IEnumerator DownloadCharacterResponse(string localFilePath, string url, CharacterResponse response, bool forceUpdate, Action successHandler, Action errorHandler)
	{
		bool localFileExists = File.Exists(localFilePath);
		if (!localFileExists || forceUpdate)
		{
			HTTPDownloader downloader = new HTTPDownloader(url);
			yield return StartCoroutine(downloader.Download(null, 1f));
			if (downloader.DownloadState == HTTPDownloader.State.Error)
			{
				// A 403 or 404 raises the one-time MainContentJsonAlert event, then falls through
				// to the cached copy like any other failure.
				if (downloader.DownloadHttpStatusCode == 403 || downloader.DownloadHttpStatusCode == 404)
				{
					AlertForbidenMainJson(url);
				}
				Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
			}
			else
			{
				try
				{
					// The stored text is the decompressed JSON, so later reads from the cache need
					// no decompression.
					string jsonString = IOUtils.DecompressJsonIfNeeded(downloader.Bytes);
					CharacterResponse characterResponse = CharacterResponse.FromJson(jsonString);
					response.Copy(characterResponse);
					File.WriteAllText(localFilePath, jsonString, Encoding.UTF8);
					successHandler.Fire();
					yield break;
				}
				catch
				{
					Debug.LogWarning("[DownloadManager] Could not parse Json file");
				}
			}
		}
		if (localFileExists)
		{
			string jsonString = string.Empty;
			try
			{
				jsonString = File.ReadAllText(localFilePath, Encoding.UTF8);
				CharacterResponse characterResponse = CharacterResponse.FromJson(jsonString);
				response.Copy(characterResponse);
				successHandler.Fire();
			}
			catch
			{
				// Reports what was read from the cache, or that nothing was read, before
				// signalling the error.
				LogEventDownloadMainJsonError(jsonString, url, localFilePath);
				Debug.LogWarning("[DownloadManager] Could not parse Json file");
				errorHandler.Fire();
			}
		}
		else
		{
			errorHandler.Fire();
		}
		yield break;
	}

	/// <summary>
	/// Sends the first and last 100 characters of the unreadable cache for diagnosis. If building
	/// those parameters throws, the event is still logged, without them.
	/// </summary>
	private void LogEventDownloadMainJsonError(string jsonString, string url, string filePath)
	{
		try
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("FileUrl", url);
			parameters.Add("FilePath", filePath);
			if (!string.IsNullOrEmpty(jsonString))
			{
				parameters.Add("IsFileNull", "No");
				parameters.Add("StartingFileContent", jsonString.GetStartingCharacters(100));
				parameters.Add("EndingFileContent", jsonString.GetEndingCharacters(100));
			}
			else
			{
				parameters.Add("IsFileNull", "Yes");
			}
			AnalyticsManager.Instance.LogEvent("Error-DownloadMainJson", parameters, 9, true);
		}
		catch
		{
			AnalyticsManager.Instance.LogEvent("Error-DownloadMainJson", 9);
		}
	}

	/// <summary>
	/// Same network-then-cache flow as DownloadCharacterResponse, except that an unreadable cache
	/// file is deleted, so the next call has to download.
	/// </summary>
	public IEnumerator DownloadVideoResponse(string localFilePath, string url, VideoResponse response, bool forceUpdate, Action successHandler, Action errorHandler)
	{
		bool localFileExists = File.Exists(localFilePath);
		if (!localFileExists || forceUpdate)
		{
			HTTPDownloader downloader = new HTTPDownloader(url);
			yield return StartCoroutine(downloader.Download(null, 1f));
			if (downloader.DownloadState == HTTPDownloader.State.Error)
			{
				Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
			}
			else
			{
				try
				{
					string jsonString = IOUtils.DecompressJsonIfNeeded(downloader.Bytes);
					VideoResponse videoResponse = VideoResponse.FromJson(jsonString);
					response.Copy(videoResponse);
					File.WriteAllText(localFilePath, jsonString, Encoding.UTF8);
					successHandler.Fire();
					yield break;
				}
				catch
				{
					Debug.LogWarning("[DownloadManager] Could not parse Json file");
				}
			}
		}
		if (localFileExists)
		{
			try
			{
				string jsonString = File.ReadAllText(localFilePath, Encoding.UTF8);
				VideoResponse videoResponse = VideoResponse.FromJson(jsonString);
				response.Copy(videoResponse);
				successHandler.Fire();
			}
			catch
			{
				Debug.LogWarning("[DownloadManager] Could not parse Json file exists");
				FileHelper.DeleteFile(localFilePath);
				errorHandler.Fire();
			}
		}
		else
		{
			errorHandler.Fire();
		}
		yield break;
	}

	/// <summary>
	/// Copies only fileCrc, bundleCrc and version into outProperties. On any failure it only logs,
	/// leaving outProperties unchanged, and gives no callback.
	/// </summary>
	public IEnumerator DownloadBundlesProperties(string url, AssetBundleProperties outProperties)
	{
		HTTPDownloader downloader = new HTTPDownloader(url);
		yield return StartCoroutine(downloader.Download(null, 1f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
			yield break;
		}
		try
		{
			string jsonString = Encoding.UTF8.GetString(downloader.Bytes);
			AssetBundleProperties properties = AssetBundleProperties.FromJson(jsonString);
			outProperties.fileCrc = properties.fileCrc;
			outProperties.bundleCrc = properties.bundleCrc;
			outProperties.version = properties.version;
		}
		catch
		{
			Debug.LogWarning("[DownloadManager] Could not parse Json file");
		}
		yield break;
	}

	/// <summary>
	/// The caller reads the result from outProperties; the feedback actions report download errors
	/// only, with no internet told apart from other errors.
	/// </summary>
	public IEnumerator DownloadBundlesProperties(string localFilePath, string url, BundlesProperties outProperties, Action connectionErrorFeedback, Action genericErrorFeedback)
	{
		HTTPDownloader downloader = new HTTPDownloader(url);
		yield return StartCoroutine(downloader.Download(null, 1f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			if (downloader.DownloadError == HTTPDownloader.Error.NoInternet)
			{
				connectionErrorFeedback.Fire();
			}
			else
			{
				genericErrorFeedback.Fire();
			}
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
		}
		else
		{
			try
			{
				string jsonString = Encoding.UTF8.GetString(downloader.Bytes);
				BundlesProperties properties = BundlesProperties.FromJson(jsonString);
				outProperties.ShallowCopy(properties);
				File.WriteAllText(localFilePath, jsonString, Encoding.UTF8);
			}
			catch
			{
				Debug.LogWarning("[DownloadManager] Could not parse Json file");
			}
		}
		// The fallback depends only on outProperties' validity. A failed download or parse leads
		// to the cached file only if outProperties was not already valid.
		if (!outProperties.IsValid())
		{
			try
			{
				string jsonString = File.ReadAllText(localFilePath, Encoding.UTF8);
				BundlesProperties lastProperties = BundlesProperties.FromJson(jsonString);
				outProperties.ShallowCopy(lastProperties);
			}
			catch
			{
				Debug.LogWarning("[DownloadManager] Could not parse Json file (fallback)");
			}
		}
		yield break;
	}

	/// <summary>
	/// Like the bundle variant: copies crc and version, and on failure leaves outProperties as it
	/// was, with only a log message.
	/// </summary>
	public IEnumerator DownloadZipProperties(string url, AssetZipProperties outProperties)
	{
		HTTPDownloader downloader = new HTTPDownloader(url);
		yield return StartCoroutine(downloader.Download(null, 1f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
			yield break;
		}
		try
		{
			string jsonString = Encoding.UTF8.GetString(downloader.Bytes);
			AssetZipProperties properties = AssetZipProperties.FromJson(jsonString);
			outProperties.crc = properties.crc;
			outProperties.version = properties.version;
		}
		catch
		{
			Debug.LogWarning("[DownloadManager] Could not parse Json file");
		}
		yield break;
	}

	/// <summary>
	/// Download, then the cached file if outProperties is still not valid, as in the
	/// BundlesProperties overload, but with no error callbacks.
	/// </summary>
	public IEnumerator DownloadZipsProperties(string localFilePath, string url, ZipProperties outProperties)
	{
		HTTPDownloader downloader = new HTTPDownloader(url);
		yield return StartCoroutine(downloader.Download(null, 1f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
		}
		else
		{
			try
			{
				string jsonString = Encoding.UTF8.GetString(downloader.Bytes);
				ZipProperties properties = ZipProperties.FromJson(jsonString);
				outProperties.ShallowCopy(properties);
				File.WriteAllText(localFilePath, jsonString, Encoding.UTF8);
			}
			catch
			{
				Debug.LogWarning("[DownloadManager] Could not parse Json file");
			}
		}
		if (!outProperties.IsValid())
		{
			try
			{
				string jsonString = File.ReadAllText(localFilePath, Encoding.UTF8);
				ZipProperties lastProperties = ZipProperties.FromJson(jsonString);
				outProperties.ShallowCopy(lastProperties);
			}
			catch
			{
				Debug.LogWarning("[DownloadManager] Could not parse Json file (fallback)");
			}
		}
		yield break;
	}

	/// <summary>
	/// Streams the response straight to pathToSave in chunks of bufferSize bytes. Success or
	/// failure is only logged, so callers must check the file themselves.
	/// </summary>
	private IEnumerator DownloadToFile(string url, string pathToSave, int bufferSize, Action<float, int, int> progressionFeedback)
	{
		HTTPDownloader downloader = new HTTPDownloader(url, pathToSave, bufferSize);
		yield return StartCoroutine(downloader.Download(progressionFeedback, 1f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
		}
		else
		{
			Debug.Log("[DownloadManager] Download OK!");
		}
		yield break;
	}

	public IEnumerator DownloadGenericFile(string url, string pathToSave, int bufferSize, Action<float, int, int> progressionFeedback)
	{
		yield return StartCoroutine(this.DownloadToFile(url, pathToSave, bufferSize, progressionFeedback));
		yield break;
	}

	public IEnumerator DownloadBundleToFile(string url, string pathToSave, long crc, Action<float, int, int> progressionFeedback, Action connectionErrorFeedback, Action genericErrorFeedback, Action corruptedFileErrorFeedback)
	{
		// Downloads in 256 KiB chunks. The downloader's running CRC is compared with the expected
		// value, and on a mismatch the file is deleted so it cannot be used as a bundle.
		HTTPDownloader downloader = new HTTPDownloader(url, pathToSave, 262144);
		yield return StartCoroutine(downloader.Download(progressionFeedback, 0.75f));

		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			if (downloader.DownloadError == HTTPDownloader.Error.NoInternet)
			{
				connectionErrorFeedback.Fire();
				Debug.LogWarning("[DownloadManager] Download error. Could not download " + url + " No interet");
			}
			else
			{
				genericErrorFeedback.Fire();
				Debug.LogWarning("[DownloadManager] Download error. Could not download " + url + " error");
			}
		}
		else if (downloader.Crc != crc)
		{
			corruptedFileErrorFeedback.Fire();
			FileHelper.DeleteFile(pathToSave);
			Debug.LogError("[DownloadManager] Corrupted File. URL: " + url);
		}
		else
		{
			Debug.Log("[DownloadManager] Download OK!");
		}
		yield break;
	}

	/// <summary>
	/// Unlike DownloadBundleToFile, every download error, whether connection or not, is reported
	/// through connectionErrorFeedback.
	/// </summary>
	public IEnumerator DownloadZipToFile(string url, string pathToSave, long crc, Action<float, int, int> progressionFeedback, Action connectionErrorFeedback, Action corruptedFileErrorFeedback)
	{
		HTTPDownloader downloader = new HTTPDownloader(url, pathToSave, 262144);
		yield return StartCoroutine(downloader.Download(progressionFeedback, 0.75f));
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			connectionErrorFeedback.Fire();
			Debug.LogWarning("[DownloadManager] Download error. Could not download " + url);
		}
		else if (downloader.Crc != crc)
		{
			corruptedFileErrorFeedback.Fire();
			FileHelper.DeleteFile(pathToSave);
			Debug.LogError("[DownloadManager] Corrupted File. URL: " + url + " CRC: " + downloader.Crc + " CRC2: " + crc);
		}
		else
		{
			Debug.Log("[DownloadManager] Download OK!");
		}
		yield break;
	}

	/// <summary>
	/// Subtitles are tracked without a status or size callback, so only the video download updates
	/// the caller's status.
	/// </summary>
	public IEnumerator DownloadSubtitles(VideoData.Url url, string pathToSave)
	{
		if (url.hasSubtitle)
		{
			yield return StartCoroutine(DownloadContent(url, pathToSave, null, null, ".srt"));
		}
		yield break;
	}

	/// <summary>
	/// Runs sequentially: subtitles finish, or fail, before the video download begins.
	/// </summary>
	public IEnumerator DownloadVideoAndSubtitles(VideoData.Url url, string pathToSave, VideoManager.VideoStatus status, Action<int> sizeResult, string fileExtension = "")
	{
		yield return StartCoroutine(DownloadSubtitles(url, pathToSave));
		yield return StartCoroutine(DownloadContent(url, pathToSave, status, sizeResult, fileExtension));
		yield break;
	}

	/// <summary>
	/// When fileExtension is given, the URL's extension and the saved path's extension are both
	/// replaced. For example, "v/a.mp4" with ".srt" becomes "v/a.srt".
	/// </summary>
	public IEnumerator DownloadContent(VideoData.Url url, string pathToSave, VideoManager.VideoStatus status, Action<int> sizeResult, string fileExtension = "")
	{
		string stringUrl = url.url;
		
		if (!string.IsNullOrEmpty(fileExtension))
		{
			stringUrl = stringUrl.Replace(Path.GetExtension(stringUrl), fileExtension);
			pathToSave = FileHelper.ReplaceExtension(pathToSave, fileExtension);
		}
		
		
		if (!PlatformUtils.IsConnected())
		{
			Debug.Log("[DownloadManager] No connection available. Please, check the device internet connectivity");
			DownloadContentFailed(stringUrl, status);
			// Waits a second before ending, so a caller retrying in a loop does not retry every
			// frame while offline.
			yield return new WaitForSeconds(1f);
			yield break;
		}
		
		if (File.Exists(pathToSave))
		{
			Debug.Log("[DownloadManager] File: " + pathToSave + " already downloaded. Skipping download...");
			// An existing file ends the coroutine at once, without touching status or calling
			// sizeResult.
			yield break;
		}
		
		Debug.Log("[DownloadManager] Starting download: " + stringUrl + "\nFile Path: " + pathToSave);
		
		if (this.SubtitleAndVideoProgress == null)
		{
			this.SubtitleAndVideoProgress = new Dictionary<string, DownloadInfo>();
		}
		// Drops any progress left from an earlier download of this URL, so the wait loop below
		// only sees reports for this run.
		if (this.SubtitleAndVideoProgress.ContainsKey(stringUrl))
		{
			this.SubtitleAndVideoProgress.Remove(stringUrl);
		}
		
		// Downloads start only outside the editor; in the editor the coroutine ends here without
		// any callback.
		if (!Application.isEditor)
		{
			if (_downloadManagerClass == null)
			{
				_downloadManagerClass = new AndroidJavaClass("com.syvelix.bravavo.download.DownloadManager");
			}
			
			// The svm flag on the URL chooses which Java entry point performs the download.
			if (url.svm)
			{
				_downloadManagerClass.CallStatic("SVMDownload", stringUrl, pathToSave);
			}
			else
			{
				_downloadManagerClass.CallStatic("Download", stringUrl, pathToSave);
			}
			
			yield return StartCoroutine(DownloadContentProgress(stringUrl, status, sizeResult));
		}
	}

	/// <summary>
	/// First waits until a progress report for the URL arrives; a first report below 0 counts as
	/// failure. While the entry stays between 0 and 99, its fraction is copied into status each
	/// frame.
	/// </summary>
	private IEnumerator DownloadContentProgress(string stringUrl, VideoManager.VideoStatus status, Action<int> sizeResult)
	{
		if (!Application.isEditor)
		{
			System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
			stopWatch.Start();
			while (!this.SubtitleAndVideoProgress.ContainsKey(stringUrl))
			{
				yield return null;
			}
			bool downloadStartedSuccessfully = this.SubtitleAndVideoProgress.ContainsKey(stringUrl) && this.SubtitleAndVideoProgress[stringUrl].Progress >= 0;
			if (downloadStartedSuccessfully)
			{
				while (this.SubtitleAndVideoProgress.ContainsKey(stringUrl) && this.SubtitleAndVideoProgress[stringUrl].IsOnProgress())
				{
					if (status != null)
					{
						status.Progress = this.SubtitleAndVideoProgress[stringUrl].GetProgress();
					}
					yield return null;
				}
				// A missing entry here also counts as failure; StopAllContentDownloads clears the
				// dictionary mid-download, which ends up in this case.
				if (this.SubtitleAndVideoProgress.ContainsKey(stringUrl) && !this.SubtitleAndVideoProgress[stringUrl].IsFailed())
				{
					stopWatch.Stop();
					this.DownloadContentSuccess(stringUrl, stopWatch.ElapsedMilliseconds, status, sizeResult);
				}
				else
				{
					this.DownloadContentFailed(stringUrl, status);
				}
			}
			else
			{
				this.DownloadContentFailed(stringUrl, status);
			}
		}
		// Removal comes after DownloadContentSuccess, because that method reads the size and final
		// progress from this entry.
		if (this.SubtitleAndVideoProgress.ContainsKey(stringUrl))
		{
			this.SubtitleAndVideoProgress.Remove(stringUrl);
		}
		yield break;
	}

	private void DownloadContentSuccess(string stringUrl, long elapsedMilliseconds, VideoManager.VideoStatus status, Action<int> sizeResult)
	{
		if (status != null)
		{
			status.State = VideoManager.VideoState.Downloaded;
			status.Progress = this.SubtitleAndVideoProgress[stringUrl].GetProgress();
		}
		// The size comes from the first report for this URL, since later reports update only
		// Progress.
		int sizeInBytes = this.SubtitleAndVideoProgress[stringUrl].SizeInBytes;
		LogAnalyticsVideoDownload(elapsedMilliseconds, sizeInBytes);
		if (sizeResult != null)
		{
			sizeResult(sizeInBytes);
		}
	}

	private void DownloadContentFailed(string stringUrl, VideoManager.VideoStatus status)
	{
		Debug.LogWarning("[DownloadManager] Download failed: " + stringUrl);
		if (status != null)
		{
			status.State = VideoManager.VideoState.Empty;
		}
	}

	/// <summary>
	/// Java downloads are stopped and local tracking is cleared only outside the editor; in the
	/// editor only the log line runs.
	/// </summary>
	public void StopAllContentDownloads()
	{
		Debug.Log("[DownloadManager] Stoping content downloads...");
		if (!Application.isEditor)
		{
			if (this._downloadManagerClass == null)
			{
				this._downloadManagerClass = new AndroidJavaClass("com.syvelix.bravavo.download.DownloadManager");
			}
			this._downloadManagerClass.CallStatic("StopAllDownloads", new object[0]);
			if (this.SubtitleAndVideoProgress != null && this.SubtitleAndVideoProgress.Count > 0)
			{
				this.SubtitleAndVideoProgress.Clear();
			}
		}
	}

	/// <summary>
	/// The rate is bytes per millisecond: 2,000,000 bytes in 4,000 ms is logged as "500.00". The
	/// event name carries the current location code. Downloads that report no size are not logged.
	/// </summary>
	private static void LogAnalyticsVideoDownload(long elapsedMilliseconds, int totalBytes)
	{
		if (totalBytes > 0)
		{
			string locationCode = LocationProvider.Instance.CurrentContentLocation.LocationCode;
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			float byteRate = (float)totalBytes / elapsedMilliseconds;
			parameters["ByteRate"] = byteRate.ToString("0.00");
			AnalyticsManager.Instance.LogEvent("Video Download - ByteRate " + locationCode, parameters, AnalyticsManager.TYPE_FLURRY, true);
		}
	}

	/// <summary>
	/// Takes a JSON object with "url", "progress" and "sizeInBytes". The first report for a URL
	/// creates its entry with the size; later reports update only Progress. DownloadContentProgress
	/// keeps waiting until this method has added the URL.
	/// </summary>
	public void DownloadSubtitleAndVideoProgress(string jsonResponse)
	{
		Dictionary<string, object> progressData = Json.Deserialize(jsonResponse) as Dictionary<string, object>;
		string url = DictionaryUtils.GetString(progressData, "url");
		int progress = (int)DictionaryUtils.GetLong(progressData, "progress");
		int sizeInBytes = (int)DictionaryUtils.GetLong(progressData, "sizeInBytes");
		if (!this.SubtitleAndVideoProgress.ContainsKey(url))
		{
			this.SubtitleAndVideoProgress.Add(url, new DownloadInfo(progress, sizeInBytes));
		}
		else
		{
			this.SubtitleAndVideoProgress[url].Progress = progress;
		}
	}
	
	/// <summary>
	/// The flag is never reset here, so only the first forbidden or missing main JSON per manager
	/// lifetime is reported.
	/// </summary>
	public void AlertForbidenMainJson(string url)
	{
		if (!characterJsonDownloadFirstAtempt)
		{
			characterJsonDownloadFirstAtempt = true;
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("locationCode", LocationProvider.Instance.CurrentContentLocation.LocationCode);
			parameters.Add("url", url);
			AnalyticsManager.Instance.LogEvent("MainContentJsonAlert", parameters, 5, true);
		}
	}

}
