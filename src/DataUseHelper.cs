/*
 * Asks the user to agree to data use before a step, as a coroutine the caller yields on and then
 * reads DataUseAgreed. ShowDataUsePopup clears both flags first. When NeedToHide says so, it skips
 * the popup and counts as agreed. Otherwise it opens the popup with the two handlers and waits
 * frame by frame until either handler sets the closed flag.
 */
using Syvelix.BravaVo;
using System;
using System.Collections;
using UnityEngine;

public class DataUseHelper
{
    public enum DataUseLocation
    {
        Intro = 0,
        DownloadVideo = 1,

        None = 2
    };


    private bool _dataUsePopupClosed;
    private bool _dataUseAgreed;

    public bool DataUseAgreed
    {
        get { return _dataUseAgreed; }
    }

    private void DataUseAgreedHandler()
    {
        _dataUsePopupClosed = true;
        _dataUseAgreed = true;
        Debug.Log("_dataUseAgreed: " + _dataUseAgreed);
    }

    public void DataUseDisagreedHandler()
    {
        _dataUsePopupClosed = true;
        _dataUseAgreed = false;
    }

    public IEnumerator ShowDataUsePopup(DataUseLocation location)
    {
        _dataUsePopupClosed = false;
        _dataUseAgreed = false;

        bool hidePopup = NeedToHide(location);
        
        if (hidePopup)
        {
            _dataUsePopupClosed = true;
            _dataUseAgreed = true;
            Debug.Log("_dataUseAgreed: " + _dataUseAgreed);

            yield break;
        }

        WindowsManager.Instance.ShowDataUseTextPopup(DataUseAgreedHandler, DataUseDisagreedHandler, location);

        while (!_dataUsePopupClosed)
        {
            yield return null;
        }
    }

    private bool NeedToHide(DataUseLocation location)
    {
        // Only Intro has its own stored key; DownloadVideo and None share the other one, so an
        // agreement stored under it counts for both.
        String playerPrefsKey = (location == DataUseLocation.Intro) ? "DataUseTextAgreedIntro" : "DataUseTextAgreed";

        bool userHasAlreadyAgreed = (PlayerPrefs.GetInt(playerPrefsKey, 0) != 0);
        if (userHasAlreadyAgreed || PlatformUtils.IsConnectedViaWifi())
        {
            return true;
        }

        return false;
    }
}
