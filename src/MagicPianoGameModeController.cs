/*
 * Groups one mode's piano keys and reports, through ButtonClicked, the first key press after each
 * time the board is enabled.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class MagicPianoGameModeController : MonoBehaviour 
{
	public Camera _camera;
	public GameObject[] _buttons;
	public GameObject _root;
	public bool _resize;
	private bool _buttonClicked;
	public Action ButtonClicked;
	
	private void Awake()
	{
		foreach(var button in _buttons)
		{
			MagicPianoButton mpb = button.GetComponent<MagicPianoButton>();
			// Every key funnels into NotifyButtonClicked, which fires at most once until OnEnable
			// clears the flag.
			mpb.ButtonClicked = this.NotifyButtonClicked;
		}

		if(_resize)
		{
			Vector3 worldPos = _camera.ScreenToWorldPoint(new Vector3(Screen.width, 0,0));
			
			float width = 2*(worldPos.x/_root.transform.localScale.x);
			float buttonCount = _buttons.Length;
			float spacing = 3f;
			float margin = (width - (buttonCount - 1) * (spacing/2))/ buttonCount;
			margin *=2;
		}
	}
	
	private void OnEnable()
	{
		// Showing the board again lets the next press be counted.
		_buttonClicked = false;
	}

	private void NotifyButtonClicked()
	{
		if(!this._buttonClicked)
		{
			this._buttonClicked = true;
			Extensions.Fire(ButtonClicked);
		}
	}
	
}
