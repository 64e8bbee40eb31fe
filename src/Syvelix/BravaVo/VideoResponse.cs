/*
 * Holds one character's video list reply with a success flag and a message, built from JSON text
 * or from an already parsed dictionary. Copy shares the source's data object, while DeepCopy
 * copies its contents. isReady is true only when at least one video is present.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo 
{
	public class VideoResponse
	{
		private bool _success;
		private string _message;
		private VideoCollection _data;		
		
		public VideoResponse ()
		{
			_success = false;
		    _message = string.Empty;
            _data = new VideoCollection();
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
		public VideoCollection data 
		{
			get { return _data; }
			set { _data = value; }
		}
		
		public void Copy(VideoResponse response)
        {
			// The data reference is assigned, not copied, so later changes made through either
			// response show in both.
			_success = response.success;
			_message = response.message;
			_data = response.data;	
		}
		/// <summary>
		/// DeepCopy copies into the existing data object (a new one if an earlier copy dropped it)
		/// when the source has data, and drops this response's data when the source has none.
		/// </summary>
		public void DeepCopy(VideoResponse response)
		{
			_success = response.success;
			_message = response.message;
			
			if(response.data != null)
			{
                if(_data == null) _data = new VideoCollection();
                _data.DeepCopy(response.data);
			}
			else
			{
				_data = null;
			}
		}

        public static VideoResponse FromJson(string json)
        {
            // A top-level value that is not a JSON object casts to null here, and FromDictionary
            // then returns the default response, with success false and an empty message.
            var parsedData = Json.Deserialize(json) as Dictionary<string, object>;
            return FromDictionary(parsedData);
        }

        public static VideoResponse FromDictionary(Dictionary<string, object> dictionariedData)
        {
            VideoResponse response = new VideoResponse();
            if (dictionariedData != null)
            {
                response.success = DictionaryUtils.GetBool(dictionariedData, "success", false);
                response.message = DictionaryUtils.GetString(dictionariedData, "message");
                // The "data" key must be present, since the dictionary indexer throws when it is
                // missing; a value that is not an object reaches VideoCollection.FromDictionary as
                // null.
                response.data = VideoCollection.FromDictionary(dictionariedData["data"] as Dictionary<string, object>);
            }

            return response;
        }

        public bool isReady()
        {
            return (_data != null && _data.videos != null && _data.videos.Length > 0);
        }
	}
}
