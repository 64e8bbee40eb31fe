/*
 * Keeps one additively loaded scene visible at a time and caches others under a memory budget
 * based on device RAM and VRAM. LoadScene checks that the scene is ready and lets only one load
 * run at a time. It then either reuses a cached SceneController or loads and counts the level.
 * SceneControllerStarted registers each arriving controller and starts it as current or hides it
 * as a preload. _loadedScenes, the name-keyed dictionary and the LRU cache are kept in step.
 * AdjustMemoryToNewScene destroys the oldest cached scenes while CalcDeviceLoadStatus reports
 * eviction or overload.
 */
using System.Collections.Generic;
using LRUCache;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
	// ### Constants

	public const string NotDisableTag = "NotDisable";

	public const string MemoryGameSceneName	= "MemoryGame";
	public const string ShadowsGameSceneName = "ShadowsGame";
	public const string AnimalsGameSceneName = "AnimalsGame";
	public const string ConnectDotsGameSceneName = "ConnectDotsGame";
	public const string MagicPianoGameSceneName	= "MagicPianoGame";
	public const string ColoringBookGameSceneName = "ColoringBookGame";
	public const string PuzzlesGameSceneName = "PuzzlesGame";
	public const string LearnToDrawSceneName = "LearnToDrawGame";

    public const string SkinChangeWagonName = "SkinChangeWagon";

    /// <summary>
    /// Serialized scene entries, searched by DestroyAllScenesFromSkin and handed to SkinManager
    /// through ScenesList.
    /// </summary>
    public ScenesList _scenesList;
	public ScenesList ScenesList {
		get
		{
			return _scenesList;
		}
	}

	/// <summary>
	/// Controller now shown; SetScenesActiveState shows only the loaded controller with this name.
	/// Null until the first scene starts, or after DestroyCurrentSceneIfNeeded drops it.
	/// </summary>
	SceneController _currentScene;
	/// <summary>
	/// Count read by CalcDeviceLoadStatus. It rises when a level load is requested, before the
	/// controller exists, and falls in DestroyScene or when a duplicate is dropped. It can
	/// therefore run ahead of _loadedSceneControllers while loads are pending.
	/// </summary>
	private	int _loadedScenes = 0;
	private	SceneController _sceneController;
	
	// Se alguma cena já esta em load, não permite fazer novamente.
	private static int _loadSceneSemaphore = 0;

	/// <summary>
	/// Applied to the camera in Awake, before any scene is shown.
	/// </summary>
	private static Color _startupBackgroundColor = Color.white;

	/// <summary>
	/// Controllers keyed by Name; SceneControllerStarted destroys a second controller with a name
	/// already present, so each name maps to one live scene.
	/// </summary>
	private Dictionary<string, SceneController> _loadedSceneControllers = 
		new Dictionary<string, SceneController>();
	/// <summary>
	/// Recency order for eviction: AdjustMemoryToNewScene destroys its Oldest entry first, so the
	/// current scene is re-added last whenever it changes.
	/// </summary>
	private LRUCache<SceneController> _lruCache = 
		new LRUCache<SceneController>();

	/// <summary>
	/// Set to the target name as soon as a load starts, before the scene exists;
	/// SceneControllerStarted compares each arriving controller's name with it to tell the
	/// requested scene from preloads.
	/// </summary>
	private string _currentSceneName	= string.Empty;
	/// <summary>
	/// Holds the name that was current when the latest LoadSceneCoroutine began; DestroySceneNow
	/// and overload destruction do not update it.
	/// </summary>
	private string _previousSceneName	= string.Empty;
	public string CurrentSceneName
	{
		get
		{
			return _currentSceneName;
		}
	}
	public string PreviousSceneName
	{
		get
		{
			return _previousSceneName;
		}
	}

	/// <summary>
	/// Set in Awake with no guard, so the last SceneManager to wake is the one returned.
	/// </summary>
	private static SceneManager _instance;
	public static SceneManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// True from the accepted LoadScene call until LoadSceneCoroutine's finally resets the counter.
	/// For an uncached scene that happens once the level load is requested, not when it finishes.
	/// </summary>
	public static bool IsLoading
	{
		get
		{
			return _loadSceneSemaphore != 0;
		}
	}

	bool _postponeFade = false; // esperar até o FadeIn para carregar o conteúdo da cena
	public bool PostponeFade
	{
		get
		{
			return _postponeFade;
		}
	}
	/// <summary>
	/// Colour used by StartNewSceneWithFade once the postponed scene's controller arrives;
	/// LoadScene stores it on every call, even one then rejected.
	/// </summary>
	Color _postponeFadeColor = Color.black;

	/// <summary>
	/// Suppresses the jump back to World for the next resume only; OnApplicationPause clears it
	/// after every resume.
	/// </summary>
	bool _dontReturnToWorld = false;
	public bool DontReturnToWorld
	{
		get
		{
			return _dontReturnToWorld;
		}
		set
		{
			_dontReturnToWorld = value;
		}
	}

	/// <summary>
	/// _fadeController and _instance are both set here; the fade paths and every static lookup
	/// through Instance depend on them. HandleException is subscribed to all log messages but
	/// reports only exceptions.
	/// </summary>
	void Awake()
	{
		// Disable device sleep mode
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// main camera background color at startup
		_camera.backgroundColor = _startupBackgroundColor;
		// instantiate fade controller as a child
		var fadeControllerGameObject = (GameObject)UnityEngine.Object.Instantiate(_fadeControllerPrefab.gameObject);
		fadeControllerGameObject.transform.SetParentAndCopyTransform(transform);
		_fadeController = fadeControllerGameObject.GetComponent<FadeController>();
		_instance = this;

        // Opens the usage timed event; pause and quit close it and resume reopens it, so each
        // foreground stretch is timed separately.
        AnalyticsManager.Instance.LogFlurryTimedEvent("Uso da App");

        Application.logMessageReceived += HandleException;
	}

    void OnApplicationQuit()
    {
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Uso da App");
    }

    /// <summary>
    /// False when no scene is current or the current one is the active skin's EntryPoint, World or
    /// Loader scene, so a resume from those stays put.
    /// </summary>
    private bool CanReturnToWorldFrom()
    {
        return !string.IsNullOrEmpty(_currentSceneName) &&
            !string.Equals(_currentSceneName, SkinManager.Instance.GetSceneName(SceneData.SceneCategory.EntryPoint)) &&
                !string.Equals(_currentSceneName, SkinManager.Instance.GetSceneName(SceneData.SceneCategory.World)) &&
                    !string.Equals(_currentSceneName, SkinManager.Instance.GetSceneName(SceneData.SceneCategory.Loader));
    }
    
	void OnApplicationPause(bool pause) {
        if (pause) {
            AnalyticsManager.Instance.LogFlurryEndTimedEvent("Uso da App");
        } else {
            AnalyticsManager.Instance.LogFlurryTimedEvent("Uso da App");

            // On resume, World is loaded with a fade unless DontReturnToWorld was set or the
            // current scene is excluded; in that case the current view is logged again instead.
            if (!_dontReturnToWorld && CanReturnToWorldFrom()) {
                if (AudioManager.Instance) {
                    AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1);
                }
                LoadScene(SceneData.SceneCategory.World, true);
            } else {
                LogAppNavigation(_currentSceneCategory);
            }
            _dontReturnToWorld = false;
        }
    }

	/// <summary>
	/// Ranked by CalcDeviceLoadStatus. OVERLOAD makes AdjustMemoryToNewScene evict until one cache
	/// entry is left, destroys the current scene before a fade load and blocks postponed fades.
	/// EVICTION triggers LRU destruction. Preloading happens only at UNDERLOAED.
	/// </summary>
	private	enum DeviceStatus
	{
		OVERLOAD	= 0,
		EVICTION	= 1,
		UNDERLOAED	= 2
	}

	/// <summary>
	/// Calculates the current status of the device. If you ask before the scene 
	/// instantiation, you can consider that the scene will be loaded(sceneLoaded).
	/// </summary>
	/// <returns>The device load status.</returns>
	/// <param name="sceneLoaded">If set to <c>true</c> scene loaded.</param>
	private	DeviceStatus CalcDeviceLoadStatus(bool sceneLoaded)
	{
		// With sceneLoaded false, the scene about to be loaded is counted too: 2 loaded scenes are
		// judged as 3.
		int scenesLoaded = sceneLoaded ? _loadedScenes : _loadedScenes+1;
		
		// up to 256 (1 - 2 scenes depending on size)
		if((SystemInfo.systemMemorySize <= 256))
		{
			return DeviceStatus.OVERLOAD;
		}
		
		// up to 512 or without VRAM info (2 scenes)
		if(SystemInfo.systemMemorySize <= 512 ||
            SystemInfo.graphicsMemorySize == 0)
		{
			// Example: 512 MB with 2 scenes loaded and sceneLoaded false gives 3, over the limit
			// of 2, so EVICTION.
			return scenesLoaded <= 2 ? DeviceStatus.UNDERLOAED : DeviceStatus.EVICTION;
		}
		
		// up to 1024 with VRAM info (3 scenes)
		if(SystemInfo.systemMemorySize <= 1024 &&
            SystemInfo.graphicsMemorySize > 0)
		{
			return scenesLoaded <= 3 ? DeviceStatus.UNDERLOAED : DeviceStatus.EVICTION;
		}
		
		// More than 1024MB - the bigger the better. but also the more the heaver
		
		int deviceResolutionLevel = Syvelix.BravaVo.PortabilityConstraints.DeviceResolutionLevel();
		// Scene capacity on larger devices. Example: 2048 MB RAM, 512 MB VRAM and resolution level
		// 2 give (1638.4 + 512) / 80 = 26.88. With 3 scenes loaded, loadPercent is about 11.2, so
		// UNDERLOAED. A higher resolution level shrinks the capacity.
		float neededMemory = (SystemInfo.systemMemorySize * 0.8f + SystemInfo.graphicsMemorySize) /
			(Syvelix.BravaVo.PortabilityConstraints.DeviceResolutionLevel() * 
			 4f*10f); // Ratio for number of scenes and mem ratio
		float loadPercent = (float)_loadedScenes/neededMemory * 100f;
		
		if(_verboseMode)
		{
			Debug.Log("[SceneManager] Number of scenes '"+ neededMemory +
			          "' load : '"+ loadPercent +"' resolution level : '"+ deviceResolutionLevel +"'");
		}
		
		return loadPercent > 100 ? DeviceStatus.EVICTION : DeviceStatus.UNDERLOAED;
	}

	/// <summary>
	/// The Loader scene needs no bundle and is always ready; every other category asks
	/// BundlesManager, and LoadScene drops requests for scenes not ready.
	/// </summary>
	public bool IsSceneReady(SceneData.SceneCategory scene)
    {
        if (scene == SceneData.SceneCategory.Loader) { 
            return true;
        }
        return BundlesManager.Instance.IsSceneBundleReady(scene);
	}

	/// <summary>
	/// Also makes the given skin's scene the current category and name, even when it was not loaded
	/// and nothing is destroyed. The name comes from the named skin, not the active one.
	/// </summary>
	public void DestroySceneNow(SceneData.SkinType skin, SceneData.SceneCategory scene)
	{
		SceneController sceneToUnload = null;
		_currentSceneCategory = scene;
		_currentSceneName = SkinManager.Instance.GetSceneNameFromSkin(skin, scene);
		_loadedSceneControllers.TryGetValue(_currentSceneName, out sceneToUnload);
		if (sceneToUnload != null) {
			DestroyScene(sceneToUnload);
		}
	}

	public void DestroyAllScenesFromSkin(SceneData.SkinType skin)
	{
		// Every entry whose skin type matches is passed to DestroySceneNow, so CurrentSceneName
		// ends as the name for the last matching entry.
		foreach(SceneData sData in _scenesList.SceneData) {
			if (sData.Type == skin) {
				DestroySceneNow(skin, sData.Category);
			}
		}
	}
	
	public void LoadScene(SceneData.SceneCategory scene, bool useFade = true)
	{
		LoadScene(scene, useFade, Color.black, false);
	}
	
	public void LoadScene(SceneData.SceneCategory scene, bool useFade, Color color, bool postponeFade = false)
	{
		// Cleared before the readiness check, so a rejected request still resets it.
		_postponeFade = false;
		_postponeFadeColor = color;

		if (!IsSceneReady(scene)) { return; }

        // Only the call that takes the counter from 0 to 1 starts a load. Calls arriving during a
        // load still increment it and are dropped, and LoadSceneCoroutine sets it back to 0 rather
        // than decrementing.
        if (++_loadSceneSemaphore == 1)
        {
            LogAppNavigation(scene);
            if (useFade)
            {
                // A postponed fade is honoured only when the device is not overloaded. The scene
                // then loads at once and StartNewSceneWithFade fades around the switch once the
                // controller arrives; otherwise the fade wraps the whole load.
                if (CalcDeviceLoadStatus(false) != DeviceStatus.OVERLOAD) {
                    _postponeFade = postponeFade;
                }
                if (_postponeFade) {
                    StartCoroutine(LoadSceneCoroutine(scene));
                } else {
                    StartCoroutine(LoadSceneWithFade(scene, color));
                }
        
            } else
            {
                StartCoroutine(LoadSceneCoroutine(scene));
            }
        }
	}

    /// <summary>
    /// Only categories with a known SceneType are logged. Any exception raised while logging is
    /// caught and reduced to a warning, so the caller continues.
    /// </summary>
    public void LogAppNavigation(SceneData.SceneCategory scene)
    {
        try
        {
            SceneData.SceneType viewType = SceneData.SceneCategoryType(scene);
            if (viewType != SceneData.SceneType.Unknown)
            {
                var parameters = new Dictionary<string, string>();
                parameters["Skin"] = SkinManager.Instance.CurrentSkin.ToString();
                parameters["View Name"] = scene.ToString();
                parameters["View Type"] = viewType.ToString();

                AnalyticsManager.Instance.LogEvent("App Navigation", parameters);
                AnalyticsManager.Instance.LogLocalyticsScreen(scene.ToString());
            }
        }
        catch
        {
            Debug.LogWarning("Failed to log App Navigation event");
        }
    }

	/// <summary>
	/// Order: fade out, drop the current scene on an overloaded device, reuse or request the
	/// target, then fade in. For an uncached scene the fade in starts once the load is requested,
	/// since LoadSceneCoroutine does not wait for the level.
	/// </summary>
	public	System.Collections.IEnumerator LoadSceneWithFade(SceneData.SceneCategory scene,
	                                                        Color color)
	{
		yield return StartCoroutine(_fadeController.FadeOut(color));
		yield return StartCoroutine(DestroyCurrentSceneIfNeeded());
        yield return StartCoroutine(LoadSceneCoroutine(scene));
        yield return StartCoroutine(_fadeController.FadeIn(color));
	}
	
	public	System.Collections.IEnumerator DestroyCurrentSceneIfNeeded()
	{
		// If overloaded, unload current scene.
		if(CalcDeviceLoadStatus(false) == DeviceStatus.OVERLOAD)
		{
			DestroyScene(_currentScene);
			
			if(_verboseMode)
			{	
				Debug.Log(
					"[SceneManager] Current scene destroyed by overload!!");	
			}
            // Clearing both lets ReuseScene and StartNewScene treat the load as having no previous
            // scene.
            _currentSceneName = string.Empty;
			_currentScene = null;
		}	
		yield return null;
	}
	
	private	System.Collections.IEnumerator LoadSceneCoroutine(SceneData.SceneCategory scene)
	{
		try
		{
			string sceneName = SkinManager.Instance.GetSceneName(scene);
			
			if(_verboseMode)
			{	
				Debug.Log(
					"[SceneManager] Loading scene '"+ sceneName +"'");	
			}
		
			SceneController sceneController;
			
			// Check if is already loaded (in cache)
			_loadedSceneControllers.TryGetValue(sceneName, out sceneController);
			// Names and category switch to the target before the scene exists, so
			// SceneControllerStarted can recognise its controller when it arrives.
			_previousSceneName = _currentSceneName;
			_currentSceneCategory = scene;
			_currentSceneName = sceneName;
			if(sceneController != null)
			{
				yield return StartCoroutine(ReuseScene(sceneController));
			} 
			else 
			{	
				ApplicationLoadScene(sceneName);
	        }
		}
		finally
		{
			// Runs when the body completes or throws, so a failed load still releases the counter
			// and IsLoading turns false.
			_loadSceneSemaphore = 0;
		}
	}
	
	/// <summary>
	/// A cached scene needs no level load. It becomes current and newest in the LRU before eviction
	/// runs, so AdjustMemoryToNewScene cannot pick it while others remain. Preloads finish before
	/// other scenes are hidden, and the scene is activated with the previous scene's name.
	/// </summary>
	private	System.Collections.IEnumerator ReuseScene(
		SceneController requestedSceneController)
	{	
		// _currentScene is null when an overloaded device destroyed it before this load.
		var	lastSceneName = (_currentScene == null) ? null : _currentScene.Name;
		
		_currentScene = requestedSceneController;

		_lruCache.Remove(requestedSceneController);
		_lruCache.Add(requestedSceneController);
		
		AdjustMemoryToNewScene(_currentScene);

    	yield return StartCoroutine(PreLoadScenes(requestedSceneController));

		SetScenesActiveState(false);

		requestedSceneController.Activated(true, lastSceneName);
		// ajustar a Configuração de Áudio da Cena
		AudioManager.Instance.AudioDataCollection = _currentScene.AudioDataCollection;
	}

	/// <summary>
	/// Receives every controller whose level has loaded, requested or preloaded. The startup camera
	/// is turned off whenever a controller arrives while it is still active.
	/// </summary>
	public	void	SceneControllerStarted(SceneController awakedSceneController)
	{
		var cam = _camera.gameObject;

		if(cam.activeInHierarchy)
		{
			cam.ForceSetActive(false);
		}

		if (_loadedSceneControllers.ContainsKey(awakedSceneController.Name)) {
			if(_verboseMode)
			{
				Debug.LogError("[SeneManager] Scene alreadly loaded instantiated again '"+
				               awakedSceneController.Name+"' - Load: "+
				               CalcDeviceLoadStatus(true));
			}
			// The second instance is dropped and its load counted off.
			UnityEngine.Object.Destroy(awakedSceneController.gameObject);
			_loadedScenes--;
		} else {
			if(_verboseMode)
			{
				Debug.Log("[SceneManager] Scene Awakes '"+ awakedSceneController.Name+"' - Load: "+
				          CalcDeviceLoadStatus(true));
			}

			// Inactive children are recorded before anything shows or hides the scene, so the list
			// reflects the scene as it loaded.
			CheckDisabledObjects(awakedSceneController);
			_loadedSceneControllers.Add(awakedSceneController.Name, awakedSceneController);
			// A controller whose name matches the pending target becomes current; any other is a
			// preload.
			if(awakedSceneController.Name.Equals(_currentSceneName))
			{
				if(_postponeFade)
				{
					StartCoroutine(StartNewSceneWithFade(awakedSceneController));
				} else
				{
					StartNewScene(awakedSceneController);
				}
			} 
			else //PRELOADING
			{
				// The preload is placed behind the current scene in recency.
				// SetScenesActiveState(true) hides it without calling Desactived.
				_lruCache.Remove(_currentScene);
				_lruCache.Add(awakedSceneController);
				_lruCache.Add(_currentScene); // to make current scene the most recent.
				SetScenesActiveState(true);
			}
		}	
	}

	/// <summary>
	/// The screen fades out only after the scene's controller has arrived, so the switch happens
	/// behind the fade.
	/// </summary>
	private	System.Collections.IEnumerator StartNewSceneWithFade(SceneController awakedSceneController)
	{
		yield return StartCoroutine(_fadeController.FadeOut(_postponeFadeColor));
		StartNewScene(awakedSceneController);
		yield return StartCoroutine(_fadeController.FadeIn(_postponeFadeColor));
	}
	
	private	void StartNewScene(SceneController awakedSceneController)
	{
		// The previous scene is destroyed first when DeleteOnChangeScene asks for it. Its name is
		// still passed to Activated because _currentScene is replaced only afterwards.
		if(_currentScene != null
		   && _currentScene.DeleteOnChangeScene)
		{
			DestroyScene(_currentScene);
		}

		awakedSceneController.Activated(false, (_currentScene == null) ? null : _currentScene.Name);

		_currentScene = awakedSceneController;
		// Eviction runs before the new controller joins the LRU, so it cannot be evicted here.
		AdjustMemoryToNewScene(_currentScene);
		
		// Preloading is started but not awaited, unlike in ReuseScene.
		StartCoroutine(PreLoadScenes(awakedSceneController));       	
				
		// Add after pre-loading to do not remove it from LRU.
		_lruCache.Add(_currentScene);

		SetScenesActiveState(false);

		// ajustar a Configuração de Áudio da Cena
		AudioManager.Instance.AudioDataCollection = _currentScene.AudioDataCollection;
	}
	
	/// <summary>
	/// Polls every 0.01 seconds until the world bundle flag is set; a Loader request returns at
	/// once.
	/// </summary>
	private	System.Collections.IEnumerator WaitForBundleLoad(SceneData.SceneCategory scene)
	{
		while (!BundlesManager.WorldBundleReady && scene != SceneData.SceneCategory.Loader)
			yield return new WaitForSeconds(0.01f);
		
	}
	
	/// <summary>
	/// A listed scene is loaded only if it is not already registered and the device would stay
	/// UNDERLOAED with one more scene. ApplicationLoadScene raises the count at once, so later
	/// entries see earlier preloads before their controllers start.
	/// </summary>
	private	System.Collections.IEnumerator PreLoadScenes(SceneController sceneController)
	{
        foreach(var preLoadScene in sceneController.PreLoadScenes)
		{
	       	string preLoadSceneName = SkinManager.Instance.GetSceneName(preLoadScene);

			if(!_loadedSceneControllers.ContainsKey(preLoadSceneName) &&
						CalcDeviceLoadStatus(false) == DeviceStatus.UNDERLOAED)
			{
                yield return StartCoroutine(WaitForBundleLoad(preLoadScene));
				// A scene whose bundle is still not ready is skipped, not retried.
				if(IsSceneReady(preLoadScene))
				{
					ApplicationLoadScene(preLoadSceneName);

					if(_verboseMode)
					{
						Debug.Log("[SceneManager] Pre-loading scene : '"+ preLoadSceneName +"' - Load: "+
						          CalcDeviceLoadStatus(false));
					}
				} else {
					if(_verboseMode)
					{
						Debug.Log("[SceneManager] Pre-loading scene : '"+ preLoadSceneName + "' not ready");
					}
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Shows only the controller named like _currentScene and hides the rest, touching only those
	/// whose state differs. Hidden scenes get Desactived unless preloading is true. The visible
	/// scene's recorded inactive children are switched off again each time.
	/// </summary>
	public	void SetScenesActiveState(bool preloading)
	{
		foreach (var sceneController in _loadedSceneControllers.Values)
		{	
			// SCENE VISIBILITY
			var visible = sceneController.Name.Equals(_currentScene.Name);

			if(sceneController.gameObject.activeInHierarchy != visible)
			{	
				if(!visible && !preloading)
				{
					sceneController.Desactived();
				}
				sceneController.gameObject.ForceSetActive(visible);
			}
			
			if(visible)
			{
				SetDisabledInitialStatus(sceneController);
			}
		}
	}
	
	/// <summary>
	/// Destroys the LRU's Oldest scene, one per pass, while the device counts as overloaded or
	/// evicting. DestroyScene lowers _loadedScenes, so the status is recomputed, and the loop stops
	/// once one entry is left. On a 256 MB device it always runs down to one.
	/// </summary>
	private	void AdjustMemoryToNewScene(SceneController newScene)
	{
		while((CalcDeviceLoadStatus(true) == DeviceStatus.OVERLOAD ||
			   CalcDeviceLoadStatus(true) == DeviceStatus.EVICTION) && 
			  _lruCache.Count > 1)
		{
				SceneController sceneController = _lruCache.Oldest;
					
				if(_verboseMode)
				{
					Debug.Log("[SceneManager] Removing LRU '"+ sceneController.Name+ 
					          "' - Load: "+ CalcDeviceLoadStatus(true));	
				}
				DestroyScene(sceneController);
		}
	}
	
	/// <summary>
	/// The count rises when the load is requested; the matching decrease comes from DestroyScene or
	/// a dropped duplicate.
	/// </summary>
	private	void ApplicationLoadScene(string scene)
	{
		_loadedScenes++;
		Application.LoadLevelAdditive(scene);
    }

	/// <summary>
	/// Counts like ApplicationLoadScene, but lets the caller wait until the asynchronous load
	/// finishes.
	/// </summary>
	private	System.Collections.IEnumerator ApplicationLoadSceneAsync(string scene)
    {
        _loadedScenes++;
        yield return Application.LoadLevelAdditiveAsync(scene);
	}

	/// <summary>
	/// Notifies the controller through Destroyed, then removes it from the LRU, the dictionary and
	/// its recorded children before destroying the object and lowering the count. Callers
	/// destroying the current scene must clear _currentScene themselves.
	/// </summary>
	private	void DestroyScene(SceneController sceneToDestroy)
	{
		if(_verboseMode)
		{	
			Debug.Log("[SceneManager] Removing scene '"+ sceneToDestroy.Name+ "' - Load: "+ 
			          CalcDeviceLoadStatus(false));
		}	
		
		sceneToDestroy.Destroyed();

		_lruCache.Remove(sceneToDestroy);
		sceneToDestroy.DisabledObjects.Clear();
		_loadedSceneControllers.Remove(sceneToDestroy.Name);

		UnityEngine.Object.Destroy(sceneToDestroy.gameObject);
		_loadedScenes--;
	}

	private	void SetDisabledInitialStatus(SceneController sceneController)
	{
		foreach(var disable in sceneController.DisabledObjects) {
			disable.ForceSetActive(false);
		}
	}
	
	/// <summary>
	/// GetComponentsInChildren with true includes inactive objects and the root itself. Anything
	/// inactive in the hierarchy is recorded unless tagged NotDisable, including an object hidden
	/// only by an inactive parent.
	/// </summary>
	private	void CheckDisabledObjects(SceneController sceneController)
	{
		var allChildren = sceneController.gameObject.GetComponentsInChildren<Transform>(true);
		
		foreach(var child in allChildren)
		{		
			if(!child.gameObject.activeInHierarchy && !string.Equals(child.gameObject.tag, NotDisableTag))
			{
				sceneController.DisabledObjects.Add(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Attaches the listener to the controller at the root of the object's hierarchy. A null
	/// listener, a root-level object or a root without SceneController makes it do nothing.
	/// </summary>
	public static void RegisterLifeCycleListener(GameObject gameObject,
	                    Syvelix.BravaVo.ISceneLifeCycleListener listener)
	{
		var sceneController = FindSceneController(gameObject);
		
		if(sceneController != null &&
		   listener != null)
		{
			sceneController.Listeners.Add(listener);
		}
	}

	public static void UnregisterLifeCycleListener(GameObject gameObject,
	                      Syvelix.BravaVo.ISceneLifeCycleListener listener)
	{
		var sceneController = FindSceneController(gameObject);
		
		if(sceneController != null &&
		   listener != null)
		{
			sceneController.Listeners.Remove(listener);
		}
	}

	/// <summary>
	/// Climbs to the topmost transform and returns its SceneController, or null if it has none. An
	/// object with no parent logs an error and gets null, even if that object holds a controller
	/// itself.
	/// </summary>
	public static SceneController FindSceneController(GameObject gameObject)
	{	
		var parent = gameObject.transform.parent;

		if(parent == null)
		{
			Debug.LogError("[SceneManager] Invalid game object position root... "+
			               "Are you using prefabs and setting parent?  Dont use Awake() register after instantiate.");
		} else
		{
			while(parent.parent != null)
			{
				parent = parent.parent;
			}
			
			var sceneController = parent.GetComponent<SceneController>();
			return sceneController;
		}

		return null;
	}
	
	public	FadeController _fadeControllerPrefab;
	private FadeController _fadeController;
	
	public Camera _camera;
	public	bool _verboseMode = false;

    /// <summary>
    /// Lets HandleException report only the first exception this instance sees.
    /// </summary>
    bool _isFirstException = true;

    public SceneData.SceneCategory _startupScene = SceneData.SceneCategory.Loader;
	public SceneData.SceneCategory StartupScene{
		get { return _startupScene; }
	}

	bool _firstWorldLoad = true;
	/// <summary>
	/// Category of the scene last targeted, also set by DestroySceneNow; resume logging reports it.
	/// </summary>
	SceneData.SceneCategory _currentSceneCategory = SceneData.SceneCategory.Loader;
	public SceneData.SceneCategory CurrentScene { 
		get {return _currentSceneCategory;}
	}

	//== Exceptions HandleCallback ==
	void HandleException(string condition, string stackTrace, UnityEngine.LogType type)
	{
		// Only exception logs are reported, and only once; errors and warnings pass through.
		if((type == LogType.Exception) && _isFirstException)
		{
			_isFirstException = false;
            // If gathering the subscription or disk details throws, the catch sends the same event
            // without those fields.
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("Message", condition);
                parameters.Add("StackTrace", stackTrace);
                parameters.Add("Subscription", SubscriptionManager.Instance.Subscribed.ToString());
                parameters.Add("FreeDiskSpace", AnalyticsHelper.GetValueRange(Syvelix.BravaVo.PlatformUtils.GetFreeMBSpace(), 100));
                parameters.Add("device/gpu/npot", string.Format("{0} / {1} / {2}", SystemInfo.deviceModel, SystemInfo.graphicsDeviceName, SystemInfo.npotSupport.ToString()));
                AnalyticsManager.Instance.LogEvent("Exception", parameters);
            }
            catch
            {
                var parameters = new Dictionary<string, string>();
	            parameters.Add("Message", condition);
                parameters.Add("StackTrace", stackTrace);
                parameters.Add("device/gpu/npot", string.Format("{0} / {1} / {2}", SystemInfo.deviceModel, SystemInfo.graphicsDeviceName, SystemInfo.npotSupport.ToString()));
                AnalyticsManager.Instance.LogEvent("Exception", parameters);
            }
		}
	}
}
