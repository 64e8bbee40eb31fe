/*
 * Keeps one unpacked zip folder in step with a remote version. SetupZip stores the URL and the
 * properties (version and CRC). HasCache and HasNewVersion compare the version kept in PlayerPrefs
 * with those properties, and Load starts the DownloadAndExtract coroutine on the MonoBehaviour
 * given to the constructor. The coroutine downloads to a temp file under persistentDataPath, then
 * clears the stored version and the old folder. It unpacks one entry per frame, deletes the temp
 * file and only then writes the new version. The _executingDownloading flag is set in Load and
 * cleared by Finish or by the extract-error path.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// The zip counterpart of ResourceBundleManager: downloads one zip, checks its CRC and unpacks it
/// into its folder. The unpacked version is kept in PlayerPrefs; only one download runs at a time.
/// </summary>
public class ResourceZipManager
{
    private const string ZipsTempFolder = "Temp/Zips";

    private MonoBehaviour _coroutineStarter;
    private string _lastVersionKey;
    private string _extractPath;
    private string _zipUrl;
    private AssetZipProperties _properties;
    private bool _executingDownloading;

    public Action NotifyJsonDownloaded;
    public Action<float, int, int> NotifyDownloadProgress;
    public Action<bool> NotifyDownloadFinished;
    public Action NotifyExtractError;

    public ResourceZipManager(MonoBehaviour coroutineStarter, string name, string extractPath)
    {
        _coroutineStarter = coroutineStarter;
        // PlayerPrefs key of the unpacked version; an empty or missing value means no complete
        // unpack is on disk.
        _lastVersionKey = name + "_zipVersion";
        _extractPath = extractPath;
    }

    public bool ExecutingDownloading { get { return _executingDownloading; } }

    private string LastVersion { get { return PlayerPrefs.GetString(_lastVersionKey, string.Empty); } }

    public void SetupZip(string zipUrl, AssetZipProperties properties)
    {
        _zipUrl = zipUrl;
        _properties = properties;
        if (_properties != null)
        {
            // Raised only when properties were found; with null properties HasNewVersion stays
            // false and nothing is announced.
            NotifyJsonDownloaded.Fire();
        }
    }

    /// <summary>
    /// Some version was unpacked and its folder is still there.
    /// </summary>
    public bool HasCache()
    {
        return !string.IsNullOrEmpty(LastVersion) && Directory.Exists(_extractPath);
    }

    /// <summary>
    /// False while the zip's properties are unknown.
    /// </summary>
    public bool HasNewVersion()
    {
        // Compared as text, so version 3 matches a stored "3"; any difference, higher or lower,
        // counts as new.
        return _properties != null && !string.Equals(_properties.version.ToString(), LastVersion);
    }

    public bool IsReady()
    {
        // With null properties HasNewVersion is false, so an old folder with its version key
        // counts as ready.
        return !_executingDownloading && HasCache() && !HasNewVersion();
    }

    public void Load()
    {
        // With null properties and no cache IsReady is false, so a coroutine still starts and at
        // once finishes with false.
        if (!_executingDownloading && !IsReady())
        {
            _executingDownloading = true;
            _coroutineStarter.StartCoroutine(DownloadAndExtract());
        }
    }

    /// <summary>
    /// The download fills three quarters of the progress and unpacking the rest. The old folder is
    /// removed before unpacking, so a failure leaves nothing that looks current.
    /// </summary>
    private IEnumerator DownloadAndExtract()
    {
        if (_properties == null)
        {
            Finish(false);
            yield break;
        }
        string tempFolder = Application.persistentDataPath + "/" + ZipsTempFolder;
        string zipPath = tempFolder + "/temp_" + FileHelper.GetFileNameFromURL(_zipUrl);
        bool failed = false;
        FileHelper.CheckDirectory(tempFolder);
        // Yielding the nested coroutine waits for it to end; both failure callbacks only set
        // failed, which is read afterwards.
        yield return _coroutineStarter.StartCoroutine(DownloadManager.Instance.DownloadZipToFile(_zipUrl, zipPath, _properties.crc, SetProgress, () => failed = true, () => failed = true));
        if (failed)
        {
            Finish(false);
            yield break;
        }

        // Deleted before the old folder goes, so an unpack stopped midway leaves HasCache false
        // and the next Load unpacks again.
        PlayerPrefs.DeleteKey(_lastVersionKey);
        ZipFile zip = null;
        int count = 0;
        // The && short-circuits: if the old folder cannot be deleted, the zip is never opened, zip
        // stays null and count 0, so the loop is skipped.
        bool extracted = DeleteFolder() && Open(zipPath, out zip, out count);
        for (int i = 0; extracted && i < count; i++)
        {
            extracted = ExtractEntry(zip, i);
            // Example: with count 4 the progress after each entry is 0.8125, 0.875, 0.9375 and
            // 1.0. The loop stops after the first failed entry, but its progress is still
            // reported.
            SetProgress(0.75f + 0.25f * (i + 1) / count, 0, -1);
            yield return null;
        }
        if (zip != null)
        {
            // Closed before the temp file is deleted, because the ZipFile holds the file open.
            zip.Close();
        }
        FileHelper.DeleteFile(zipPath);

        // On failure the partial folder is removed and NotifyExtractError fires instead of
        // NotifyDownloadFinished; the version key stays deleted.
        if (!extracted)
        {
            DeleteFolder();
            _executingDownloading = false;
            NotifyExtractError.Fire();
            yield break;
        }
        // Written last and saved at once, so ready is reported only for a fully unpacked folder.
        PlayerPrefs.SetString(_lastVersionKey, _properties.version.ToString());
        PlayerPrefs.Save();
        Finish(true);
    }

    private bool DeleteFolder()
    {
        try
        {
            if (Directory.Exists(_extractPath))
            {
                Directory.Delete(_extractPath, true);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ResourceZipManager] Could not delete " + _extractPath + ": " + e.Message);
            return false;
        }
    }

    private bool Open(string zipPath, out ZipFile zip, out int count)
    {
        zip = null;
        count = 0;
        try
        {
            // Created first so that Directory.Exists in HasCache holds even for a zip with no
            // entries.
            Directory.CreateDirectory(_extractPath);
            zip = new ZipFile(zipPath);
            count = (int)zip.Count;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ResourceZipManager] Could not open " + zipPath + ": " + e.Message);
            return false;
        }
    }

    private bool ExtractEntry(ZipFile zip, int index)
    {
        try
        {
            ZipEntry entry = zip[index];
            // The entry name is the path inside the zip, so the zip's folder layout is rebuilt
            // under the extract folder.
            string target = Path.Combine(_extractPath, entry.Name);
            if (entry.IsDirectory)
            {
                Directory.CreateDirectory(target);
                return true;
            }
            // Parent folders are made here because a zip need not hold separate directory entries.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (Stream input = zip.GetInputStream(entry))
            using (FileStream output = new FileStream(target, FileMode.Create))
            {
                input.CopyTo(output);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ResourceZipManager] Could not unpack " + _zipUrl + ": " + e.Message);
            return false;
        }
    }

    private void Finish(bool success)
    {
        // Cleared before the callback runs, so a listener may call Load again from inside it.
        _executingDownloading = false;
        if (NotifyDownloadFinished != null)
        {
            NotifyDownloadFinished(success);
        }
    }

    private void SetProgress(float progress, int bytesRead, int totalBytes)
    {
        if (NotifyDownloadProgress != null)
        {
            NotifyDownloadProgress(progress, bytesRead, totalBytes);
        }
    }
}
