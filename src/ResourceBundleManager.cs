/*
 * Drives one BundleDownloader at a time as a component. SetupBundle builds the downloader and
 * hooks its callbacks, Load starts its download coroutine, and the callbacks report back through
 * NotifyDownloadProgress, NotifyJsonDownloaded and NotifyDownloadFinished. Load sets the
 * _executingDownloading flag and any finish clears it; IsReady needs the flag clear and a loaded
 * bundle.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class ResourceBundleManager : MonoBehaviour {
    private string _bundleURL;
    private bool _executingDownloading;
    private BundleDownloader _downloader;

    public System.Action NotifyJsonDownloaded;
    public System.Action<float, int, int> NotifyDownloadProgress;
    public System.Action<bool> NotifyDownloadFinished;

    public bool ExecutingDownloading { get { return _executingDownloading; } }

    public AssetBundle Bundle { get { return _downloader == null ? null : _downloader.Bundle; } }

    /// <summary>
    /// Each call builds a new downloader; the previous one's download is stopped and its bundle
    /// unloaded first.
    /// </summary>
    public void SetupBundle(string bundleURL, string bundleName, BundleInformation bundleInformation) {
        StopAllCoroutines();
        Unload();
        // Cleared here because the stopped coroutine will not report the finish that would
        // otherwise clear it.
        _executingDownloading = false;
        _bundleURL = bundleURL;

        _downloader = new BundleDownloader(this, _bundleURL, bundleInformation, false, false, false);
        if (_downloader != null) {
            _downloader.NotifyInternetError += InternetError;
            _downloader.NotifyCorruptedFileError += CorruptedFileError;
            // Generic errors share the internet error handler, so both report failure in the same
            // way.
            _downloader.NotifyGenericError += InternetError;
            _downloader.NotifyProgress += SetProgress;
            _downloader.NotifyJsonDownloaded += PropertiesDownloaded;
            _downloader.NotifySuccess += DownloadSuccessful;
        }
    }

    public void Load() {
        // Skips when nothing is set up, the bundle is already loaded or a download is running, so
        // repeated calls start only one download.
        if (_downloader != null && _downloader.Bundle == null && !_executingDownloading) {
            _executingDownloading = true;
            StartCoroutine(_downloader.Download());
        }
    }
    
    public void Unload() {
        if (_downloader != null) {
            _downloader.Unload(true);
        }
    }

    public bool IsReady() {
        if (_downloader != null && !_executingDownloading && _downloader.Bundle != null) {
            return true;
        }

        return false;
    }

    public bool HasCache() {
        return _downloader != null && _downloader.HasCache();
    }

    public bool HasNewVersion() {
        return _downloader != null && _downloader.HasNewVersion();
    }

    /// <summary>
    /// Each finish handler clears the flag before notifying, so a listener may call Load again
    /// after a failure.
    /// </summary>
    private void InternetError() {
        _executingDownloading = false;
        if (NotifyDownloadFinished != null) {
            NotifyDownloadFinished(false);
        }
    }

    private void CorruptedFileError() {
        _executingDownloading = false;
        if (NotifyDownloadFinished != null) {
            NotifyDownloadFinished(false);
        }
    }

    private void DownloadSuccessful() {
        _executingDownloading = false;
        if (NotifyDownloadFinished != null) {
            NotifyDownloadFinished(true);
        }
    }

    private void SetProgress(float progress, int bytesRead, int totalBytes) {
        if (NotifyDownloadProgress != null) {
            NotifyDownloadProgress(progress, bytesRead, totalBytes);
        }
    }

    private void PropertiesDownloaded() {
        NotifyJsonDownloaded.Fire();
    }
}
