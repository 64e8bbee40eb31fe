/*
 * Holds one video's metadata parsed from a MiniJSON-style dictionary, along with a standard and a
 * high-quality download location. Each location is a Url whose text comes first from an SVM_AES
 * key, which marks it svm, and otherwise from a plain download key. GetCurrentQualityURL picks one
 * of the two according to PortabilityConstraints, and IsEncrypted inspects that choice.
 * Url.GetFinalUrl is a coroutine that can swap the file extension and, for svm locations, waits
 * for SVMClient to return a signed address before passing the final text to the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Syvelix.BravaVo;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class VideoData
    {
        private string _id;
        private string _name;
        private string _description;
        private string _tag;
        private string _accountType;
        private string _imageUrl;
        private string _videoStreamUrl;
        private Url _videoDownloadUrl;
        private Url _videoHQDownloadUrl;
        private long _inclusionDate;
        private long _publishDate;
        private int _duration;

        /// <summary>
        /// Properties start empty or zero and both Url objects exist, so parsed and unparsed
        /// records can be read the same way.
        /// </summary>
        public VideoData()
        {
            id = String.Empty;
            name = String.Empty;
            description = String.Empty;
            tag = String.Empty;
            accountType = String.Empty;
            imageUrl = String.Empty;
            videoStreamUrl = String.Empty;
            videoDownloadUrl = new Url();
            videoHQDownloadUrl = new Url();
            inclusionDate = 0L;
            publishDate = 0L;
            duration = 0;
        }

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string accountType
        {
            get { return _accountType; }
            set { _accountType = value; }
        }

        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        public string videoStreamUrl
        {
            get { return _videoStreamUrl; }
            set { _videoStreamUrl = value; }
        }

        public Url videoDownloadUrl
        {
            get { return _videoDownloadUrl; }
            set { _videoDownloadUrl = value; }
        }

        public Url videoHQDownloadUrl
        {
            get { return _videoHQDownloadUrl; }
            set { _videoHQDownloadUrl = value; }
        }
        
        public long inclusionDate
        {
            set { _inclusionDate = value; }
            get { return _inclusionDate; }
        }
        
        public long publishDate
        {
            set { _publishDate = value; }
            get { return _publishDate; }
        }
        
        public int duration
        {
            set { _duration = value; }
            get { return _duration; }
        }

        /// <summary>
        /// One download location; hasSubtitle defaults to true until FromDictionary overrides it.
        /// </summary>
        public class Url
        {
            public Url()
            {
                url = String.Empty;
                svm = false;
                hasSubtitle = true;
            }

            public string url
            {
                get;
                set;
            }

            public bool svm
            {
                get;
                set;
            }
            
            public bool hasSubtitle
            {
                get;
                set;
            }

            /// <summary>
            /// Must be run as a coroutine. owner hosts the nested signing coroutine, and
            /// OnUrlSigned receives the result once all steps have finished. An empty newExtension
            /// keeps the stored extension.
            /// </summary>
            public IEnumerator GetFinalUrl(MonoBehaviour owner, Action<string> OnUrlSigned, string newExtension = "")
            {
                string finalUrl = url;
                
                if (newExtension != String.Empty)
                {
                    // Replace swaps every occurrence of the extension text, not only the last one:
                    // "clip.mp4" with ".enc" becomes "clip.enc".
                    finalUrl = url.Replace(Path.GetExtension(url), newExtension);
                }

                if (svm)
                {
                    // Waits for the signing coroutine, whose callback overwrites finalUrl, so the
                    // value passed on below is the signed one.
                    yield return owner.StartCoroutine(SVMClient.GetSignedUrl(
                        finalUrl, (string value) => {
                            finalUrl = value;
                        }
                    ));
                }
                
                OnUrlSigned(finalUrl);
            }
        }

        public static VideoData FromDictionary(Dictionary<string, object> dictionariedData)
        {
            VideoData result = new VideoData();

            // A null dictionary returns the defaults from the constructor.
            if (dictionariedData != null)
            {
                result.id = DictionaryUtils.GetString(dictionariedData, "id");
                result.name = DictionaryUtils.GetString(dictionariedData, "name");
                result.description = DictionaryUtils.GetString(dictionariedData, "description");
                result.tag = DictionaryUtils.GetString(dictionariedData, "tag");
                result.accountType = DictionaryUtils.GetString(dictionariedData, "accountType");
                result.imageUrl = DictionaryUtils.GetString(dictionariedData, "imageUrl");
                result.videoStreamUrl = DictionaryUtils.GetString(dictionariedData, "videoStreamUrl");
                result.inclusionDate = DictionaryUtils.GetLong(dictionariedData, "inclusionDate");
                result.publishDate = DictionaryUtils.GetLong(dictionariedData, "publishDate");
                // The duration arrives as a long and is narrowed to int.
                result.duration = (int)DictionaryUtils.GetLong(dictionariedData, "duration");

                // The SVM key is preferred and marks the location as needing signing; if it is
                // empty, the plain key is used and svm is cleared.
                result.videoDownloadUrl.url = DictionaryUtils.GetString(dictionariedData, "SVM_AES_PD_URL");
                result.videoDownloadUrl.svm = true;
                if (String.IsNullOrEmpty(result.videoDownloadUrl.url))
                {
                    result.videoDownloadUrl.url = DictionaryUtils.GetString(dictionariedData, "videoDownloadUrl");
                    result.videoDownloadUrl.svm = false;
                }
                
                result.videoHQDownloadUrl.url = DictionaryUtils.GetString(dictionariedData, "SVM_AES_PD_HQ_URL");
                result.videoHQDownloadUrl.svm = true;
                if (String.IsNullOrEmpty(result.videoHQDownloadUrl.url))
                {
                    result.videoHQDownloadUrl.url = DictionaryUtils.GetString(dictionariedData, "videoHQDownloadUrl");
                    result.videoHQDownloadUrl.svm = false;
                }
                
                // One subscription flag covers both qualities; it defaults to true when the key is
                // absent.
                var hasSubtitle = DictionaryUtils.GetBool(dictionariedData, "hasSubtitle", true);
                
                result.videoDownloadUrl.hasSubtitle = hasSubtitle;
                result.videoHQDownloadUrl.hasSubtitle = hasSubtitle;

            }
            return result;
        }

        public Url GetCurrentQualityURL()
        {
            // The high-quality location is returned when PortabilityConstraints allows
            // high-resolution videos, otherwise the standard one.
            if (PortabilityConstraints.UseHighResolutionVideos())
            {
                return _videoHQDownloadUrl;
            }
            
            return _videoDownloadUrl;
        }
        
        public bool IsEncrypted()
        {
            // Looks at the extension of whichever quality is current: "video.enc" gives true,
            // "video.mp4" gives false.
            return Path.GetExtension(GetCurrentQualityURL().url).Contains(".enc");
        }
    }
}
