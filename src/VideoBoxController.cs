/*
 * Drives one video tile: it shows exactly one of four status icons, a download progress bar, a
 * preview image and a badge, and reports clicks through PlayVideo with the tile's index. Awake
 * caches the thumb size, builds the icon array and forces the tile into Locked. Because
 * ReadyToPlay and ReadyToStreamWithNoInternet do nothing while the state is None, that initial
 * Locked call is what lets them work later. The other state methods redraw only when the state
 * actually changes.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class VideoBoxController : MonoBehaviour {

	public GameObject _playIcon;
	public GameObject _addIcon;
	public GameObject _downloadingIcon;
	public GameObject _lockIcon;

	public BadgeController _badgeController;

	private enum State {
		ReadyToPlay,
		ReadyToDownload,
		Downloading,
		Locked,
		None
	}

	private State _currentState = State.None;
	private VideoBadgeInfo.BadgeState _currentBadge = VideoBadgeInfo.BadgeState.None;

	public Action<int> PlayVideo;

	public GameObject _thumb;
	public UITexture _preview;
	public UISlider _downloadProgressBar;
	public VideoUnavailableController _unavailable;

	public GameObject Thumb	{ get { return _thumb; } }
	public UITexture Preview { get { return _preview; } }
	
	private Vector2 _size;
	public Vector2 Size { get { return _size; } }

	private float _progress;
	
	private int _videoIndex;
	public int VideoIndex {
		get { return _videoIndex; }
		set { _videoIndex = value; }
	}
	
	/// <summary>
	/// The order here must match the State enum, because SetIcon uses each enum value as an index
	/// into this array.
	/// </summary>
	private GameObject[] _icons;

	void Awake() {
		_size = GetSize();

		_icons = new GameObject[] { 
			_playIcon,
			_addIcon,
			_downloadingIcon,
			_lockIcon
		};

		// Badges are hidden directly because _currentBadge already starts at None, so the SetBadge
		// call below changes nothing.
		_badgeController.HideBadges();
		SetBadge(VideoBadgeInfo.BadgeState.None);
		Locked();
	}

	public void OnClick() {
		if (PlayVideo != null) {
			PlayVideo(_videoIndex);
		}
	}
	
	/// <summary>
	/// Turns on the icon whose index equals the state and turns off the rest; State.None has value
	/// 4, which matches no icon, so it would hide all of them.
	/// </summary>
	private void SetIcon(State state) {
		for (int i = 0; i < _icons.Length; ++i) {
			if (i == (int)state) {
				_icons[i].SetActive(true);
			} else {
				_icons[i].SetActive(false);
			}
		}
	}
	
	public void ReadyToPlay() {
		// Unlike the other state methods, this one runs again when the state is already
		// ReadyToPlay, so it can restore full opacity after the dimmed streaming look.
		if (_currentState != State.None) {
			SetIcon(State.ReadyToPlay);
			_thumb.SetActive(true);

			_icons[(int)State.ReadyToPlay].GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			_downloadProgressBar.gameObject.SetActive(false);
			_currentState = State.ReadyToPlay;
		}
	}
	
	public void ReadyToStreamWithNoInternet() {
		if (_currentState != State.None) {
			SetIcon(State.ReadyToPlay);
			_thumb.SetActive(true);
			
			// Same icon as ReadyToPlay but at 40% alpha; the stored state is also ReadyToPlay.
			_icons[(int)State.ReadyToPlay].GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			
			_downloadProgressBar.gameObject.SetActive(false);
			_currentState = State.ReadyToPlay;
		}
	}

	public void ReadyToDownload() {
		if (_currentState != State.ReadyToDownload) {
			SetIcon(State.ReadyToDownload);
			_thumb.SetActive(true);

			_downloadProgressBar.gameObject.SetActive(true);
			_downloadProgressBar.value = 1f;
			_currentState = State.ReadyToDownload;
		}
	}

	public void Downloading() {
		if (_currentState != State.Downloading) {
			SetIcon(State.Downloading);
			_thumb.SetActive(true);

			_downloadProgressBar.gameObject.SetActive(true);
			_downloadProgressBar.value = 1f;
			_currentState = State.Downloading;
		}
	}

	public void Locked() {
		if (_currentState != State.Locked) {
			SetIcon(State.Locked);
			_thumb.SetActive(true);

			_downloadProgressBar.gameObject.SetActive(true);
			_downloadProgressBar.value = 1f;
			_currentState = State.Locked;
		}
	}

	public void Unavailable() {
		_unavailable.Show();
	}

	public void SetPreview(Shader shaderThumb, Texture2D previewTexture, Texture2D maskTexture) {

		// A new material is created on every call, so each tile gets its own mask and texture;
		// the one it replaces is destroyed.
		if (_preview.material != null) {
			Destroy(_preview.material);
		}
		// _MainTex takes the preview image and _Mask takes the mask; both names must exist in the
		// given shader.
		_preview.material = new Material(shaderThumb);
		_preview.material.SetTexture("_MainTex", previewTexture);
		_preview.material.SetTexture("_Mask", maskTexture);
		_unavailable.Hide();
	}

	public Vector2 GetSize() {
		// Sizes come from the thumb sprite; Awake stores this result in _size, which Size returns.
		UISprite sprite = _thumb.GetComponent<UISprite>();
		return new Vector2() {x = sprite.width, y = sprite.height};
	}

	public void SetProgress(float progress) {

		// The bar is inverted, so it shows how much is left: a progress of 0.25 gives a value of
		// 0.75, and 1.2 gives -0.2, which is clamped to 0.
		progress = 1f - progress;
		float newValue = Mathf.Clamp(progress, 0f, 1f);

		_progress = newValue;
		_downloadProgressBar.value = _progress;
	}
	
	public void SetBadge(VideoBadgeInfo.BadgeState badge) {
		// The badge controller is called only when the badge changes, and any value not listed
		// below is stored but shows nothing new.
		if (_currentBadge != badge) {
			_currentBadge = badge;
			switch(_currentBadge) {
				case VideoBadgeInfo.BadgeState.New:
					_badgeController.SetNewVideoLabel();
					break;
				case VideoBadgeInfo.BadgeState.Ready:
					_badgeController.SetVideoReadyLabel();
					break;
				case VideoBadgeInfo.BadgeState.None:
					_badgeController.HideBadges();
					break;
				default:
					break;
			}
		}
	}
	
}
