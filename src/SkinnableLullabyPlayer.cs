/*
 * Runs a lamp that plays a shuffled lullaby playlist. On enable it shows the off animation, waits
 * _autoStartDelay and starts playback if nothing is playing and the object is still enabled.
 * Tapping its box collider, hit by a raycast from the camera given to Init, toggles playback.
 * While playing, Update moves to the next song whenever the current one is no longer sounding, and
 * it wraps to the start of the list. Stopping switches back to the off animation, stops the
 * current song and hides the light effect.
 */
using System;
using System.Collections;
using UnityEngine;
using Syvelix.BravaVo;

public class SkinnableLullabyPlayer : InteractableItem {
	[SerializeField]
	private GameObject _lightFxPrefab;
	
	[SerializeField]
	private string[] _songs;

	[SerializeField]
	[SpineAnimation]
	private string _lampOnAnimation;

	[SerializeField]
	[SpineAnimation]
	private string _lampOffAnimation;
	
	[SerializeField]
	private string _lampSound;
	
	[SerializeField]
	private float _autoStartDelay = 1f;
	
	private string[] _songPlaylist;
	private GameObject _lightFx;
	private bool _isPlaying;
	private int _currentSongIndex;
	private BoxCollider _boxCollider;
	private Camera _camera;
	private SkeletonAnimation _skeletonAnimation;
	/// <summary>
	/// OnDisable clears this flag so an Intro still waiting out its delay does not start playback
	/// afterwards.
	/// </summary>
	private bool _intro;

	private void Awake(){
		_boxCollider = GetComponent<BoxCollider>();
		_skeletonAnimation = GetComponent<SkeletonAnimation>();
	}
	
	private void OnEnable(){
		_intro = true;
		StartCoroutine(Intro());
	}
	
	private void OnDisable(){
		_intro = false;
		StopSongPlayback();
	}
	
	private IEnumerator Intro(){
		if(_lightFx != null){
			_lightFx.SetActive(false);
		}

		_skeletonAnimation.state.SetAnimation(0,_lampOffAnimation,true);
		
		yield return new WaitForSeconds(_autoStartDelay);

		if(!_isPlaying && _intro){
			StartSongPlayback();
		}
	}
	
	public void Init(Camera camera){
		_camera = camera;
	}
	
	void Update () {
		CheckLampInput();				
		
		// Check if the current song has reached the end
		if(_isPlaying && !AudioManager.Instance.SoundPlaying(_songPlaylist[_currentSongIndex])){
			// With four songs, index 3 wraps to 0, so the same shuffled order repeats until
			// playback restarts.
			_currentSongIndex = _currentSongIndex + 1 < _songPlaylist.Length ? _currentSongIndex + 1 : 0;
			AudioManager.Instance.Play(_songPlaylist[_currentSongIndex]);
		}
	}
	
	// Check if user has pressed the lamp
	private void CheckLampInput(){
		// Until Init supplies a camera, _camera stays null and taps are ignored.
		if(_camera != null && _boxCollider != null && Input.GetMouseButtonDown(0)){
			var ray = _camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if(Physics.Raycast(ray, out hitInfo)){
				if(hitInfo.collider == _boxCollider){
					var itemName = name;
					// A clone named XLullaby(Clone) is logged as X.
					itemName = itemName.Replace("Lullaby", String.Empty).Replace("(Clone)", String.Empty);

					LogInteraction(itemName);

					if(_isPlaying){
						// Here the lamp sound marks switching off; when switching on,
						// StartSongPlayback plays it instead.
						AudioManager.Instance.Play(_lampSound);
						StopSongPlayback();
					}else{
						StartSongPlayback();
					}
				}
			}
		}
	}
	
	private void CreateLightFx(){
		if(_lightFx == null){
			_lightFx = (GameObject) GameObject.Instantiate(_lightFxPrefab);
			_lightFx.transform.parent = transform.parent;
			_lightFx.transform.localScale = _lightFxPrefab.transform.localScale;
			_lightFx.transform.localPosition = new Vector3(1034f,704f, -100f);

			// Overrides light fx collider so it could be automatically start / stop audio
			var boxCollider = _lightFx.GetComponent<BoxCollider>();
			if(boxCollider != null){
				boxCollider.center = Vector3.zero;
				boxCollider.size = new Vector3(3000f,2000f, 0f);
			}
		}
	}
	
	private void StartSongPlayback(){
		_isPlaying = true;

		_skeletonAnimation.state.SetAnimation(0,_lampOnAnimation,true);
		AudioManager.Instance.Play(_lampSound);
		
		AnalyticsManager.Instance.LogFlurryTimedEvent("LullabySongPlayback");
		CreateLightFx();
		
		// Copying keeps _songs in its authored order, and each start reshuffles a fresh copy.
		_songPlaylist = new string[_songs.Length];
		Array.Copy(_songs, _songPlaylist, _songs.Length);
		Shuffle(_songPlaylist);
		
		_lightFx.SetActive(true);
		_currentSongIndex = 0;

		AudioManager.Instance.Play(_songPlaylist[_currentSongIndex]);
	}
	
	private void StopSongPlayback(){
		_isPlaying = false;

		_skeletonAnimation.state.SetAnimation(0,_lampOffAnimation,true);

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("LullabySongPlayback");
		// _songPlaylist stays null until the first start, so a disable before any playback skips
		// the stop call.
		if(AudioManager.Instance != null && _songPlaylist != null){
			AudioManager.Instance.Stop(_songPlaylist[_currentSongIndex]);
		}
		if(_lightFx != null){
			_lightFx.SetActive(false);
		}
	}
	
	private void Shuffle(string[] texts) {
        for (int i = 0; i < texts.Length; i++) {
           string tmp = texts[i];
           // The integer Range excludes its upper bound, so r lies in i..Length-1 and each slot
           // swaps with itself or a later one, which is a Fisher–Yates shuffle.
           int r = UnityEngine.Random.Range(i, texts.Length);
           texts[i] = texts[r];
           texts[r] = tmp;
        }
    }
}
