/*
 * Drives a tile that stands for a group of videos: clicks report its index through EnterGroup, and
 * a texture serves as its preview. In Awake it caches the thumb size, tilts the banner at random,
 * and hides any badges. AddOffset then uses that cached size to add horizontal jitter. SetBadge
 * maps five group badge states onto the badge controller.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class VideoGroupBoxController : MonoBehaviour {

	public GroupBadgeController _badgeController;

	public Action<int> EnterGroup;

	public GameObject _thumb;
	public UITexture _preview;
	
	private Vector2 _size;

	private int _videoIndex;

	private GroupBadgeInfo.BadgeState _currentBadge = GroupBadgeInfo.BadgeState.None;
	
	private void Awake() {
		_size = GetSize();
		
		// Tilts the banner by a random angle between -3 and 3 degrees around the view axis, so
		// each tile lies at a slightly different angle.
		_bannerParent.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-3.0f, 3.0f), Vector3.back);
			
		_badgeController.HideBadges();
		SetBadge(GroupBadgeInfo.BadgeState.None);
	}

	public void OnClick() {
		if (EnterGroup != null) {
			EnterGroup(_videoIndex);
		}
	}
	
	public void SetPreview(Texture2D previewTexture) {
		_preview.mainTexture = previewTexture;
	}
	
	public Vector2 GetSize() {
		UISprite sprite = _thumb.GetComponent<UISprite>();
		return new Vector2() {x = sprite.width, y = sprite.height};
	}

	public GameObject Thumb { get { return _thumb; } }
	public UITexture Preview { get { return _preview; } }

	public Vector2 Size { get { return _size; } }
	
	public int VideoIndex {
		get { return _videoIndex; }
		set { _videoIndex = value; }
	}

	public GameObject _bannerParent;
	public GameObject _offsetPivot;

	public void AddOffset() {
		
		Vector3 localPosition = _offsetPivot.transform.localPosition;
		// Moves the pivot by up to 5% of the tile width in either direction. A width of 200 gives
		// a shift between -10 and 10. Repeated calls add up, and before Awake the size is zero, so
		// the call adds nothing.
		localPosition.x += UnityEngine.Random.Range(-_size.x*0.05f, _size.x*0.05f);
		_offsetPivot.transform.localPosition = localPosition;
	}
	
	public void SetBadge(GroupBadgeInfo.BadgeState badge) {
		// Acts only when the badge changes; the None case relies on Awake having already hidden
		// the badges.
		if (_currentBadge != badge) {
			_currentBadge = badge;
			switch(_currentBadge) {
				case GroupBadgeInfo.BadgeState.New:
					_badgeController.SetGroupNewVideos();
					break;
				case GroupBadgeInfo.BadgeState.Ready:
					_badgeController.SetGroupReadyVideos();
					break;
				case GroupBadgeInfo.BadgeState.ReadyAndNew:
					_badgeController.SetGroupReadyAndNewVideos();
					break;	
				case GroupBadgeInfo.BadgeState.AllNew:
					_badgeController.SetGroupAllNew();
					break;	
				case GroupBadgeInfo.BadgeState.None:
					_badgeController.HideBadges();
					break;
				default:
					break;
			}
		}
	}
}
