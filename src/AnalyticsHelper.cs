using UnityEngine;

public static class AnalyticsHelper
{
	/// <summary>
	/// The bucket of width step that holds value, e.g. 250 with step 100 gives "200-300".
	/// </summary>
	public static string GetValueRange(float value, float step)
	{
		int from = (int)(Mathf.Floor(value / step) * step);
		return from + "-" + (from + (int)step);
	}
}
