using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The first promocode reply: {"subscription_free_days", "free_days"}. Missing or unreadable values are 0.
/// </summary>
public class PromocodeProperties
{
	public int subscription_free_days;
	public int free_days;

	public static PromocodeProperties FromJson(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
		PromocodeProperties properties = new PromocodeProperties();
		properties.subscription_free_days = (int)DictionaryUtils.GetLong(dict, "subscription_free_days");
		properties.free_days = (int)DictionaryUtils.GetLong(dict, "free_days");
		return properties;
	}
}
