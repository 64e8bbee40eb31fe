/// <summary>
/// Type masks for AnalyticsManager.LogEvent, named by destination.
/// </summary>
public static class AnalyticsOptions
{
	public const int FIREBASE = AnalyticsManager.TYPE_FIREBASE;
	public const int FACEBOOK = AnalyticsManager.TYPE_FACEBOOK;
}

/// <summary>
/// BigQuery has no bit of its own; such events go out as Mixpanel events.
/// </summary>
public static class AnalyticsPlatforms
{
	public const int MIXPANEL_AND_BIGQUERY = AnalyticsManager.TYPE_MIXPANEL;
}

public static class mixpanel_event_type
{
	public const int user_event = AnalyticsManager.TYPE_MIXPANEL;
}
