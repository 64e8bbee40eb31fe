/*
 * Holds a geolocation lookup result that FromJson fills from a JSON object using MiniJSON. Fields
 * absent from the JSON keep the constructor's defaults of empty strings and zero numbers. Copy
 * overwrites every field from another instance.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace Syvelix.BravaVo
{
	public class GeoIpData
	{
		public string ip;
		public double latitude;
		public double longitude;
		public int status_code;
		public string status_message;
		public string city_name;
		public string country_code;
		public string country_name;
		public string region_name;
		public string region_code;

		public GeoIpData()
		{
			ip = string.Empty;
			latitude = 0;
			longitude = 0;
			status_code = 0;
			status_message = string.Empty;
			city_name = string.Empty;
			country_code = string.Empty;
			country_name = string.Empty;
			region_name = string.Empty;
			region_code = string.Empty;
		}

		/// <summary>
		/// Assigns field by field, so strings are shared references, and a null argument throws
		/// NullReferenceException.
		/// </summary>
		public void Copy(GeoIpData data)
		{
			ip = data.ip;
			latitude = data.latitude;
			longitude = data.longitude;
			status_code = data.status_code;
			status_message = data.status_message;
			city_name = data.city_name;
			country_code = data.country_code;
			country_name = data.country_name;
			region_name = data.region_name;
			region_code = data.region_code;
		}

		public static GeoIpData FromJson(string json)
		{
			// A top-level value that is not a JSON object makes this null, and the first
			// ContainsKey call then throws NullReferenceException.
			var deserialized = Json.Deserialize(json) as Dictionary<string, System.Object>; 

			GeoIpData data = new GeoIpData ();

			// Each as-cast leaves its field null when the JSON value is not a string, replacing
			// the empty default.
			if (deserialized.ContainsKey ("ip"))
				data.ip = deserialized ["ip"] as string;

			// A whole number is parsed as long and any other number as double; both convert.
			if (deserialized.ContainsKey ("latitude"))
				data.latitude = System.Convert.ToDouble (deserialized ["latitude"]);

			if (deserialized.ContainsKey ("longitude"))
				data.longitude = System.Convert.ToDouble (deserialized ["longitude"]);

			// The unboxing needs an exact long, so a fractional or string status_code throws
			// InvalidCastException, and a JSON null gives NullReferenceException.
			if (deserialized.ContainsKey ("status_code"))
				data.status_code = (int)((long)deserialized ["status_code"]);

			if (deserialized.ContainsKey ("status_message"))
				data.status_message = deserialized ["status_message"] as string;

			if (deserialized.ContainsKey ("city_name"))
				data.city_name = deserialized ["city_name"] as string;

			if (deserialized.ContainsKey ("country_code"))
				data.country_code = deserialized ["country_code"] as string;

			if (deserialized.ContainsKey ("country_name"))
				data.country_name = deserialized ["country_name"] as string;

			if (deserialized.ContainsKey ("region_name"))
				data.region_name = deserialized ["region_name"] as string;

			if (deserialized.ContainsKey ("region_code"))
				data.region_code = deserialized ["region_code"] as string;

			return data;
		}
	}
}
