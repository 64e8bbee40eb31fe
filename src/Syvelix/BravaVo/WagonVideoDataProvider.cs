/*
 * Downloads and caches each character's video list, keyed by character id, with a per-character
 * status. On success it registers the character's videos with the video manager. When the
 * catalogue puts the character in a group, it builds a group response, and that response's image
 * URL replaces the character's own. Init must run once the content location is known, because the
 * cache path it sets includes the location code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Syvelix.BravaVo
{
public class WagonVideoDataProvider
    {
        public static WagonVideoDataProvider _instance = new WagonVideoDataProvider();
        private const string JsonFolder = "WagonVideoJsons";
        private Dictionary<string, VideoResponse> _videoResponses = new Dictionary<string, VideoResponse>();
        private string _jsonFolder;
        public Dictionary<string, VideoGroupResponse> VideoGroupResponses
        {
            get
            {
                return _videoGroupResponses;
            }
        }
        /// <summary>
        /// Filled by Load for grouped characters; LoadDataManager.RefreshGroups reads it to remove
        /// catalogue entries that match another character's groups.
        /// </summary>
        private Dictionary<string, VideoGroupResponse> _videoGroupResponses = new Dictionary<string, VideoGroupResponse>();
        private Dictionary<string, WagonAssetStatus> _status = new Dictionary<string, WagonAssetStatus>();

        public static WagonVideoDataProvider Instance
        {
            get
            {
                return _instance;
            }
        }

        public void Init()
        {
            _jsonFolder = JsonFolder + "/" + LocationProvider.Instance.CurrentContentLocation.LocationCode;
            if (!Directory.Exists(Application.persistentDataPath + "/" + _jsonFolder))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + _jsonFolder);
            }
        }

        public WagonAssetStatus GetStatus(string characterId)
        {
            if (_status.ContainsKey(characterId)) 
            {
                return _status[characterId];
            }

            // An unknown id reads as loading, the same as one still in progress.
            return WagonAssetStatus.LOADING;
        }

        public VideoResponse GetVideoResponseById(string key)
        {
            VideoResponse ret;
            try
            {
                // A missing key throws, and the exception is caught and logged so that callers get
                // null instead.
                ret = _videoResponses[key];
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                ret = null;
            }
            return ret;
        }

        public IEnumerator Load(CharacterData character, bool forceUpdate = false)
        {
            _status[character.id] = WagonAssetStatus.LOADING;
            string localFilePath = JsonWebUrl2FileUrl(character.collectionUrl);
            VideoResponse videoResponse = new VideoResponse();
            IEnumerator downloadVideoResponse = DownloadManager.Instance.DownloadVideoResponse(localFilePath, character.collectionUrl, videoResponse, forceUpdate, () =>
            {
                // The catalogue's character id wins over the id in the downloaded JSON, so the
                // response is stored and labelled under the catalogue id.
                if (string.Compare(character.id, videoResponse.data.id) != 0)
                {
                    Debug.LogWarning("Wrong character id: \"" + videoResponse.data.id + "\" in json " + character.collectionUrl);

                    videoResponse.data.id = character.id;
                }

                _videoResponses[character.id] = videoResponse;
                _status[character.id] = WagonAssetStatus.SUCCESS;

                VideoManager.Instance.AddCharacterVideos(character.id);

                // This runs after the catalogue is loaded, because the group lookup goes through
                // the catalogue's group data.
                CharacterGroupData group = WagonCharacterDataProvider.Instance.CharacterResponse.groupCollectionData.GetCharacterGroup(character.id);
                if (group != null)
                {
                    _videoGroupResponses[character.id] = VideoGroupResponse.FromVideoResponse(videoResponse, group);
                }

                // Only this character's entry can match, so the group image URL is copied onto
                // both the catalogue entry and the stored response; a character without a group
                // response keeps its own image.
                foreach (KeyValuePair<string, VideoGroupResponse> kp in _videoGroupResponses)
                {
                    if (character.id == kp.Key)
                    {
                        character.imageUrl = kp.Value.imageUrl;
                        _videoResponses[character.id].data.imageUrl = kp.Value.imageUrl;
                    }
                }

            }, () =>
            {
                _status[character.id] = WagonAssetStatus.ERROR;
            });
            while (downloadVideoResponse.MoveNext())
            {
                yield return downloadVideoResponse.Current;
            }
        }

        private string JsonWebUrl2FileUrl(string url)
        {
            // Keeps the URL's last segment including its leading slash; for a URL ending in
            // "/list.json", the path is the persistent data path, then the location folder, then
            // "/list.json".
            return Application.persistentDataPath + "/" + _jsonFolder + url.Substring(url.LastIndexOf("/"));
        }
       
    }
}
