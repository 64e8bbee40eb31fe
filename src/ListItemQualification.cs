/*
 * Settings row that, when touched, logs a feature hit and calls the Java method "rateApp" on the
 * current Android activity.
 */
using UnityEngine;

public class ListItemQualification : FeatureBase
{
	private const string name = "QualificationItem";
	public UILabel				_title;
	public SettingsScreenListButton	_button;

	private AndroidJavaObject	_activityInstance;

	private void Awake()
	{
		if(LocationProvider.Instance != null)
			_title.text = LocationProvider.Instance.GetString("SettingsMenuItemQualification");
		
		_button = _button.GetComponent<SettingsScreenListButton>();
		_button.TouchNotification = TouchNotificationHandler;
	
		// The activity is fetched once in Awake from UnityPlayer.currentActivity. The using block
		// disposes only the class wrapper, so the activity reference stays in the field.
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			_activityInstance = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void TouchNotificationHandler()
	{
		LogFeatureHit(name, ContextState.Settings);
		// If no activity was found, a touch only logs the feature hit.
		if(_activityInstance != null)
		{
			Debug.Log("rateApp");
			_activityInstance.Call("rateApp");
		}
	}
}
