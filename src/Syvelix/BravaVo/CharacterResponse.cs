/*
 * Turns a MiniJSON-deserialized response, made of nested Dictionary<string, object> and
 * List<object> values, into typed character, character group and video collection objects.
 * CharacterResponse.FromJson deserializes the text, and FromDictionary reads success and message,
 * then passes the same "data" dictionary to both CharacterCollection and CharacterGroupCollection.
 * Each collection walks its list and builds one item per entry through that item type's
 * FromDictionary, and string fields are read with DictionaryUtils.GetString. VideoCollection
 * parses its videos through VideoData.FromDictionary and can later be narrowed to a set of ids
 * with FilterVideos.
 */
using System;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    /// <summary>
    /// Wraps the character list; it stays null unless FromDictionary finds a "characters" key.
    /// </summary>
    public class CharacterCollection
    {
        private List<CharacterData> _characters;

        public CharacterCollection()
        {
            _characters = null;
        }

        public List<CharacterData> characters
        {
            get { return _characters; }
            set { _characters = value; }
        }

        public static CharacterCollection FromDictionary(Dictionary<string, object> dictionariedData)
        {
            CharacterCollection result = new CharacterCollection();

            // The value under "characters" must be a list, because the cast result's Count is read
            // without a null check.
            if (dictionariedData != null && dictionariedData.ContainsKey("characters"))
            {
                List<object> data = dictionariedData["characters"] as List<object>;
                CharacterData[] characters = new CharacterData[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    // A list entry that is not a dictionary reaches CharacterData.FromDictionary
                    // as null.
                    Dictionary<string, object> dictionariedCharacterData = data[i] as Dictionary<string, object>;
                    characters[i] = CharacterData.FromDictionary(dictionariedCharacterData);
                }
                // A fresh list is created and filled from the array, so the result never shares
                // storage with the parsed data.
                result.characters = new List<CharacterData>();
                result.characters.AddRange(characters);
            }
            return result;
        }
    }

    /// <summary>
    /// All fields start as empty strings rather than null, so a record created without parsing can
    /// be read without null checks.
    /// </summary>
    public class CharacterData
    {
        private string _id;
        private string _version;
        private string _name;
        private string _imageUrl;
        private string _bannerImageUrl;
        private string _collectionUrl;

        public CharacterData()
        {
            _id = string.Empty;
            _version = string.Empty;
            _name = string.Empty;
            _imageUrl = string.Empty;
            _bannerImageUrl = string.Empty;
            _collectionUrl = string.Empty;
        }

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        public string bannerImageUrl
        {
            get { return _bannerImageUrl; }
            set { _bannerImageUrl = value; }
        }

        public string collectionUrl
        {
            get { return _collectionUrl; }
            set { _collectionUrl = value; }
        }

        public static CharacterData FromDictionary(Dictionary<string, object> dictionariedData)
        {
            // Each property is read from the JSON key of the same name.
            CharacterData result = new CharacterData();

            result.id = DictionaryUtils.GetString(dictionariedData, "id");
            result.version = DictionaryUtils.GetString(dictionariedData, "version");
            result.name = DictionaryUtils.GetString(dictionariedData, "name");
            result.imageUrl = DictionaryUtils.GetString(dictionariedData, "imageUrl");
            result.bannerImageUrl = DictionaryUtils.GetString(dictionariedData, "bannerImageUrl");
            result.collectionUrl = DictionaryUtils.GetString(dictionariedData, "collectionUrl");

            return result;
        }
    }

    /// <summary>
    /// The group array stays null until FromDictionary finds a "groupOfCharacters" key.
    /// </summary>
    public class CharacterGroupCollection
    {
        private CharacterGroupData[] _characterGroups;

        public CharacterGroupCollection()
        {
            _characterGroups = null;
        }

        public CharacterGroupData[] characterGroups
        {
            get { return _characterGroups; }
            set { _characterGroups = value; }
        }

        public CharacterGroupData GetCharacterGroup(string characterId)
        {
            // Linear search that returns the first group whose mainCharacter equals characterId,
            // or null if none matches. characterGroups must be non-null, as it is after a
            // successful FromDictionary.
            for (int i = 0; i < _characterGroups.Length; i++)
            { 
                if (_characterGroups[i].mainCharacter == characterId)
                {
                    return _characterGroups[i];
                }
            }
            
            return null;
        }
        
        public static CharacterGroupCollection FromDictionary(Dictionary<string, object> dictionariedData)
        {
            CharacterGroupCollection result = new CharacterGroupCollection();

            // Reads from the same "data" dictionary that CharacterCollection parses, so one
            // response yields both views.
            if (dictionariedData != null && dictionariedData.ContainsKey("groupOfCharacters"))
            { 
                List<object> data = dictionariedData["groupOfCharacters"] as List<object>;
                CharacterGroupData[] groups = new CharacterGroupData[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    Dictionary<string, object> dictionariedChGData = data[i] as Dictionary<string, object>;
                    groups[i] = CharacterGroupData.FromDictionary(dictionariedChGData);
                }

                result.characterGroups = groups;
            }

            return result;
        }
    }
    
    /// <summary>
    /// One group of characters led by mainCharacter, with its own image and a per-character list of
    /// banners and video ids.
    /// </summary>
    public class CharacterGroupData
    {
        private string _name;
        private string _imageUrl;
        private string _mainCharacter;
        private CharacterList[] _characterArray;

        public CharacterGroupData()
        {
            _name = string.Empty;
            _imageUrl = string.Empty;
            _mainCharacter = string.Empty;
            _characterArray = null;
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        public string mainCharacter
        {
            get { return _mainCharacter; }
            set { _mainCharacter = value; }
        }

        public CharacterList[] characterArray
        {
            get { return _characterArray; }
            set { _characterArray = value; }
        }
        
        public static CharacterGroupData FromDictionary(Dictionary<string, object> dictionariedData)
        {
            CharacterGroupData result = new CharacterGroupData();

            result.name = DictionaryUtils.GetString(dictionariedData, "name");
            result.imageUrl = DictionaryUtils.GetString(dictionariedData, "imageUrl");
            result.mainCharacter = DictionaryUtils.GetString(dictionariedData, "mainCharacter");
            
            // characterArray stays null when "charactersList" is missing; the value under that key
            // must be a list.
            if (dictionariedData != null && dictionariedData.ContainsKey("charactersList"))
            {
                List<object> data = dictionariedData["charactersList"] as List<object>;
                CharacterList[] characters = new CharacterList[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    Dictionary<string, object> dictionariedCharacterData = data[i] as Dictionary<string, object>;
                    characters[i] = CharacterList.FromDictionary(dictionariedCharacterData);
                }
                result.characterArray = characters;
            }
            
            return result;
        }
        
        /// <summary>
        /// One character inside a group, holding the ids of the videos that belong to it.
        /// </summary>
        public class CharacterList
        {
            private string _id;
            private string _bannerImageUrl;
            private string[] _videoList;
            
            public CharacterList()
            {
                _id = string.Empty;
                _bannerImageUrl = string.Empty;
                _videoList = null;
            }
            
            public string id
            {
                get { return _id; }
                set { _id = value; }
            }

            public string bannerImageUrl
            {
                get { return _bannerImageUrl; }
                set { _bannerImageUrl = value; }
            }

            public string[] videoList
            {
                get { return _videoList; }
                set { _videoList = value; }
            }
            
            public static CharacterList FromDictionary(Dictionary<string, object> dictionariedData)
            {
                CharacterList result = new CharacterList();
                result.id = DictionaryUtils.GetString(dictionariedData, "id");
                result.bannerImageUrl = DictionaryUtils.GetString(dictionariedData, "bannerImageUrl");
            
                // videoList stays null without a "videoList" key. Each entry is turned into text
                // with ToString, so a numeric id such as 42 becomes "42".
                if (dictionariedData != null && dictionariedData.ContainsKey("videoList"))
                {
                    List<object> data = dictionariedData["videoList"] as List<object>;
                    string[] videoList = new string[data.Count];
                    for (int i = 0; i < data.Count; i++)
                    {
                        videoList[i] = data[i].ToString();
                    }
                    result.videoList = videoList;
                }
                
                return result;
            }
        }
    }

    /// <summary>
    /// The constructor gives an empty CharacterCollection but leaves groupCollectionData null until
    /// FromDictionary finds "data".
    /// </summary>
    public class CharacterResponse
    {
        private bool _success;
        private string _message;
        private CharacterGroupCollection _groupCollectionData;
        private CharacterCollection _data;

        public CharacterResponse()
        {
            _success = false;
            _message = string.Empty;
            _data = new CharacterCollection();
        }

        public bool success
        {
            get { return _success; }
            set { _success = value; }
        }

        public string message
        {
            get { return _message; }
            set { _message = value; }
        }

        public CharacterGroupCollection groupCollectionData
        {
            get { return _groupCollectionData; }
            set { _groupCollectionData = value; }
        }

        public CharacterCollection data
        {
            get { return _data; }
            set { _data = value; }
        }

        public void Copy(CharacterResponse response)
        {
            // Copies references only, so this response and the source afterwards share the same
            // data and group collection objects.
            _success = response.success;
            _message = response.message;
            _data = response.data;
            _groupCollectionData = response.groupCollectionData;
        }

        public static CharacterResponse FromJson(string json)
        {
            // The top level of the JSON must be an object; any other shape makes the cast yield
            // null.
            Dictionary<string, object> dictionariedData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            return FromDictionary(dictionariedData);
        }

        public static CharacterResponse FromDictionary(Dictionary<string, object> dictionariedData)
        {
            CharacterResponse response = new CharacterResponse();
            response.success = DictionaryUtils.GetBool(dictionariedData, "success", false);
            response.message = DictionaryUtils.GetString(dictionariedData, "message");

            // Without a "data" key, data stays the empty collection from the constructor and
            // groupCollectionData stays null.
            if (dictionariedData.ContainsKey("data"))
            {
                response.data = CharacterCollection.FromDictionary(dictionariedData["data"] as Dictionary<string, object>);
            
                response.groupCollectionData = CharacterGroupCollection.FromDictionary(dictionariedData["data"] as Dictionary<string, object>);
            }
            return response;
        }
    }
    /// <summary>
    /// A named set of videos with an id and image, filled from a dictionary that must contain a
    /// "videos" list.
    /// </summary>
    public class VideoCollection
    {
        private string _id;
        private string _name;
        private string _imageUrl;
        private VideoData[] _videos;

        public VideoCollection()
        {
            _id = string.Empty;
            _name = string.Empty;
            _imageUrl = string.Empty;
            _videos = null;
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

        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        public VideoData[] videos
        {
            get { return _videos; }
            set { _videos = value; }
        }

        /// <summary>
        /// Clone makes a new array holding the same VideoData objects, so replacing this array, as
        /// FilterVideos does, leaves the source's array intact, while edits to a shared VideoData
        /// show in both.
        /// </summary>
        public void DeepCopy(VideoCollection response)
        {
            _id = response.id;
            _name = response.name;
            _imageUrl = response.imageUrl;

            if (response.videos != null)
            {
                _videos = response.videos.Clone () as VideoData[];
            }
            else
            {
                _videos = null;
            }
        }
        
        public void FilterVideos(string[] videoIds)
        {
            // With no videos, the result is null rather than an empty array.
            if (videos != null && videos.Length >= 1)
            {
                List<VideoData> _listOfVideos = new List<VideoData>();
                _listOfVideos.AddRange(videos);
                
                // A null or empty id list keeps every video, though the videos are still copied
                // into a new array.
                if (videoIds != null && videoIds.Length >= 1)
                {
                    List<string> idsToFilter = new List<string>();
                    idsToFilter.AddRange(videoIds);
                    
                    // Keeps only the videos whose id is listed, in their original order: videos a,
                    // b, c filtered by ids c, a give a, c.
                    _listOfVideos.RemoveAll(item => !idsToFilter.Contains(item.id));
                }
                
                videos = _listOfVideos.ToArray();
            }
            else
            {
                videos = null;
            }
        }

        /// <summary>
        /// A null dictionary yields a collection with empty strings and null videos. A non-null one
        /// must contain "videos", because the indexer throws KeyNotFoundException for a missing
        /// key.
        /// </summary>
        public static VideoCollection FromDictionary(Dictionary<string, object> dictionariedData)
        {
            VideoCollection result = new VideoCollection();

            if (dictionariedData != null)
            {
                result.id = DictionaryUtils.GetString(dictionariedData, "id");
                result.name = DictionaryUtils.GetString(dictionariedData, "name");
                result.imageUrl = DictionaryUtils.GetString(dictionariedData, "imageUrl");

                List<object> data = dictionariedData["videos"] as List<object>;
                VideoData[] videos = new VideoData[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    Dictionary<string, object> dictionariedVideoData = data[i] as Dictionary<string, object>;
                    videos[i] = VideoData.FromDictionary(dictionariedVideoData);
                }
                result.videos = videos;
            }
            return result;
        }
    }
}
