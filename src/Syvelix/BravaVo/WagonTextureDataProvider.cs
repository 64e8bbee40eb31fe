/*
 * Downloads each character's thumbnail into a cache folder and keeps the resulting textures by
 * character id, with a per-character status that callers can poll. Init creates the folder that
 * Load writes into. Load sets the status to loading and names the file after the last path segment
 * of the image URL. On completion it either stores the texture as a success or marks an error.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class WagonTextureDataProvider
    {
        public static WagonTextureDataProvider _instance = new WagonTextureDataProvider();
        private const string CacheFolder = "WagonTextures";
        private Dictionary<string, Texture2D> _videoTextures = new Dictionary<string, Texture2D>();
        private Dictionary<string, WagonAssetStatus> _status = new Dictionary<string, WagonAssetStatus>();

        private WagonTextureDataProvider()
        {
        }

        public static WagonTextureDataProvider Instance
        {
            get
            {
                return _instance;
            }
        }
        public void Init()
        {
            if (!Directory.Exists(Application.persistentDataPath + "/" + CacheFolder))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + CacheFolder);
            }
        }

        public WagonAssetStatus GetStatus(string characterId)
        {
            if (_status.ContainsKey(characterId))
            {
                return _status[characterId];
            }

            // An id that was never loaded reports loading, the same as one still in progress.
            return WagonAssetStatus.LOADING;
        }

        public Texture2D GetVideoTextureById(string key)
        {
            // The indexer throws KeyNotFoundException for an id without a successful download, so
            // a success from GetStatus comes first.
            return _videoTextures[key];
        }

        public IEnumerator Load(CharacterData character)
        {
            _status[character.id] = WagonAssetStatus.LOADING;

            Uri uri = new Uri(character.imageUrl);
            // Only the file name is kept, so two characters whose image URLs end in the same name
            // share one cached file.
            string fileName = Path.GetFileName(uri.LocalPath);
            string localFilePath = Application.persistentDataPath + "/" + CacheFolder + "/"  + fileName;

            // This is a 1×1 placeholder; the download callback fills it, and it is stored only on
            // success and destroyed on failure.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            IEnumerator downloadImage = DownloadManager.Instance.DownloadImage(localFilePath, character.imageUrl, texture, () =>
            {
                texture.name = character.id;
                _videoTextures[character.id] = texture;

                _status[character.id] = WagonAssetStatus.SUCCESS;
            }, () =>
            {
                UnityEngine.Object.Destroy(texture);
                _status[character.id] = WagonAssetStatus.ERROR;
            }, true);
            while (downloadImage.MoveNext())
            {
                yield return downloadImage.Current;
            }
        }
    }
}
