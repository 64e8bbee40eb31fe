/*
 * PhoneData holds a phone record with ddd, number and carrierId, read from JSON through MiniJSON.
 * Every field starts as an empty string, so input that is not a JSON object gives a record whose
 * three fields are empty.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class PhoneData
	{
		public string ddd;
		public string number;
		public string carrierId;

		public PhoneData()
		{
			ddd = string.Empty;
			number = string.Empty;
			carrierId = string.Empty;
		}

		public static PhoneData FromJson(string json)
		{
			// The as cast gives null for JSON that is not an object, and FromDictionary handles
			// that null.
			Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			return FromDictionary(dict);
		}

		public static PhoneData FromDictionary(Dictionary<string, object> dictionariedData)
		{
			PhoneData data = new PhoneData();
			if (dictionariedData != null)
			{
				data.ddd = DictionaryUtils.GetString(dictionariedData, "ddd");
				data.number = DictionaryUtils.GetString(dictionariedData, "number");
				data.carrierId = DictionaryUtils.GetString(dictionariedData, "carrierId");
			}
			return data;
		}
	}
}
