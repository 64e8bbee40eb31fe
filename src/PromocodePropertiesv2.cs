using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The second promocode reply: {"subscription_days", "trial_days"}. Missing or unreadable values are 0.
/// </summary>
public class PromocodePropertiesv2
{
	public int subscription_days;
	public int trial_days;

	public static PromocodePropertiesv2 FromJson(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
		PromocodePropertiesv2 properties = new PromocodePropertiesv2();
		properties.subscription_days = (int)DictionaryUtils.GetLong(dict, "subscription_days");
		properties.trial_days = (int)DictionaryUtils.GetLong(dict, "trial_days");
		return properties;
	}

	/// <summary>
	/// A reply in this form grants days; otherwise the first form is read.
	/// </summary>
	public bool IsValid()
	{
		return subscription_days > 0 || trial_days > 0;
	}
}
