/*
 * Settings row that asks for confirmation before freeing space. Confirming erases all videos,
 * deletes badge info and resets the video badge state, in that order.
 */
using UnityEngine;

using Syvelix.BravaVo;

public class ListItemFreeSpace : FeatureBase
{
	private const string name = "FreeSpaceItem";

	public UILabel				_title;
		
	public SettingsScreenListButton	_button;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("SettingsMenuItemVideoControlls");
		
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	}

	public void TouchNotificationHandler()
	{
		LogFeatureHit(name, ContextState.Settings);
		// Only the right button ("Yes") gets an action; the left ("No") gets null, so declining
		// runs nothing in this class.
		WindowsManager.Instance.ShowAlertPopup("SettingsMenuItemVideoControlls", "AlertPopupEraseAllVideosMsg", "No", "Yes", null, RightButtonAction);
	}

	private void RightButtonAction()
	{
		VideoManager.Instance.EraseAllVideos();
		BadgeManager.DeleteBadgeInfo();
		VideoManager.Instance.ResetVideoBadgeState();

		// The random TV button is disabled only when videos are not streamed and that button
		// instance exists.
		if (!VideoManager.Instance.StreamVideos && RandomTvButton.Instance != null)
			RandomTvButton.Instance.Disable();
	}
}
