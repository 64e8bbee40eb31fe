/*
 * Loads the character catalogue for the current content location, first from the cached file and
 * then from the web. It records which characters are new or changed since the last load. Init must
 * run first, because Load builds its cache path from the location folder that Init sets. The
 * cached result becomes the baseline, so the web result is compared against it and then replaces
 * it; IsNew and HasNewContent report that comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WagonCharacterDataProvider
    {
        private const string UrlBase = "http://content.example/bravavo_android/cn/data/";
        private const string MainJsonName = "bravavo_main_v2.json";
        private const string CacheFolder = "WagonCharacterJson";
        /// <summary>
        /// A single shared instance, created by the static initializer, which callers reach through
        /// Instance.
        /// </summary>
        public static WagonCharacterDataProvider _instance = new WagonCharacterDataProvider();
        private CharacterResponse _characterResponse;
        /// <summary>
        /// Ids of characters whose id and version pair was not in the previous catalogue; each web
        /// load that has a baseline refills it.
        /// </summary>
        private HashSet<string> _charactersUpdated = new HashSet<string>();
        private string _cacheFolder;
        /// <summary>
        /// True when the last compare found a different character count, so removals count as new
        /// content even when no id is new.
        /// </summary>
        private bool _jsonsSizeDifferent;

        public CharacterResponse CharacterResponse
        {
            get
            {
                return _characterResponse;
            }
        }
        public static WagonCharacterDataProvider Instance
        {
            get
            {
                return _instance;
            }
        }
        public void Init()
        {
            _cacheFolder = CacheFolder + "/" + LocationProvider.Instance.CurrentContentLocation.LocationCode;

            if (!Directory.Exists(Application.persistentDataPath + "/" + _cacheFolder))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + _cacheFolder);
            }
        }

        public CharacterData GetCharacterById(string characterId)
        {
            if (_characterResponse != null && _characterResponse.data != null && _characterResponse.data.characters != null)
            {
                foreach (CharacterData character in _characterResponse.data.characters)
                {
                    if (character.id == characterId)
                    {
                        return character;
                    }
                }
            }
            return null;
        }

        public bool HasNewContent()
        {
            return _charactersUpdated.Count > 0 || _jsonsSizeDifferent;
        }

        public bool IsNew(string characterId)
        {
            return _charactersUpdated.Contains(characterId);
        }

        private string GetJsonUrl()
        {
            return UrlBase + MainJsonName;
        }

        public IEnumerator Load()
        {
            string localPath = Application.persistentDataPath + "/" + _cacheFolder + "/" + MainJsonName;
            CharacterResponse localCharacterResponse = new CharacterResponse();
            string jsonUrl = GetJsonUrl();

            if (File.Exists(localPath))
            {
                // On success the cached catalogue becomes _characterResponse, the baseline that
                // the web result below is compared against.
                IEnumerator downloadLocalMainJson = DownloadManager.Instance.DownloadCharacterResponse(localPath, jsonUrl, localCharacterResponse, false, () =>
                {
                    _characterResponse = localCharacterResponse;
                }, () =>
                {
                    Debug.LogError("[WagonCharacterDataProvider] Error loading main data from web");
                });
                while (downloadLocalMainJson.MoveNext())
                {
                    yield return downloadLocalMainJson.Current;
                }
            }

            CharacterResponse remoteCharacterResponse = new CharacterResponse();
            IEnumerator downloadMainJson = DownloadManager.Instance.DownloadCharacterResponse(localPath, jsonUrl, remoteCharacterResponse, true, () =>
            {
                // Compares against whatever baseline exists. That is the cached file's catalogue
                // or, if that read failed, the result of an earlier load.
                ProcessCharacterResponse(_characterResponse, remoteCharacterResponse);
            }, () =>
            {
                Debug.LogError("[WagonCharacterDataProvider] Error loading main data from web");
            });
            while (downloadMainJson.MoveNext())
            {
                yield return downloadMainJson.Current;
            }
        }

        /// <summary>
        /// With no previous response, nothing is marked updated, and the new response simply
        /// replaces it. When comparing, the count check is made once, even for an empty catalogue.
        /// </summary>
        private void ProcessCharacterResponse(CharacterResponse currentCharacterResponse, CharacterResponse newCharacterResponse)
        {
            if (currentCharacterResponse != null)
            {
                _charactersUpdated.Clear();
                foreach (CharacterData character in newCharacterResponse.data.characters)
                {
                    if (IsNew(currentCharacterResponse, character))
                    {
                        _charactersUpdated.Add(character.id);
                    }
                }
                // Example: a previous catalogue of 12 and a new one of 11 sets this true, even
                // though no id is added to the updated set.
                _jsonsSizeDifferent = newCharacterResponse.data.characters.Count != currentCharacterResponse.data.characters.Count;
            }
            
            _characterResponse = newCharacterResponse;
        }

        private bool IsNew(CharacterResponse characterResponse, CharacterData character)
        {
            if (characterResponse != null)
            {
                foreach (CharacterData currentCharacter in characterResponse.data.characters)
                {
                    // A match needs both the same id and the same version, so a character whose
                    // version goes from 3 to 4 counts as new.
                    if (character.id == currentCharacter.id && character.version == currentCharacter.version)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
