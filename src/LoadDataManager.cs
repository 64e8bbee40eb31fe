/*
 * Drives the content load: resolving the content location, fetching the character catalogue, then
 * each character's video list and thumbnail. LoadGeoIpModule must finish first, because its
 * closing Init gives the three providers their location-based folders. LoadCharacterJson then
 * fills the catalogue that LoadCharacters and LoadCharactersThumbs walk. Awake stores the check
 * time in PlayerPrefs as a tick string, and CheckForUpdate opens the load screen once more than
 * thirty minutes have passed.
 */
using Syvelix.BravaVo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadDataManager : MonoBehaviour
{
    private static LoadDataManager _instance;
    private LocationProvider _locationProvider;
    private long _lastUpdateCheckInTicks;
    /// <summary>
    /// Thirty minutes in ticks: 600,000,000 ticks per minute times 30 is 18,000,000,000.
    /// </summary>
    private long UPDATE_DELTA_TIME = TimeSpan.TicksPerMinute * 30;

    public static LoadDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(LoadDataManager)) as LoadDataManager;

                if (_instance == null)
                {
                    Debug.LogWarning("LoadDataManager: Something is realy wrong here!");
                }
            }
            return _instance;
        }
    }

    private long LastUpdateCheckInTicks
    {
        get
        {
           // Zero marks the cached value as unread, as InitLastUpdateCheckInTicks sets it, so the
           // next read reloads the stored string.
           if (_lastUpdateCheckInTicks == 0)
            {
                _lastUpdateCheckInTicks = Convert.ToInt64(PlayerPrefs.GetString("LastUpdateCheckInTicks"));
            }
            return _lastUpdateCheckInTicks;
        }
    }

    void Awake()
    {
        _locationProvider = LocationProvider.Instance;
        InitLastUpdateCheckInTicks();
    }

    void Init()
    {
        WagonCharacterDataProvider.Instance.Init();
        WagonVideoDataProvider.Instance.Init();
        WagonTextureDataProvider.Instance.Init();
    }

      public void CheckForUpdate()
    {
        if ((DateTime.Now.Ticks - LastUpdateCheckInTicks) > UPDATE_DELTA_TIME)
        {
            WindowsManager.Instance.ShowLoadNewDataScreen();
        }
    }

      public IEnumerator LoadGeoIpModule(Action noInternet, Action serverError)
    {
        int attempts = 0;
        bool error;
        do
        {
            // Reset on each pass so only a callback from this attempt can force another; the loop
            // repeats until a resolve reports no error.
            error = false;
            if (attempts > 0)
            {
                // Retries wait twice the attempt count in seconds, with the count capped at five:
                // 2, 4, 6, 8, 10, then 10 for every later retry.
                yield return new WaitForSeconds(2 * (attempts > 5 ? 5 : attempts));
            }

            yield return StartCoroutine(_locationProvider.ResolveContentLocation(() =>
            {
                error = true;
                if (noInternet != null)
                {
                    noInternet();
                }
            },
            () =>
            {
                error = true;
                if (serverError != null)
                {
                    serverError();
                }
            }));

            attempts++;
        }
        while (error);
        // Init reads the resolved content location, so it runs only after a resolve without
        // errors.
        _instance.Init();
     }

     public IEnumerator LoadCharacterJson(Action noInternet, Action<bool> finished)
     {
        int attemps = 0;
        do
        {
            // The first two passes stay silent; noInternet fires before each pass from the third
            // on, that is, after two loads left no catalogue.
            if (attemps > 1)
            {
                if (noInternet != null)
                {
                    noInternet();
                }
            }

            // The first pass waits zero seconds, and later passes use the same capped backoff. The
            // loop ends only once the provider holds a catalogue.
            yield return new WaitForSeconds(2 * (attemps > 5 ? 5 : attemps));
            yield return StartCoroutine(WagonCharacterDataProvider.Instance.Load());
            attemps++;
        } while (WagonCharacterDataProvider.Instance.CharacterResponse == null);

        if (finished != null)
        {
            bool hasNewContent = WagonCharacterDataProvider.Instance.HasNewContent();
            finished(hasNewContent);
        }
    }

    public IEnumerator LoadCharacters()
    {
        VideoManager.Instance.MakeVideoListCopy();
        VideoManager.Instance.ClearVideoList();

        foreach (CharacterData character in WagonCharacterDataProvider.Instance.CharacterResponse.data.characters)
        {
            // Characters that the catalogue compare marked new or changed are loaded with
            // forceUpdate set.
            bool isNew = WagonCharacterDataProvider.Instance.IsNew(character.id);
            yield return StartCoroutine(WagonVideoDataProvider.Instance.Load(character, isNew));
        }

        WagonManager.CreateDirectories();

        RefreshGroups();
        VideoManager.Instance.EraseVideosFromRemovedCharacters();
        VideoManager.Instance.EraseVideosRemovedFromCharacters();
    }

    public void RefreshGroups()
    {
        foreach (KeyValuePair<string, VideoGroupResponse> group in WagonVideoDataProvider.Instance.VideoGroupResponses)
        {
            foreach (VideoGroupResponse.VideoGroup onlineGroup in group.Value.groups)
            {
                int groupsTotal = WagonCharacterDataProvider.Instance.CharacterResponse.data.characters.Count;
                // Walks backwards so RemoveAt does not shift indices still to be visited. It drops
                // every character whose id matches a group id in a different character's group
                // response, and keeps the character that owns the response.
                for (int i = groupsTotal - 1; i >= 0; i--)
                {
                    string currentGroupCheckOn = WagonCharacterDataProvider.Instance.CharacterResponse.data.characters[i].id;
                    if (currentGroupCheckOn != group.Key
                        && currentGroupCheckOn == onlineGroup.id)
                    {
                        WagonCharacterDataProvider.Instance.CharacterResponse.data.characters.RemoveAt(i);
                    }
                }
            }
        }

        WagonGroupManager.CreateDirectories();
    }

    public IEnumerator LoadCharactersThumbs()
    {
        foreach (CharacterData character in WagonCharacterDataProvider.Instance.CharacterResponse.data.characters)
        {
            yield return StartCoroutine(WagonTextureDataProvider.Instance.Load(character));
        }
    }

    public void InitLastUpdateCheckInTicks()
    {
        _lastUpdateCheckInTicks = 0;
        // Storing the current time starts the thirty minutes from this call, and zeroing the field
        // makes the getter read the new value.
        PlayerPrefs.SetString("LastUpdateCheckInTicks", DateTime.Now.Ticks+"");
        PlayerPrefs.Save();
    }

    public void ClearPlayerPrefs()
    {
        Debug.Log("[LoadDataManager] PlayerPrefs cleared!");
        PlayerPrefs.DeleteAll();
    }
}
