/*
 * Lights one piano key while any touch is over its collider and turns it off when all touches
 * leave it. Each press fires ButtonClicked and plays the key's sound once.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class MagicPianoButton : MonoBehaviour 
{
	public Camera _camera;
	public CarouselController _carouselController;
	public string _spriteOn;
	public string _spriteOff;
	public string _soundName;
	private bool _clicked;
	private Vector3 _mousePosition;
	public Action ButtonClicked;

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			bool releaseControl = true;
			foreach(Touch t in Input.touches)
			{
				// Each touch is projected to the collider's own depth, so the bounds test depends
				// only on x and y.
				_mousePosition = _camera.ScreenToWorldPoint(t.position);
				_mousePosition.z = GetComponent<Collider>().bounds.center.z;
				
				if(GetComponent<Collider>().bounds.Contains(_mousePosition))
				{
					if(!_clicked)
					{
						this.Click();
					}
					releaseControl = false;
				}
			}
			
			if(releaseControl && _clicked)
			{
				this.Release();
			}
		}
		else
		{
			// With no touches, a key stays lit while the carousel is in DraggingCarousel. It goes
			// off once the carousel is None or Dragging.
			if((_clicked && _carouselController._currentState == CarouselController.DragState.None) || (_clicked && _carouselController._currentState == CarouselController.DragState.Dragging ))
			{
				this.Release();
			}
		}
	}
	
	private void Click()
	{
		Extensions.Fire(ButtonClicked);
		_clicked = true;
		GetComponent<UISprite>().spriteName = _spriteOn;
		if(AudioManager.Instance != null) AudioManager.Instance.PlayWithDynamicAudioSource(this._soundName);
	}
	
	private void Release()
	{
		_clicked = false;
		GetComponent<UISprite>().spriteName = _spriteOff;
	}


}
