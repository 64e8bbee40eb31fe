/*
 * Launches one drawing lesson as an Android activity when tapped, passing it the JSON description
 * that SetLearnToDrawInfo built.
 */
using UnityEngine;
using System;

public class LearnToDrawButton : MonoBehaviour
{
	private string _json;

	public Action Clicked;

	private void OnClick()
	{
		Extensions.Fire(Clicked);
		// ClickVideo runs only from the Select sound's callback, so without an AudioManager
		// instance the lesson is not launched. The Clicked listeners still fire first.
		if(AudioManager.Instance != null) AudioManager.Instance.Play("Select", (t)=>
		{
			this.ClickVideo(t);
		});
	}
 
	private void ClickVideo(string empty)
	{
		// Nothing happens until SetLearnToDrawInfo has stored a non-empty JSON string.
		if(!string.IsNullOrEmpty(_json))
		{
			using (AndroidJavaClass UnityCommon =  new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using AndroidJavaObject currentActivity = UnityCommon.GetStatic<AndroidJavaObject>("currentActivity");
				SceneManager.Instance.DontReturnToWorld = true;
				currentActivity.Call("startLearnToDrawActivity", _json);     
			}
		}
	}

	public void SetLearnToDrawInfo(LearnToDrawButtonInfo learnToDrawButtonInfo)
	{
		if(learnToDrawButtonInfo != null)
		{
			LearnToDrawInfo info = new LearnToDrawInfo();
			info.title = learnToDrawButtonInfo.title;
			info.path = Application.persistentDataPath + "/MiniGames/LearnToDraw/";
			info.frameCount = learnToDrawButtonInfo.frameCount;
			info.fileName = learnToDrawButtonInfo.videoFileFormat;
			info.note = LocationProvider.Instance.GetString("LearnToDrawNoteKey");
			_json = info.ToJson();
		}
	}
}
