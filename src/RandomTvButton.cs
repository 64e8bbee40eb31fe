/*
 * A TV button that stays visible only while VideoManager reports available videos. Awake hides it
 * at once. Enable or Refresh show it again once videos exist. A click logs analytics for the TV
 * mode and then plays a random video. The static instance is cleared on destroy.
 */
using UnityEngine;

public class RandomTvButton : FeatureBase
{
    // Game instance singleton.
    private static RandomTvButton _instance;
    public UIAnchor _anchor;

    public static RandomTvButton Instance { get { return _instance; } }

    private void Awake()
    {
        _instance = this;
        Disable();
    }

    private void OnClick()
    {
		LogFeatureHit(this.name, FeatureBase.ContextState.World);

        AnalyticsManager.Instance.CurrentCharacter = "TV";
        AnalyticsManager.Instance.WatchedCharacter();
        // The event carries the current available-video count and is logged before PlayRandom
        // starts playback.
        AnalyticsManager.Instance.LogEvent("tv_mode", MixpanelTool.BuildTVClickedEvent(VideoManager.Instance.GetAvailableVideosCount()));
        VideoManager.Instance.PlayRandom();
    }
    
    public void Disable()
    {
        _anchor.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Only ever shows the button; when there are no videos it leaves the current visibility as it
    /// is, unlike Refresh.
    /// </summary>
    public void Enable()
	{
        if (VideoManager.Instance != null && VideoManager.Instance.HasAvailableVideos())
        {
            _anchor.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
    }
	
	/// <summary>
	/// Unlike Enable, this also hides the button when VideoManager is missing or has no videos.
	/// </summary>
	public void Refresh()
	{
        if (VideoManager.Instance != null && VideoManager.Instance.HasAvailableVideos()){
            _anchor.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else{
            Disable();
        }	
    }

    void OnDestroy()
    {
		_instance = null;
    }
}
