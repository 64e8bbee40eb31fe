using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Syvelix.BravaVo;

public class SkinnableLullabyController : MonoBehaviour, IDayCycleListener, ISceneLifeCycleListener {
	[SerializeField]
	private LullabyObject[] _lullabyObjects;
	
	[SerializeField]
	private BackButton _backButton;
	
	[SerializeField]
	private SkeletonAnimation _background;
	
	[SerializeField]
	private float _backgroundAspectRatio;
	
	[SerializeField]
	private Camera _camera;
	
	[SerializeField]
	private Color _dayColor;
	
	[SerializeField]
	private Color _nightColor;
	
	[SerializeField]
	private string[] _songs;
	
	[SerializeField]
	private string _lampSlot;
	
	private bool _androidBackPressed;
	private bool _awaked = false;
	private float _bgFullWidth;
	private float _screenAspectRatio;
	private Vector3 _initialPosition;
	private Vector3 _initialScale;
	private List<GameObject> _lullabyObjectInstances;
	
	private void Awake(){
		SceneManager.RegisterLifeCycleListener (gameObject, this);
		
		_lullabyObjectInstances = new List<GameObject>();

		_screenAspectRatio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
		_initialPosition = _background.transform.localPosition;
		_initialScale = _background.transform.localScale;
		
		UpdateBackgroundAspectRatio(true);
	}
	
	private void Start(){
		SetupLullabyObjects();
	}
	
	private void Update(){
		UpdateBackgroundAspectRatio();
		
		#if UNITY_ANDROID 
		if(Input.GetKeyUp (KeyCode.Escape) && !_androidBackPressed) {
			_androidBackPressed = true;
			GoToWorldHandler();
		}
		#endif
	}
	
	public void Activated(bool reuse, string lastSceneName){
		if(!_awaked){
			Initialize();
		}

		if (AudioManager.Instance != null) {
			AudioManager.Instance.DecreaseBackgroundVolumeWithFade (0f);
		}
		
		_androidBackPressed = false;
	}

	public void Desactived(){
	}

	public void Destroyed(){
		_awaked = false;
	}

	private void GoToWorldHandler(){
		if (AudioManager.Instance != null) {
			AudioManager.Instance.Play("Back");
			AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1f);
		}

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Vagão Lullaby");
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
	}

	private void SetupLullabyObjects(){
		foreach (LullabyObject lullabyObject in this._lullabyObjects) {
			var lullabyInstance = InstantiateLullabyObject(lullabyObject);
			_lullabyObjectInstances.Add(lullabyInstance);

			if (lullabyObject.SlotName == _lampSlot) {
				SkinnableLullabyPlayer lampPlayer = lullabyInstance.GetComponent<SkinnableLullabyPlayer>();
				lampPlayer.Init(_camera);
			}
		}
	}

	private GameObject InstantiateLullabyObject(LullabyObject lullabyObject){
		var lullabyInstance = (GameObject) Instantiate(lullabyObject.Prefab);
		ResetLullabyObjectScale(lullabyInstance);

		lullabyInstance.transform.localPosition = new Vector3(0f, 0f, lullabyInstance.transform.position.z - 1f);
		_background.skeleton.FindSlot(lullabyObject.SlotName).attachment = new GameObjectAttachment(lullabyInstance, lullabyInstance.name);

		return lullabyInstance;
	}

	private void ResetLullabyObjectScale(GameObject go){
		go.transform.parent = _background.transform.parent.parent;
		go.transform.localScale = Vector3.one;
		go.transform.parent = _background.transform;
		var scale = 1/go.transform.localScale.y;
		go.transform.localScale *= scale;
	}

	private void SetupButtons() {
		_backButton.TouchNotification += GoToWorldHandler;
	}

	// Called periodicaly to maintain the aspect ratio and update objects scale accordingly
	private void UpdateBackgroundAspectRatio(bool forced = false) {
		var screenAspectRatio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;

		// Check if the screen size changed
		if (forced || (_screenAspectRatio != screenAspectRatio)) {
			_screenAspectRatio = screenAspectRatio;

			// This factor indicates to what extent the screen aspect ratio has changed relative to the desired aspect ratio
			var scaleFactor = _screenAspectRatio/_backgroundAspectRatio;

			// Update the background scale
			Vector3 newScale = _initialScale;
			newScale.x = newScale.x * scaleFactor;
			_background.transform.localScale = newScale;

			// Update the background position
			Vector3 newPosition = _initialPosition;
			newPosition.x = newPosition.x * scaleFactor;
			_background.transform.localPosition = newPosition;

			foreach (var tentativeLullabyObject in _lullabyObjectInstances) {
				ResetLullabyObjectScale(tentativeLullabyObject);
			}
		}
	}
	
	public void Initialize() {
		_awaked = true;
		SetupButtons();
	}
	
	#region MonoBehavior
	private void OnEnable(){
		DayCycleManager.RegisterWorldTimeListener(this);
	}
	
	private void OnDisable(){
		DayCycleManager.UnregisterWorldTimeListener(this);
	}
	#endregion
	
	#region IDayCycleListener implementation
	public void HandleNight ()
	{
		_camera.backgroundColor = _nightColor;
	}
	
	public void HandleDay ()
	{
		_camera.backgroundColor = _dayColor;
	}
	#endregion
	
	[Serializable]
	public class LullabyObject {
		[SerializeField]
		private string _slotName;
		
		[SerializeField]
		private GameObject _prefab;
		
		public string SlotName {
			get { return _slotName; }
		}
		
		public GameObject Prefab {
			get { return _prefab; }
		}
	}
}
