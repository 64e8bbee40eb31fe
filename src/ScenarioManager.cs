/*
 * Keeps the single persistent ScenarioManager that loads a scenario (a set of trigger-to-action
 * events), answers queries about it, and fires its events when the app opens or the user taps
 * locked content. Awake sets the file paths and, on Android, fetches the native plugin.
 * WaitAndInit then waits for the content location, initialises the plugin and loads the embedded
 * scenario, which marks ScenarioProcessed. Every query and Handle method reads _currentScenario,
 * so that load has to happen first. Open handling depends on PlayerPrefs state: a first-open flag
 * per scenario version, the last open time and the stored carrier billing retry values.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Syvelix.BravaVo;
using static Syvelix.BravaVo.SubscriptionAction;

public class ScenarioManager : MonoBehaviour
{

	#region Public

	#region Debug
		/// <summary>
		/// Gates the diagnostic Debug.Log calls in the plugin and scenario-loading paths; the other
		/// logs print regardless.
		/// </summary>
		public bool _verboseMode = true;
		/// <summary>
		/// When set, ProcessScenarioBravaVo skips every other check and loads the embedded
		/// scenario.
		/// </summary>
		public bool _forceEmbeddedScenario;
	#endregion

	#endregion

	#region Private

	#region Getters and Setters
		public bool enableCarrierBilling
		{
			get {return _enableCarrierBilling;}
		}

		public bool ScenarioProcessed
		{
			get {return _scenarioProcessed;}
		}
	#endregion

	#endregion

	#region Constants
		/// <summary>
		/// PlayerPrefs key for the last time an Open event was shown, written with
		/// DateTime.ToString and read back with DateTime.Parse.
		/// </summary>
		private const string LastOpenDateKey = "LastOpenKey";
		/// <summary>
		/// Suffix of the first-open flag key that GetFirstOpen and SetFirstOpen build for each
		/// scenario.
		/// </summary>
		private const string FirstOpenKeySuffix = "FirstOpenKey";
		/// <summary>
		/// PlayerPrefs flag (1 or 0) that makes ProcessScenarioBravaVo use the embedded scenario;
		/// UpdateScenario sets it and UpdateScenarioCallback clears it on "ok".
		/// </summary>
		private const string UseEmbeddedScenarioKey = "UseEmbeddedScenarioKey";
		private const string SynchedScenarioIdKey = "SynchedScenarioIdKey";
		private const string ScenarioFolder = "Scenario";
		private const string ScenarioFileName = "scenario.json";
		private const string EmbeddedScenarioFileName = "embeddedScenario.json";
		/// <summary>
		/// Minimum number of hours between two shown Open events; ShowOnOpen and HasOpenAction
		/// compare the current time with the last open plus this value.
		/// </summary>
		private const int OpenInterval = 3;
	#endregion
	
	#region Properties
		private string _scenarioFilePath;
		private string _embeddedScenarioFilePath;
		private Scenario _currentScenario;
		public bool _enableCarrierBilling;
		/// <summary>
		/// Turns true once any load path has produced _currentScenario, and is read through
		/// ScenarioProcessed.
		/// </summary>
		private bool _scenarioProcessed = false;
		/// <summary>
		/// Static, so the fallback set by SetCurrentFallbackOnPaymentFailure is shared by every
		/// instance and replaced by each new call.
		/// </summary>
		private static Action _currentFallbackOnPaymentFailure;
		/// <summary>
		/// False until HandleOnOpen runs; OpenUrl uses it to tell a launch URL from one that
		/// arrives later.
		/// </summary>
		private bool _opened;
		/// <summary>
		/// Launch action that OpenUrl holds until HandleOnOpen runs it and clears it.
		/// </summary>
		private UrlSchemeAction _launchAction;
		
	#endregion

	#region Controls

		/// <summary>
		/// Native scenario plugin instance; it stays null on platforms other than Android, so each
		/// call on it first checks for null or the platform.
		/// </summary>
		private AndroidJavaObject _plugin;

	#endregion

	public void ProcessScenario(string error)
	{
	      PorcessScenarioBravaVoChina(error);
	}

		public void HermesInstallErrorCallback(string error){
			ForceEmbeddedScenario();
		}

	#region Singleton Implementation
		private static ScenarioManager _instance;
		/// <summary>
		/// Keeps the object across scene loads and registers it as the instance before building the
		/// paths under persistentDataPath; CreateDirectory does nothing if the folder already
		/// exists. WaitForInitialSetup polls _scenarioFilePath, so it cannot finish until this has
		/// run.
		/// </summary>
		private void Awake()
		{

			DontDestroyOnLoad(this);
			_instance = this;

			Directory.CreateDirectory(Application.persistentDataPath + "/" + ScenarioFolder);
			_scenarioFilePath = Application.persistentDataPath + "/" + ScenarioFolder + "/" + ScenarioFileName;
			_embeddedScenarioFilePath = Application.persistentDataPath + "/" + ScenarioFolder + "/" + EmbeddedScenarioFileName;
			InitializeScenarioPlugin();
		}
		
		public static ScenarioManager Instance
		{
			get
			{
                // Falls back to a scene search when Awake has not run yet; if no ScenarioManager
                // exists it logs a warning and returns null.
                if (_instance == null)
                {
                    _instance = (ScenarioManager)FindObjectOfType(typeof(ScenarioManager));
                    
                    if (_instance == null)
                    {
                        Debug.LogWarning("[ScenarioManager] Something is realy wrong here!");
                    }
                }
				return _instance;
			}
		}
		
	#endregion

		#region Scenario
		
		/// <summary>
		/// Returns the embedded scenario text of the current content location, or of the default
		/// location while no content location is set.
		/// </summary>
		public string GetEmbeddedScenario()
		{

			if(LocationProvider.Instance.CurrentContentLocation != null) {
			 	return LocationProvider.Instance.CurrentContentLocation.EmbeddedScenario.text;
		 	}
		 	else
		 	{
				return LocationProvider.Instance.DefaultLocation.EmbeddedScenario.text;
			}

		}

		/// <summary>
		/// A missing key reads as 0, so the flag counts as set only after it has been stored as 1.
		/// </summary>
		private bool GetUseEmbeddedScenario()
		{
			return (PlayerPrefs.GetInt(UseEmbeddedScenarioKey, 0) == 1);
		}

		private void SetUseEmbeddedScenario()
		{
			PlayerPrefs.SetInt(UseEmbeddedScenarioKey, 1);
			PlayerPrefs.Save();
		}
		
		private void ResetUseEmbeddedScenario()
		{
			PlayerPrefs.SetInt(UseEmbeddedScenarioKey, 0);
			PlayerPrefs.Save();
		}
		
	#endregion

	#region Open and  FirsOpen infos

	/// <summary>
	/// The first call seeds the key with now minus OpenInterval, so the first check in ShowOnOpen
	/// already passes: seeded at 10:00:00.5, the stored text reads 07:00:00 because the default
	/// ToString format drops fractions of a second, lastOpen plus 3 h is 10:00:00, and any later
	/// now is greater.
	/// </summary>
	private DateTime GetLastOpenDate()
	{
		if( !PlayerPrefs.HasKey( LastOpenDateKey ) )
		{
			PlayerPrefs.SetString( LastOpenDateKey, DateTime.Now.AddHours( -ScenarioManager.OpenInterval ).ToString() );
			PlayerPrefs.Save();
		}

		// If the stored text no longer parses under the current culture, the catch returns now,
		// which holds off Open events for another OpenInterval hours.
		try{
			return DateTime.Parse( PlayerPrefs.GetString( LastOpenDateKey, DateTime.Now.ToString() ) );
		}
		catch( Exception ex ){
			Debug.Log( "[ScenarioManager] Wrong Open time: " + ex );
			return DateTime.Now;
		}
	}
	
	private void SetLastOpenDate()
	{
		PlayerPrefs.SetString(LastOpenDateKey, DateTime.Now.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The key is built from the scenario id and version, so Id 12 and Version 3 give
	/// "c12v3FirstOpenKey". A new scenario version therefore has its own unset flag, and its
	/// FirstOpen events can show again. A scenario must already be loaded.
	/// </summary>
	private bool GetFirstOpen()
	{
		string scenarioKey = "c" + _currentScenario.Id.ToString() + "v" + _currentScenario.Version.ToString() + FirstOpenKeySuffix;
		return (PlayerPrefs.GetInt(scenarioKey, 0) == 1);
	}
	
	/// <summary>
	/// Must build the same key as GetFirstOpen; if the two differ, the flag never reads as set.
	/// </summary>
	private void SetFirstOpen()
	{
		string scenarioKey = "c" + _currentScenario.Id.ToString() + "v" + _currentScenario.Version.ToString() + FirstOpenKeySuffix;
		PlayerPrefs.SetInt(scenarioKey, 1);
		PlayerPrefs.Save();
	}

	#endregion

	#region Public Scenario Processing

	/// <summary>
	/// These accessors all dereference _currentScenario, so they can only be called after a
	/// scenario has been loaded (ScenarioProcessed is true).
	/// </summary>
	public bool IsVideoFree(string videoId)
	{
		return _currentScenario.IsVideoFree(videoId);
	}
	
	public int GetCurrentScenarioId()
	{
		return _currentScenario.Id;
	}
	
	public bool LockNewSkins()
	{
		return _currentScenario.LockNewSkins;
	}

	public void HandleOnClickLockedVideo( string originCharacter )
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickLockedVideo );
		foreach( var scenarioEvent in listEvents )
        {
			// Each event reports its own trigger name, together with the tapped character:
			// Triggers[(int)Trigger] picks the matching string, so ClickLockedVideo (index 4)
			// gives "click_locked_video".
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties( scenarioEvent.Triggers[(int)scenarioEvent.Trigger], originCharacter );
			scenarioEvent.Fire();
        }
	}

	public void HandleOnClickLockedPuzzle()
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickLockedPuzzle );

		// When no puzzle events are configured, the locked-video events fire instead and report
		// "click_locked_video" as their trigger.
		if( listEvents.Count == 0 )
			listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickLockedVideo );

		foreach( var scenarioEvent in listEvents )
		{
			// The origin is set again before every event, with an empty detail string.
			SubscriptionUtils.SetOrigin( SubscriptionUtils.OriginType.Puzzles, string.Empty );
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties( scenarioEvent.Triggers[(int)scenarioEvent.Trigger], "none" );
			scenarioEvent.Fire();
		}
	}

	public void HandleOnClickLockedSkin()
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickLockedSkin );

		// Falls back to the locked-video events in the same way as for puzzles.
		if( listEvents.Count == 0 )
			listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickLockedVideo );

		foreach( var scenarioEvent in listEvents )
		{
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties( scenarioEvent.Triggers[(int)scenarioEvent.Trigger], "none" );
			scenarioEvent.Fire();
		}
	}
	
	public void HandleOnClickShopCartButton()
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickShopCart );

		// When no shop-cart events are configured, the locked-video events fire instead.
		if( listEvents.Count == 0 )
			listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickLockedVideo );

		foreach( var scenarioEvent in listEvents )
		{
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties( scenarioEvent.Triggers[(int)scenarioEvent.Trigger], "none" );
			scenarioEvent.Fire();
		}
	}

	/// <summary>
	/// Reads the ClickSettingsSubscription events, the same list that
	/// HandleOnClickSettingsSubscription fires.
	/// </summary>
	public void HandleOnClickFreeTimeSubscription()
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickSettingsSubscription );

		foreach( var scenarioEvent in listEvents )
		{
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties( scenarioEvent.Triggers[(int)scenarioEvent.Trigger], "none" );
			scenarioEvent.Fire();
		}
	}

	public void HandleOnClickSettingsSubscription()
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.ClickSettingsSubscription );

		foreach( var scenarioEvent in listEvents )
		{
			AnalyticsManager.Instance.BuildSubscriptionExtraProperties( scenarioEvent.Triggers[(int)scenarioEvent.Trigger], "none" );
			scenarioEvent.Fire();
		}
	}

	/// <summary>
	/// Returns false for a null event or one without an action. Otherwise the event can show,
	/// unless the user is already subscribed and the action would offer a subscription (native
	/// screen or popup). For example, a subscribed user with a ShowSubscriptionPopup action gets
	/// false.
	/// </summary>
	public bool CanShowOnOpen( ScenarioEvent scenarioEvent )
	{
		if( scenarioEvent != null && scenarioEvent.Action != null ) {
						
			bool notShowable = SubscriptionManager.Instance.Subscribed && ( 
				scenarioEvent.Action.Type == ScenarioAction.ActionType.ShowNativeSubscription ||
				scenarioEvent.Action.Type == ScenarioAction.ActionType.ShowSubscriptionPopup );

			return !notShowable;
			
		} else
			return false;
	}

	/// <summary>
	/// Fires every showable event in the list rather than stopping at the first, and reports
	/// whether at least one fired; an empty list gives false.
	/// </summary>
	public bool CanShowOnOpen( List<ScenarioEvent> scenarioEventList )
	{
		bool anyShowed = false;

		foreach( var scenarioEvent in scenarioEventList )
        {
        	if( CanShowOnOpen( scenarioEvent ) ) {
				scenarioEvent.Fire();
				anyShowed = true;
			}
            		
        }

        return anyShowed;
	}

	/// <summary>
	/// The first-open flag is stored only when something actually fired. A first open where every
	/// event was filtered out, say for a subscribed user, leaves the flag unset and tries again
	/// next time.
	/// </summary>
	public bool ShowOnFirstOpen()
    {
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.FirstOpen );
		bool showed = false;
        
        if( !GetFirstOpen() )
        {
			showed = CanShowOnOpen( listEvents );

			if( showed )
				SetFirstOpen();
        }
        
		return showed;

    }

	/// <summary>
	/// Looks at the events only when the subscription has expired; otherwise returns false.
	/// </summary>
	public bool ShowOnOpenExpired()
	{
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.OpenExpired );
		bool showed = false;

		if( SubscriptionManager.Instance.SubscriptionExpired )
		{
			showed = CanShowOnOpen( listEvents );
		}

		return showed;
	}

    public void ShowOnOpen()
    {
    	DateTime lastOpen = GetLastOpenDate();
		DateTime now = DateTime.Now;
        bool showed = false;

    	// Open events fire at most once per OpenInterval hours, so with a last open at 08:00 they
    	// can fire again only after 11:00. The time is stored only when something fired, so an
    	// open that shows nothing does not restart the interval.
    	if( now > lastOpen.AddHours( OpenInterval ) )
        {

			var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.Open );
			showed = CanShowOnOpen( listEvents );

			if( showed )
				SetLastOpenDate();
        }
    }

	public bool ShowFreeTimePopup()
	{
		// The action expireFt should be first on the event list to hide the other popups during free time.
		var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.Open );

		// If several Open events carry ShowFreeTimePopup, the loop keeps the last one.
		ScenarioEvent popupEvent = null;
		foreach( var scenarioEvent in listEvents ) 
		{
			if( scenarioEvent.Action.Type == ScenarioAction.ActionType.ShowFreeTimePopup )
			        popupEvent = scenarioEvent;
		}

		if( popupEvent != null )
		{
			// Removing the event before firing means the popup shows at most once for the loaded
			// scenario; the return value is whatever the action's Execute returns.
			_currentScenario.RemoveEvent( popupEvent );
			return popupEvent.Fire();
		}

		return false;
	}

	/// <summary>
	/// Runs the pending launch action, then shows at most one kind of open offer, in priority
	/// order: first the carrier billing retry popup (when the platform asks for it and all stored
	/// billing values are present), then the free-time popup, then the FirstOpen, OpenExpired and
	/// Open events. Each stage is tried only when the one before showed nothing.
	/// </summary>
	public void HandleOnOpen()
	{
		// Set first, so OpenUrl runs any URL that arrives from now on at once.
		_opened = true;
		// The launch URL's action runs first; it yields to the open offers below when there are any.
		if( _launchAction != null && _launchAction.CanExecute() )
			_launchAction.Execute();
		// Cleared whether or not it ran, so a launch URL is handled once.
		_launchAction = null;

		if( PlatformUtils.ShowPopupOnNextOpen()
			&& CheckCarrierBillingParameters() )
		{
			var template = GetFlowTemplate();
			
			AnalyticsManager.Instance.LogEvent("CF2_SUBSCRIPTION_FAIL_POPUP", AnalyticsManager.TYPE_FLURRY);
			// Yes goes to Subscribe, which retries the carrier billing subscription with the
			// stored values; No only logs.
			WindowsManager.Instance.ShowOptInPopup(
				LocationProvider.Instance.GetString("CarrierBillingTryAgainTitle"),
				LocationProvider.Instance.GetString("CarrierBillingTryAgainMessage"),
				Subscribe,
				Cancel,
				template
			);
		}
		else if( !ShowFreeTimePopup() )
		{
			if( !ShowOnFirstOpen() )
				if( !ShowOnOpenExpired() )
					ShowOnOpen();
		}
	}

	/// <summary>
	/// Receives a URL from the Android side (UnitySendMessage). One that comes before the world has
	/// opened is the launch URL and waits for HandleOnOpen; a later one runs at once.
	/// </summary>
	public void OpenUrl( string url )
	{
		// Passing !_opened marks the action as built from a launch URL. Before opening, each new
		// URL replaces the stored action, even with a null result.
		UrlSchemeAction action = UrlSchemeAction.BuildAction( url, !_opened );
		if( !_opened )
			_launchAction = action;
		else if( action != null && action.CanExecute() )
			action.Execute();
	}

	/// <summary>
	/// True only when every stored carrier billing value that a retry needs is present; nothing is
	/// subscribed here.
	/// </summary>
	bool CheckCarrierBillingParameters()
	{
		return ShowPopupNextOpenAction( false);
	}

	void Subscribe()
	{
		AnalyticsManager.Instance.LogEvent("CF2_SUBSCRIPTION_FAIL_CLICK_YES", AnalyticsManager.TYPE_FLURRY);
		ShowPopupNextOpenAction( true);
	}

	/// <summary>
	/// With subscribe true, it starts a carrier billing subscription from the stored values and
	/// returns false. With false, it only checks that the DDD list is non-empty and that the SKU,
	/// waiting title and waiting message are all non-empty.
	/// </summary>
	bool ShowPopupNextOpenAction(bool subscribe)
	{
		// The stored value is a JSON list, which MiniJSON reads as List<object>; anything else
		// leaves DDDNineDigits null, which fails the check below.
		string tempDddsString = PlayerPrefs.GetString( SubscriptionControllerBravaVo.DDD_NINE_DIGITS_KEY, string.Empty );
		List<object> storedDdds = Json.Deserialize(tempDddsString) as List<object>;
		// Each element is cast to string, so a list that holds non-string JSON values (MiniJSON
		// returns numbers as long or double) throws InvalidCastException here.
		List<string> DDDNineDigits = (storedDdds == null) ? null : storedDdds.ConvertAll( ddd => (string)ddd );
		string carrierSKU = PlayerPrefs.GetString ( SubscriptionControllerBravaVo.CARRIER_SKU_KEY, string.Empty );
		string waitingTitle = PlayerPrefs.GetString ( SubscriptionControllerBravaVo.WAITING_TITLE_KEY, string.Empty );
		string waitingMessage = PlayerPrefs.GetString ( SubscriptionControllerBravaVo.WAITING_MESSAGE_KEY, string.Empty );

		var template = GetFlowTemplate();

		if(subscribe)
		{
			SubscriptionControllerBravaVo subscriptionController = new SubscriptionControllerBravaVo(carrierSKU, null, DDDNineDigits, waitingTitle, waitingMessage, true, false, null, null, template);
			subscriptionController.Subscribe();
		}
		else
		{
			if( (DDDNineDigits != null) && (DDDNineDigits.Count > 0) && 
				(!string.IsNullOrEmpty( carrierSKU )) &&
				(!string.IsNullOrEmpty( waitingTitle )) && 
				(!string.IsNullOrEmpty( waitingMessage )) )
			{
				return true;
			}
		}

		return false;
	}

	SubscriptionPopupFlowTemplate GetFlowTemplate()
	{
		var template = SubscriptionPopupFlowTemplate.Blue;

		try
		{
			// Blue is used when no template was stored. The int-to-enum cast is unchecked, so any
			// stored integer comes back, even one that matches no named template.
			template = (SubscriptionPopupFlowTemplate)PlayerPrefs.GetInt( SubscriptionControllerBravaVo.FLOW_TEMPLATE_KEY, (int)SubscriptionPopupFlowTemplate.Blue );
		}
		catch( Exception ex ) { Debug.LogError( "[ScenarioManager] Wrong flowTemplate - Message: " + ex.Message ); }

		return template;
	}

	void Cancel()
	{
		AnalyticsManager.Instance.LogEvent("CF2_SUBSCRIPTION_FAIL_CLICK_NO", AnalyticsManager.TYPE_FLURRY);
	}

    /// <summary>
    /// Answers whether HandleOnOpen's FirstOpen, OpenExpired or Open stages would show something,
    /// using the same conditions but without firing events or storing flags. The free-time and
    /// carrier billing popups are not considered, and GetLastOpenDate may still seed its key on the
    /// first call.
    /// </summary>
    public bool HasOpenAction()
    {
        // At First Open
        if( !GetFirstOpen() )
        {
			var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.FirstOpen );			
			foreach( var scenarioEvent in listEvents )
	        {
	        	if( CanShowOnOpen( scenarioEvent ) )
					return true;
	        }
        }

        // At Open Expired
        if( SubscriptionManager.Instance.SubscriptionExpired )
        {
        	var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.OpenExpired );
        	foreach( var scenarioEvent in listEvents )
	        {
	        	if( CanShowOnOpen( scenarioEvent ) )
					return true;
	        }
        }

        // At Open
        DateTime lastOpen = GetLastOpenDate();
        DateTime now = DateTime.Now;
        if( now > lastOpen.AddHours( OpenInterval ) )
        {
			var listEvents = _currentScenario.GetEvents( ScenarioEvent.EventTrigger.Open );
			foreach( var scenarioEvent in listEvents )
	        {
	        	if( CanShowOnOpen( scenarioEvent ) )
					return true;
	        }
        }

        return false;
    }

	/// <summary>
	/// Returns null until a scenario is loaded. After that it returns the embedded copy's path when
	/// the loaded scenario is embedded, and the synced file path otherwise.
	/// </summary>
	public string GetCurrentScenarioFilePath()
	{
		if(_currentScenario  != null){
			if(_currentScenario.IsEmbedded){
				Debug.Log(_embeddedScenarioFilePath);
				return _embeddedScenarioFilePath;
			}else{
				Debug.Log(_scenarioFilePath);
				return _scenarioFilePath;
			}
		}else{
			return null;
		}
	}
		
	public float GetMixPanelSamplingRate()
	{
		return _currentScenario.MixpanelSamplingRate;
	}
	
	#endregion

	#region Syvelix BravaVo implementation (for Brazil, Spain and India)

		/// <summary>
		/// Gets the plugin singleton through its static instance method; the using block disposes
		/// only the class handle, not the returned object. WaitAndInit starts on every platform, so
		/// non-Android builds still load the embedded scenario.
		/// </summary>
		private void InitializeScenarioPlugin()
		{
	        if( Application.platform == RuntimePlatform.Android )
			{
				using( AndroidJavaClass jc = new AndroidJavaClass("com.syvelix.bravavo.ScenarioPlugin") )
				{
					_plugin = jc.CallStatic<AndroidJavaObject>( "instance" );
				}
			}

	        StartCoroutine(WaitAndInit());
		}
		
		/// <summary>
		/// Sets the use-embedded flag first, so later loads use the embedded scenario until
		/// UpdateScenarioCallback receives "ok". The embedded text is wrapped under a GLOBAL key
		/// and written without a byte order mark; a failed write is only logged, and the plugin is
		/// still asked to update.
		/// </summary>
		private void UpdateScenario(int scenarioId)
		{
			if(_verboseMode)
				Debug.Log("[ScenarioManager] Updating Scenario on Kiwi => " + scenarioId);

			SetUseEmbeddedScenario();

			try {
				string strEmbeddedScenario = "{ \"GLOBAL\":" + GetEmbeddedScenario() + "}";
				File.WriteAllText(_embeddedScenarioFilePath, strEmbeddedScenario, new UTF8Encoding(false));
			} catch( Exception ex ) {
		        Debug.Log( "[ScenarioManager] Error: Could not write " + _embeddedScenarioFilePath +  ". " + ex.Message );
			}
			
			if (Application.platform == RuntimePlatform.Android && _plugin != null) {
				_plugin.Call ("updateScenario", scenarioId);
			}
		}

		/// <summary>
		/// Replaces the current scenario with one built from the embedded text alone (the second
		/// argument is empty) and marks processing as done.
		/// </summary>
		private void ForceEmbeddedScenario(){

			_currentScenario = new Scenario(GetEmbeddedScenario(), string.Empty);
			_scenarioProcessed = true;
			
			if(_verboseMode)
				Debug.Log("[ScenarioManager] EmbeddedScenario : "+ _currentScenario.Id);
		}

		/// <summary>
		/// Polls once per frame until Awake has set the paths and the location provider has
		/// resolved the content location, which GetEmbeddedScenario and the plugin init depend on.
		/// </summary>
		IEnumerator WaitForInitialSetup()
		{
		        while( string.IsNullOrEmpty( _scenarioFilePath ) 
			        || !LocationProvider.Instance.ContentLocationResolved )
		        {
		                yield return null;
		        }
        }

        /// <summary>
        /// Startup sequence: wait, give the plugin both file paths and the content language, then
        /// load the embedded scenario. The second wait inside WaitAndRequestWriteScenario finds its
        /// conditions already met.
        /// </summary>
        IEnumerator WaitAndInit()
		{

			yield return StartCoroutine( WaitForInitialSetup() );

			if (_plugin != null) {
				string language = LocationProvider.Instance.CurrentContentLocation.LocationLanguage;
				_plugin.Call ("init", _scenarioFilePath, _embeddedScenarioFilePath, language);
			}

			yield return StartCoroutine( WaitAndRequestWriteScenario() );
		}

		/// <summary>
		/// Only the exact string "ok" clears the use-embedded flag; any other value, including
		/// null, leaves it set.
		/// </summary>
		private void UpdateScenarioCallback(string error)
		{
			if(_verboseMode)
				Debug.Log( "[ScenarioManager] UpdateScenarioCallback: " + error );

	        if(string.Equals(error, "ok"))
			{
				ResetUseEmbeddedScenario();
	        }

		}

		/// <summary>
		/// Waits for setup, then loads the embedded scenario; Synchronize also starts this
		/// coroutine.
		/// </summary>
		IEnumerator WaitAndRequestWriteScenario()
		{
			yield return StartCoroutine( WaitForInitialSetup() );
			ForceEmbeddedScenario();

		}

	#endregion

	#region Syvelix Bravavo implementation (Brazil)

	/// <summary>
	/// Reloads the embedded scenario through WaitAndRequestWriteScenario once setup is done.
	/// </summary>
	void Synchronize( string error )
	{
       StartCoroutine( WaitAndRequestWriteScenario() );
	}

	void PorcessScenarioBravaVoChina( string error ){
	}

	#endregion

	#region Syvelix Brazil Legacy (No longer used or supported)

		/// <summary>
		/// Starts from the embedded scenario and, when the plugin reports "ok", reads the synced
		/// file. The file's scenario replaces it only when its Id matches the embedded one, and a
		/// read or parse error keeps the embedded scenario.
		/// </summary>
		void ProcessScenarioAppAttach( string error ) {
			ForceEmbeddedScenario();

			// If we could read from file let's process the scenario
	        if( string.Equals( error, "ok" ) ) {
				
				// Try to read file
				try
				{
			         string strJSON = File.ReadAllText(_scenarioFilePath, Encoding.UTF8);
			         Scenario newScenario = new Scenario( GetEmbeddedScenario(), strJSON );

			         if( _currentScenario != null && newScenario != null && _currentScenario.Id == newScenario.Id )
			         {
			         	_currentScenario = newScenario;
			         }
				}
				catch( Exception ex ) {
					Debug.Log( "[ScenarioManager] Error: Could not update scenario " + _scenarioFilePath +  ". " + ex.Message );
				}
			}

			_scenarioProcessed = true;
		}

		/// <summary>
		/// Chooses the source in this order: the debug force flag, then the stored use-embedded
		/// flag, then a non-"ok" error, and only after that the synced file. If the loaded scenario
		/// turns out to be embedded, UpdateScenario runs and sets the flag for later loads.
		/// </summary>
		void ProcessScenarioBravaVo( string error )
		{

				// Use embedded
				if( _forceEmbeddedScenario )
				{
					_currentScenario = new Scenario( GetEmbeddedScenario(), string.Empty );
					_scenarioProcessed = true;
					return;
				}

				// Not return with synched result because of splitted file support, so (die)
				if( GetUseEmbeddedScenario() )
				{
						ForceEmbeddedScenario();
				}

				// There was an error returning file, but we have a file in memory
				else if( !string.Equals( error, "ok" ) )
				{

					if(_verboseMode)
						Debug.Log( "[ScenarioManager] Error processing scenario: " + error );

					ForceEmbeddedScenario();
				}

				// SynchroAction: Process updated scenario
				else {

						try
						{
							string strJSON = File.ReadAllText(_scenarioFilePath, Encoding.UTF8);
							Debug.Log("[ScenarioManager] jsonString: " + strJSON);
					        _currentScenario = new Scenario( GetEmbeddedScenario(), strJSON );

					        // Check if is embedded and save for syncing next time
					        if( _currentScenario.IsEmbedded )
					        {
								UpdateScenario( _currentScenario.Id );
					        }
							else {
								if(_verboseMode)
									Debug.Log( "[ScenarioManager] Remote Scenario: " + _currentScenario.Id );
							}

						}

						catch( Exception ex ) {

					        // Any read or parse failure falls back to the embedded scenario, so
					        // _currentScenario is set whichever branch runs.
					        Debug.Log( "[ScenarioManager] Error: Could not load " + _scenarioFilePath +  ". " + ex.Message );
					        ForceEmbeddedScenario();
						}

				}

				_scenarioProcessed = true;
		}

	#endregion

        /// <summary>
        /// Stores the action to run when a payment fails; each call replaces the previous one.
        /// </summary>
        public static void SetCurrentFallbackOnPaymentFailure(Action fallbackOnFailure)
        {
            _currentFallbackOnPaymentFailure = fallbackOnFailure;
        }

        public static void FallbackOnPaymentFailure(string error)
        {
            // Runs the stored fallback unless the error text contains "User cancelled" (the match
            // is case-sensitive); error must not be null.
            if (!error.Contains("User cancelled"))
            {
                _currentFallbackOnPaymentFailure.Fire();
            }
			
			Debug.Log("[ScenarioManager] FallbackOnPayment: "+error);
        }

}
