/*
 * Runs the lesson list scene. Awake reads the lesson file and gives each button its lesson and
 * click handler. Activation sets up the title, list clipping and back button once. The number of
 * lessons opened is counted while the scene is enabled and logged when it is disabled. The Android
 * back key and the back button both return to the playground.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;
using MiniJSON;

public class LearnToDrawGameController : MiniGameBase, ISceneLifeCycleListener
{
	public BackButton _backButton;
	public GameObject _listParent;
	public UILabel _title;
	public LearnToDrawButton[] _learnToDrawButtonArray;
	private bool _androidBackPressed = false;
	/// <summary>
	/// This flag is static, so it outlives the instance. InitializeGame runs again only after
	/// Destroyed clears it, which keeps the back handler from being added twice.
	/// </summary>
	private static bool _awaked;
	private int _selectedVideos = 0;

	public float _marginSize = 300f;

	private void Awake()
	{
		base.Awake();
		SceneManager.RegisterLifeCycleListener(this.gameObject,this);

		string json = IOUtils.GetFileContent(Application.persistentDataPath + "/MiniGames/LearnToDraw/learn_to_draw.json");
		var lessons = Json.Deserialize(json) as List<object>;
		if(_learnToDrawButtonArray != null && _learnToDrawButtonArray.Length > 0 && lessons != null && lessons.Count > 0)
		{
			// Buttons and lessons are paired by index, and only when the counts match. Otherwise
			// no button gets a lesson or a handler.
			if(_learnToDrawButtonArray.Length == lessons.Count)
			{
				for (int i = 0; i < _learnToDrawButtonArray.Length; i++) 
				{
					Dictionary<string, object> dictionariedData = lessons[i] as Dictionary<string, object>;
					_learnToDrawButtonArray[i].Clicked = ClickedButton;
					_learnToDrawButtonArray[i].SetLearnToDrawInfo(LearnToDrawButtonInfo.FromDictionary(dictionariedData));
				}
			}
		}
	}

	private void OnEnable()
	{
		base.OnEnable ();

		_selectedVideos = 0;
	}

	private void OnDisable()
	{
		LogPlayed (_selectedVideos.ToString());
	}

	private void Update()
	{
		// Fires once per activation; Activated clears the flag.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp (KeyCode.Escape) && !_androidBackPressed) {
			_androidBackPressed = true;
			this.GoToPlaygroundHandler ();
		}
	}
	 
	
	public void Activated(bool reuse, string lastSceneName)
	{
		if (!_awaked) {
			InitializeGame();
		}

		_androidBackPressed = false;

	}
	
	public void Desactived()
	{
		
	}
	
	public void Destroyed()
	{
		
		_awaked = false;
	}

	private void GoToPlaygroundHandler()
	{
		if(AudioManager.Instance != null) AudioManager.Instance.Play("Back");

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: LearnToDrawGame");
		
		SceneManager.Instance.LoadScene( SceneData.SceneCategory.Playground , true);
	}

	private void ClickedButton()
	{
		_selectedVideos ++;

		LogLevelChanged (_selectedVideos.ToString());
	}

	private void SetupListParent()
	{
		// The clip region is the base width minus _marginSize. Example: a base width of 1280 and
		// the default 300 leave 980.
		_listParent.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, ScreenUtils.Instance.BaseWidth - this._marginSize, ScreenUtils.Instance.BaseHeight);
		_listParent.GetComponent<UIScrollView>().ResetPosition();
	}
	
	private void SetupButtons()
	{
		this._backButton.TouchNotification += this.GoToPlaygroundHandler;
	}

	public void InitializeGame()
	{
		_awaked = true;

		if(LocationProvider.Instance != null)
		{
			_title.text = LocationProvider.Instance.GetString("LearnToDrawGameTitleKey");
		}

		SetupListParent ();


		SetupButtons ();
	}
}
