/*
 * Bridges the game to an Android analytics plugin through a Java class reached over JNI. It
 * forwards events, super properties, custom dimensions and the sampling choice to providers picked
 * by a bit mask. The scene object is found on the first Instance access, which runs Init: that
 * creates the Java bridge, loads persisted counters and watched characters, reads the install date
 * from the plugin and updates the session count. Instance must therefore be touched before any
 * plugin call. Start then launches coroutines that wait for the subscription, scenario and video
 * managers, then send dimensions, super properties and a one-time install event, and draw the
 * Mixpanel sampling. Counters and flags persist in PlayerPrefs across runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour {
	/// <summary>
	/// Fallback chance used by SortMixPanelActivation when the scenario reports a negative rate;
	/// 0.05 selects roughly one device in twenty.
	/// </summary>
	private const float DefaultMixpanelSamplingRate = 0.05f;
	
	//event tags
	public const string LULLABY_WAGON_OPENED = "Abriu Vagão Lullaby";
	public const string LULLABY_WAGON_SONG_PLAYBACK = "LullabySongPlayback";

	//analytics types
	public const int TYPE_FLURRY = 1;
	/// <summary>
	/// Each provider is a separate power-of-two bit so masks combine with |, e.g. TYPE_FLURRY |
	/// TYPE_LOCALYTICS is 1 | 8 = 9, and LogEvent tests membership with &amp;.
	/// </summary>
	public const int TYPE_MIXPANEL = 2;
	public const int TYPE_KIWI = 4;
	public const int TYPE_LOCALYTICS = 8;
	public const int TYPE_FIREBASE = 16;
	public const int TYPE_FACEBOOK = 32;

    /// <summary>
    /// PlayerPrefs keys under which session, install, video and sampling state is kept between
    /// runs.
    /// </summary>
    private const string DAY_OF_INSTALL = "DayOfInstall";
	private const string LAST_LOGIN = "LastLogin";
	private const string SESSION_NUMBER = "SessionNumber";
	private const string NUMBER_OF_VIDEOS_WATCHED = "NumberOfVideosWatched";
	private const string CHARACTERS_WATCHED = "CharactersWatched";
	private const string MIXPANEL_DEVICE_SELECTED = "MixPanelDeviceSelected";
	private const string MIXPANEL_SCENARIO = "MixPanelScenario";
	private const string MIXPANEL_SAMPLING = "MixPanelSampling";
	private const string INSTALLED_KEY = "AlreadyInstalled";

	private AndroidJavaClass _analyticsManagerClass;
	private static AnalyticsManager _instance;
	/// <summary>
	/// Either 255 (sampled) or 0 (not sampled) after a draw; LogEvent uses it as a bit mask against
	/// the provider mask.
	/// </summary>
	private int _deviceSelectedForMixPanel;
	private String _currentCharacter;
	private string _subscriptionPopupType = string.Empty;
	private string _subscriptionTrigger = string.Empty;
	private bool _forceMixpanelSamplingUpdate = false;
	/// <summary>
	/// Stays null off Android, which turns WatchedCharacter into a no-op.
	/// </summary>
	private List<string> _charactersWatched;
	private Dictionary<string, string> _superProperties;
	/// <summary>
	/// Whole days between the plugin's install date and now, computed once in Init.
	/// </summary>
	private int _daysSinceInstall;
	private bool _installedAfterMixpanelUpdate;
	private DateTime _installDate;
	private int _sessionNumber;
	private int _numberOfVideosWatched;
	private bool _nativePopupFlow;
	private bool _isCarrierFlow;
	private bool _hasOptin;

	public string SubscriptionPopupType {
		get { return _subscriptionPopupType; }
		set { _subscriptionPopupType = value; }
	}

	public string SubscriptionTrigger {
		get { return _subscriptionTrigger; }
		set { _subscriptionTrigger = value; }
	}

	public String CurrentCharacter {
		get { return _currentCharacter; }
		set { 
			_currentCharacter = value;
		}
	}

	public bool ForceMixpanelSamplingUpdate {
		set { _forceMixpanelSamplingUpdate = value; }
	}

	public List<string> CharactersWatched {
		get { return _charactersWatched; }
	}

	public int DaysSinceInstall {
		get { return _daysSinceInstall; }
	}

	public bool InstalledAfterMixpanelUpdate {
		get { return _installedAfterMixpanelUpdate; }
	}

	public DateTime InstallDate {
		get { return _installDate; }
	}

	public int SessionNumber {
		get {
			return _sessionNumber;
		}
	}

	public int NumberOfVideosWatched {
		get {
			return _numberOfVideosWatched;
		}
	}

	public bool NativePopupFlow
	{
		get { return _nativePopupFlow; }
		set { _nativePopupFlow = value; }
	}

	public bool IsCarrierFlow
	{
		get { return _isCarrierFlow; }
		set { _isCarrierFlow = value; }
	}

	public bool HasOptin
	{
		get { return _hasOptin; }
		set { _hasOptin = value; }
	}

	/// <summary>
	/// Counts a new session only when more than 300 seconds passed since the stored login stamp,
	/// e.g. resuming after two minutes keeps the number, after ten minutes increments it. The stamp
	/// is rewritten only on increment, so it marks the last session start, not the last activity.
	/// Runs from Init and on every resume.
	/// </summary>
	private void UpdateSessionNumber()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			//we must check if ths user uninstalled and installed the app (PlayerPrefs deleted)
			if (!PlayerPrefs.HasKey(LAST_LOGIN))
			{
				// On a first run, or after PlayerPrefs were wiped, the stamp is seeded with now,
				// so the difference is near zero and no session is added.
				PlayerPrefs.SetString(LAST_LOGIN, DateTime.Now.ToString());
			}

			// Dates round-trip through DateTime.ToString and DateTime.Parse, both using the
			// current culture.
			var lastLogin = DateTime.Parse(PlayerPrefs.GetString(LAST_LOGIN, DateTime.Now.ToString()));
			var diff = DateTime.Now - lastLogin;
			_sessionNumber = PlayerPrefs.GetInt(SESSION_NUMBER, 0);

			if (diff.TotalSeconds > 300)
			{
				_sessionNumber++;
				PlayerPrefs.SetInt(SESSION_NUMBER, _sessionNumber);
				PlayerPrefs.SetString(LAST_LOGIN, DateTime.Now.ToString());
			}
		}
	}

	/// <summary>
	/// Splitting on ';' turns "a;b" into two entries, and an empty stored string into a single
	/// empty entry, so the list is never empty after loading.
	/// </summary>
	private void LoadWatchedCharacters()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			_charactersWatched = new List<string>();
			var charactersWatchedStrings = PlayerPrefs.GetString(CHARACTERS_WATCHED, string.Empty);
			var characters = charactersWatchedStrings.Split(';');
			_charactersWatched.AddRange(characters);
		}
	}

	/// <summary>
	/// Uses the same ';' separator that LoadWatchedCharacters splits on.
	/// </summary>
	private void SaveWatchedCharacters()
	{
		var characters = string.Join(";", _charactersWatched.ToArray());
		PlayerPrefs.SetString(CHARACTERS_WATCHED, characters);
	}

	/// <summary>
	/// Every call counts one more video and persists the total; CurrentCharacter is added to the
	/// watched list only the first time it appears.
	/// </summary>
	public void WatchedCharacter()
	{
		if (_charactersWatched != null)
		{
			_numberOfVideosWatched++;
			PlayerPrefs.SetInt(NUMBER_OF_VIDEOS_WATCHED, _numberOfVideosWatched);
			
			if (!_charactersWatched.Contains(_currentCharacter))
			{
				Debug.Log("character "+ _currentCharacter+ " added");
				_charactersWatched.Add(_currentCharacter);
				SaveWatchedCharacters();
			}
		}
	}

	//works only if super properties was initialized
	public void ResetSuperProperties()
	{
		if (_superProperties != null)
		{
			_superProperties.Clear();
		}

		// MixpanelTool refills the dictionary with defaults derived from the session number and
		// days since install.
		MixpanelTool.BuildDefaultSuperProperties(_superProperties, _sessionNumber, _daysSinceInstall);
	}

	/// <summary>
	/// Builds a fresh dictionary each call, so nothing from a previous subscription event carries
	/// over, and sends it as Mixpanel extra properties.
	/// </summary>
	public void BuildSubscriptionExtraProperties(string scenarioEvent, string characterThatAchievedSub = "none")
	{
		var extraParameters = new Dictionary<string, string>();
		MixpanelTool.BuildSubscriptionExtraProperties(extraParameters, scenarioEvent, characterThatAchievedSub);
		RegisterMixPanelExtraProperties(extraParameters);
	}

	/// <summary>
	/// Lazy lookup: the first access finds the scene's AnalyticsManager and runs Init once; later
	/// accesses reuse it. With no such object it logs a warning and returns null.
	/// </summary>
	public static AnalyticsManager Instance
	{
		get
		{
			if (_instance == null) 
			{
				_instance = (AnalyticsManager)FindObjectOfType(typeof(AnalyticsManager));
				if(_instance != null)	
				{
					_instance.Init();
				}else{
					Debug.LogWarning("FlurryManager: Something is realy wrong here!");
				}
			}
			
			return _instance;
		}
	}

	private void Start()
	{
		// This coroutine starts before _superProperties is assigned; since it waits for that field
		// to be non-null along with the other managers, it just yields until a later frame.
		StartCoroutine(SetLocalyticsDimensions());
		_superProperties = new Dictionary<string, string>();
		StartCoroutine(SetSuperProperties());
		StartCoroutine(SortMixPanelActivation());
	}

	/// <summary>
	/// Polls once per frame until the super-properties dictionary and the subscription, scenario
	/// and video managers are all ready, then rebuilds and registers super properties, registers
	/// the install date and tracks the install.
	/// </summary>
	public IEnumerator SetSuperProperties() 
	{
		var readyToInit = false;
		
		//waiting for dependences
		while (readyToInit == false)
		{
			if (_superProperties != null &&
			    SubscriptionManager.Instance != null &&
			    SubscriptionManager.Instance.SubscriptionManagerReady &&
			    ScenarioManager.Instance != null &&
			    ScenarioManager.Instance.ScenarioProcessed &&
			    VideoManager.Instance != null &&
			    VideoManager.Instance.VideoManagerReady)
			{
				readyToInit = true;
			}
			else
			{
				yield return null;
			}
		}
		
		ResetSuperProperties();
		RegisterSuperProperties(_superProperties);

		// Day, month and year without zero padding, e.g. 5.7.2015.
		var date = _installDate.Day + "." + _installDate.Month + "." +
				   _installDate.Year;
		var installDate = new Dictionary<string, string> { { "install_date", date } };
		// Sent through the plugin's once-only registration, separate from the regular super
		// properties above.
		RegisterSuperPropertiesOnce(installDate);
		TrackMixpanelInstall();
	}

	/// <summary>
	/// Waits on the same readiness conditions as SetSuperProperties, then sets Localytics
	/// dimensions 0, 1 and 2.
	/// </summary>
	public IEnumerator SetLocalyticsDimensions()
	{
		var readyToInit = false;
		
		//waiting for dependences
		while (readyToInit == false)
		{
			if (_superProperties != null &&
			    SubscriptionManager.Instance != null &&
			    SubscriptionManager.Instance.SubscriptionManagerReady &&
			    ScenarioManager.Instance != null &&
			    ScenarioManager.Instance.ScenarioProcessed &&
			    VideoManager.Instance != null &&
			    VideoManager.Instance.VideoManagerReady)
			{
				readyToInit = true;
			}
			else
			{
				yield return null;
			}
		}
		
		SetScenarioCustomDimension();
		SetSubscriptionCustomDimension();
		SetStreamingCustomDimension();
	}

	/// <summary>
	/// The INSTALLED_KEY flag makes the install event go out once per PlayerPrefs lifetime; it is
	/// sent to Mixpanel only and keeps existing extra properties. Saving right away keeps the flag
	/// even if the app is killed afterwards.
	/// </summary>
	private void TrackMixpanelInstall()
	{
		if (PlayerPrefs.GetInt(INSTALLED_KEY, 0) == 0)
		{
			Debug.Log("[AnalyticsManager] TrackMixpanelInstall");
			Instance.LogEvent("install", new Dictionary<string, string>(), TYPE_MIXPANEL, false);

			PlayerPrefs.SetInt(INSTALLED_KEY, 1);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Order matters: the plugin is initialised with the current activity before
	/// CalculateInstallDate queries it, and CalculateInstallDate stores DAY_OF_INSTALL before it is
	/// read back here.
	/// </summary>
	private void Init()
	{
		var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		_analyticsManagerClass = new AndroidJavaClass("com.syvelix.bravavo.analytics.AnalyticsManager");
		_analyticsManagerClass.CallStatic("Init", activity);

		_numberOfVideosWatched = PlayerPrefs.GetInt(NUMBER_OF_VIDEOS_WATCHED, 0);
		LoadWatchedCharacters();

		CalculateInstallDate();
		var savedDate = DateTime.Parse(PlayerPrefs.GetString(DAY_OF_INSTALL, DateTime.Now.ToString()));
		var diff = DateTime.Now - savedDate;
		// TimeSpan.Days truncates, so an install ten days and three hours ago gives 10.
		_daysSinceInstall = diff.Days;
		UpdateSessionNumber();
	}

	/// <summary>
	/// Redraws the sampling when the saved scenario id or saved rate differs from the current one,
	/// or when a redraw is forced. The -1 defaults make the first run always redraw. Example: with
	/// a rate of 0.1, a random value of 0.07 gives 255 (sampled), 0.4 gives 0.
	/// </summary>
	private IEnumerator SortMixPanelActivation()
	{
		//waiting for Scenario
		while (ScenarioManager.Instance.ScenarioProcessed == false)
		{
			yield return null;
		}
		
		//Check when it is activated
		var updateMixPanelScenario = false;
		var savedMixpanelScenario = PlayerPrefs.GetInt(MIXPANEL_SCENARIO, -1);
		var currentScenario = ScenarioManager.Instance.GetCurrentScenarioId();
		var savedMixpanelSampling = PlayerPrefs.GetFloat(MIXPANEL_SAMPLING, -1);
		var currentSampling = ScenarioManager.Instance.GetMixPanelSamplingRate();
		if (savedMixpanelScenario != currentScenario ||
		    savedMixpanelSampling != currentSampling)
		{
			updateMixPanelScenario= true;
		}
		
		_deviceSelectedForMixPanel = PlayerPrefs.GetInt(MIXPANEL_DEVICE_SELECTED, 0);
		
		//if it is the first run with this scenario selected...activate or deactivate the sampling again
		if (updateMixPanelScenario == true ||
		    _forceMixpanelSamplingUpdate)
		{
			if (_forceMixpanelSamplingUpdate)
				Debug.Log("[AnalyticsManager] Forcing Sampling rate Update");
			
			PlayerPrefs.SetInt(MIXPANEL_SCENARIO, currentScenario);
			var sortingChance = currentSampling < 0 ? DefaultMixpanelSamplingRate : currentSampling;
			// The next launch compares against the raw scenario rate stored here, so an unchanged
			// negative rate does not trigger another redraw.
			PlayerPrefs.SetFloat(MIXPANEL_SAMPLING, ScenarioManager.Instance.GetMixPanelSamplingRate());
			_deviceSelectedForMixPanel = UnityEngine.Random.Range(0f, 1f) < sortingChance ? 255 : 0;
			PlayerPrefs.SetInt(MIXPANEL_DEVICE_SELECTED, _deviceSelectedForMixPanel);
			PlayerPrefs.Save();
		}
		
		// The plugin receives the current selection on every launch, whether or not it was
		// redrawn.
		SetPluginMixpanelSample(_deviceSelectedForMixPanel);
	}

	/// <summary>
	/// The plugin reports the install time as milliseconds since the Unix epoch, which is added to
	/// the epoch to get the install date.
	/// </summary>
	private void CalculateInstallDate()
	{
		//unix epoch is 01 jan 1970
		var epoch = new DateTime(1970, 1, 1);

		var firstMixpanelDate = new DateTime(2014, 7, 11);

		float installDate = 0;
		
		//get from the plugin the installation date
		installDate = _analyticsManagerClass.CallStatic<float>("GetInstallDate");
		epoch = epoch.AddMilliseconds(installDate);
		_installDate = epoch;
		
		Debug.Log ("[AnalyticsManager] Install date is: "+ _installDate.ToString());
		
		//saved to the PlayerPrefs
		PlayerPrefs.SetString(DAY_OF_INSTALL, epoch.ToString());
		
		// Days truncates, so an install less than a full day after the reference date gives 0 and
		// leaves _installedAfterMixpanelUpdate false.
		var diffTimeSpans = epoch - firstMixpanelDate;
		
		var diff = diffTimeSpans.Days;		
		//check whether the app was installed after the mixpanel changes
		if (diff > 0)
		{
			_installedAfterMixpanelUpdate = true;
		}
	}

	/// <summary>
	/// Parameterless form, defaulting to Flurry only and sent without a platform check.
	/// </summary>
	public void LogEvent(String eventId, int typeMask = TYPE_FLURRY) {
		_analyticsManagerClass.CallStatic("logEvent", eventId, typeMask);
	}
	
	/// <summary>
	/// Converts the parameters into a java.util.HashMap and passes it with the provider mask to the
	/// plugin. Any exception is logged as a warning and swallowed, so callers never see analytics
	/// failures.
	/// </summary>
	public void LogEvent(String eventId, Dictionary<string, string> parameters, int typeMask = MixpanelTool.FlagOptions.AllProviders, bool resetExtraProperties = true) {
	
		try {
			if ((typeMask & TYPE_MIXPANEL) == TYPE_MIXPANEL) {
				SetPluginMixpanelSample(_deviceSelectedForMixPanel);
				// Example: mask 2 with selection 255 gives 2 & 255 = 2, so extra properties are
				// reset; with selection 0 the result is 0 and they are left as they were.
				if ((typeMask & _deviceSelectedForMixPanel) > 0) {
					if (resetExtraProperties) {
						_analyticsManagerClass.CallStatic ("ResetMixPanelExtraProperties");
					}
				} 
			}

			using (AndroidJavaObject hashMap = new AndroidJavaObject ("java.util.HashMap")) {
				// The JNI method ID for HashMap.put(Object, Object) is resolved once and reused
				// for every pair, as is the two-slot argument array.
				IntPtr method_Put = AndroidJNIHelper.GetMethodID (hashMap.GetRawClass (), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
				object[] args = new object[2];
				foreach (KeyValuePair<string, string> kvp in parameters) {
					// Null or empty keys and values are replaced with placeholder text before
					// conversion to Java strings.
					String key = String.IsNullOrEmpty(kvp.Key) ? "EmptyKey" : kvp.Key;
					String value = String.IsNullOrEmpty(kvp.Value) ? "EmptyValue" : kvp.Value;
					using (AndroidJavaObject k = new AndroidJavaObject ("java.lang.String", key)) {
						using (AndroidJavaObject v = new AndroidJavaObject ("java.lang.String", value)) {
							args [0] = k;
							args [1] = v;
							AndroidJNI.CallObjectMethod (hashMap.GetRawObject (), method_Put, AndroidJNIHelper.CreateJNIArgArray (args));
						}
					}
				}
			
				_analyticsManagerClass.CallStatic ("logEvent", eventId, hashMap, typeMask);
			}
		}
		catch (Exception ex) {
			Debug.LogWarning("[AnalyticsManager] LogEvent exception: "+ ex.Message);
		}

	}

	public void LogFlurryTimedEvent(String eventId) {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("logFlurryTimedEvent", eventId);
		}
	}

	/// <summary>
	/// Builds the map the same way as LogEvent but passes keys and values unchanged, with no
	/// placeholder substitution, and catches no exceptions.
	/// </summary>
	public void LogFlurryTimedEvent(String eventId, Dictionary<string, string> parameters) {
		using (AndroidJavaObject hashMap = new AndroidJavaObject ("java.util.HashMap")) {
			IntPtr method_Put = AndroidJNIHelper.GetMethodID (hashMap.GetRawClass (), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];
			foreach (KeyValuePair<string, string> kvp in parameters){
				using (AndroidJavaObject k = new AndroidJavaObject ("java.lang.String", kvp.Key)){
					using (AndroidJavaObject v = new AndroidJavaObject ("java.lang.String", kvp.Value)){
						args [0] = k;
						args [1] = v;
						AndroidJNI.CallObjectMethod (hashMap.GetRawObject (), method_Put, AndroidJNIHelper.CreateJNIArgArray (args));
					}
				}
			}
			_analyticsManagerClass.CallStatic("logFlurryTimedEvent", eventId, hashMap);
		}
	}

	public void LogFlurryEndTimedEvent(String eventId) {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("logFlurryEndTimedEvent", eventId);
		}
	}

	public void LogLocalyticsScreen(String screen) {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("logLocalyticsScreen", screen);
		}
	}

	public void ResetExtraProperties() {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("ResetExtraProperties");
		}
	}

	public void RegisterMixPanelExtraProperties(Dictionary<string, string> valuesToRegister) {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("setMixpanelExtraProperties", MixpanelTool.BuildStringParameters(valuesToRegister));

		}
	}

	public void RegisterSuperProperties(Dictionary<string, string> valuesToRegister) {
		Debug.Log("[AnalyticsManager] Registering super properties!");
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("setMixpanelSuperProperty", MixpanelTool.BuildStringParameters(valuesToRegister));
			
		}
	}

	public void RegisterSuperPropertiesOnce(Dictionary<string, string> valuesToRegister) {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("setMixpanelSuperPropertyOnce",  MixpanelTool.BuildStringParameters(valuesToRegister));
			
		}
	}

	public void FlushMixpanel() {
		if (Application.platform == RuntimePlatform.Android) {
			_analyticsManagerClass.CallStatic("flushMixpanel");
		}
	}

	/// <summary>
	/// Flushes queued Mixpanel data when this object is destroyed.
	/// </summary>
	void OnDestroy() {
		if (Application.platform == RuntimePlatform.Android) {
			FlushMixpanel();
		}
	}

	/// <summary>
	/// Only resuming (pauseStatus false) can count a new session.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
			UpdateSessionNumber();
	}

	public void SetPluginContentLocation(String countryCode) {
		_analyticsManagerClass.CallStatic("setContentCountryCode", countryCode);
	}

	public void SetPluginSubscriptionType(String subscriptionType) {
        _analyticsManagerClass.CallStatic("setSubscriptionType", subscriptionType);
	}

	public void SetPluginMixpanelSample(int sample) {
		_analyticsManagerClass.CallStatic("SetMixpanelSampling", sample);
	}

	/// <summary>
	/// Dimension 0 holds the current scenario id as text.
	/// </summary>
	public void SetScenarioCustomDimension() 
	{
		SetLocalyticsCustomDimension(0, ScenarioManager.Instance.GetCurrentScenarioId().ToString());
	}

	/// <summary>
	/// Expired takes precedence. Carrier and GooglePlay map to "Subscribed", or "Trial" while in
	/// trial mode. FreeDays and FreeMinutes map to "Promocode". Any other type leaves an empty
	/// string. The result goes to dimension 1.
	/// </summary>
	public void SetSubscriptionCustomDimension()
	{
		var status = string.Empty;
		if(SubscriptionManager.Instance.SubscriptionExpired)
		{
			status = "Expired";
		}
		else
		{
			switch (SubscriptionManager.Instance.CurrentSubscriptionType) {
				case SubscriptionManager.SubscriptionType.None:
					status = "None";
					break;
				case SubscriptionManager.SubscriptionType.Carrier:
				case SubscriptionManager.SubscriptionType.GooglePlay:
					status = "Subscribed";
					if(SubscriptionManager.Instance.IsInTrialMode()) status = "Trial";
					break;
				case SubscriptionManager.SubscriptionType.FreeDays:
				case SubscriptionManager.SubscriptionType.FreeMinutes:
					status = "Promocode";
					break;
			}
		}
		
		SetLocalyticsCustomDimension(1, status);
	}

	/// <summary>
	/// Dimension 2 holds the video streaming flag as "True" or "False".
	/// </summary>
	public void SetStreamingCustomDimension()
	{
		var value = VideoManager.Instance.StreamVideos.ToString();
		SetLocalyticsCustomDimension(2, value);
	}

	public void SetCurrentSkin(string skin) {
		_analyticsManagerClass.CallStatic("setCurrentSkin", skin);
	}

	private void SetLocalyticsCustomDimension(int index, string value) {
        _analyticsManagerClass.CallStatic("setCustomDimension", index, value);
	}

	/// <summary>
	/// Builds one "key: value" line per pair and logs them in a single message.
	/// </summary>
	private void PrintDictionary(Dictionary<string, string> parameters)
	{
		var message = string.Empty;
		foreach (var kvp in parameters)
		{
			message = message.Insert(message.Length, kvp.Key + ": " + kvp.Value + "\n");
		}
		Debug.Log("[AnalyticsManager] Parameters:\n" + message);
	}
}
