/*
 * Rotates a carousel about its z axis from touch input and plays a tick each time it enters a new
 * 60 degree sector. On release it snaps the carousel to the nearest sector and reports that
 * sector's piano mode. UpdateTouch runs the state machine: Click chooses between grabbing the
 * carousel and an ordinary touch, Drag turns the carousel, and Release may start
 * FixCarouselPosition. Modes go out through ChangeMode. CountDownOnGoing is set from outside and
 * blocks new clicks here and in CarouselButton.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;
using System;

public class CarouselController : MonoBehaviour
{
	public Camera _camera;
	public AnimationCurve _carouselAnimationSpeedCurve;
	public GameObject[] _carouselButtons;
	public enum DragState
	{
		Dragging, DraggingCarousel, None
	}
	public DragState _currentState = DragState.None;
	public DragState CurrentState 
	{ 
		get { return _currentState; } 
	}
	/// <summary>
	/// ChangeMode calls every subscriber with the chosen mode.
	/// </summary>
	public Action<MagicPianoGameController.MagicPianoMode> PerformModeChange;
	private bool _carouselRotationInitialized;
	private float _lastXMousePosition;
	private MagicPianoGameController.MagicPianoMode _magicPianoMode = MagicPianoGameController.MagicPianoMode.PIANO;
	private int _degree;
	private int _lastDegree;
	private Vector3 _clickPosition;
	private bool _countDownOnGoing;

	public bool CountDownOnGoing 
	{
		get{ return _countDownOnGoing; }
		set{ this._countDownOnGoing = value; }
	}

    void Awake()
    {
		for (int i = 0; i < _carouselButtons.Length; i++)
		{
			// Builds a mesh of eight triangles over six vertices for each button and gives the
			// same mesh to both the filter and the collider.
			_carouselButtons[i].AddComponent(typeof(MeshCollider));
			_carouselButtons[i].AddComponent(typeof(MeshFilter));
			
			float Square3 = 1.25f;
			Vector3 V0 = new Vector3(0, 1 * Square3, 0) * 0.288f * 1000;
			Vector3 V1 = new Vector3(0.866f, -0.5f * Square3, 0) * 0.288f * 1000;
			Vector3 V2 = new Vector3(-0.866f, -0.5f * Square3, 0) * 0.288f * 1000;
			Vector3 V0b = new Vector3(0, 1 * Square3, 1)* 0.288f * 1000;
			Vector3 V1b = new Vector3(0.866f, -0.5f * Square3, 1)* 0.288f * 1000;
			Vector3 V2b = new Vector3(-0.866f, -0.5f * Square3, 1)* 0.288f *1000;
			
			Mesh msh = new Mesh();
			msh.name = "Collider";
			msh.vertices = new Vector3[] { V0, V1, V2, V0b, V1b, V2b };
			msh.triangles = new int[]{0,1,2, 3,1,0, 4,1,3, 0,2,3, 2,5,3, 4,2,1, 4,5,2, 5,4,3};

			_carouselButtons[i].GetComponent<MeshFilter>().mesh = msh;
			_carouselButtons[i].GetComponent<MeshCollider>().sharedMesh = msh;

		}

    }

    void Update ()
    {
		UpdateTouch();
      	PlaySound();
    }

	private void UpdateEditor()
	{
		switch(_currentState)
		{
			case DragState.None:
				if(Input.GetButtonDown("Fire1"))
				{
					Click ();
				}
				break;
			case DragState.Dragging:
				if(Input.GetButtonUp("Fire1"))
				{
					Release ();
				}
				break;
			case DragState.DraggingCarousel:
				if(Input.GetButtonUp("Fire1"))
				{
					Release ();
				}
				else
				{
					Drag ();
				}
				break;
		}
	}


	
	private void UpdateTouch()
	{
		if (Input.touchCount > 0)
		{
			// Only the first touch is tracked. Click, Drag and Release read Input.mousePosition
			// rather than the touch, so they rely on Unity mirroring the first touch into the
			// mouse position.
			var touch = Input.GetTouch(0);
			
			if (touch.phase == TouchPhase.Began)
			{
				Click ();
			}
			else if ((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) && _currentState == DragState.DraggingCarousel)
			{
				Drag();
			}
			else if (touch.phase == TouchPhase.Ended && _currentState != DragState.None)
			{
				Release ();
			}

		}
		else if(_currentState != DragState.None)
		{
			Release ();
		}
	}
	
	public void Reset()
	{
		transform.eulerAngles = Vector3.zero;
	}

	private void Click()
	{
		if(!_countDownOnGoing)
		{
			_lastDegree = Mathf.RoundToInt(transform.eulerAngles.z);

			Vector3 worldPos = _camera.ScreenToWorldPoint(Input.mousePosition);
			worldPos.z = 0;
			
			Vector3 carouselCenterPos = transform.position;
			carouselCenterPos.z = 0;
			
			Vector3 dist = worldPos - carouselCenterPos;
			
			// Only a touch within 0.8 world units of the centre, measured in the XY plane, grabs
			// the carousel. StopAllCoroutines cancels a snap still running on this component, but
			// not a CarouselButton spin.
			if ((dist).magnitude < 0.8f)
			{
				StopAllCoroutines();
				_clickPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
				_currentState = DragState.DraggingCarousel;
			}
			else
			{
				_currentState = DragState.Dragging;
			}
		}
	}

	private void Drag()
	{

		Vector3 worldPos = _camera.ScreenToWorldPoint(Input.mousePosition);
		
		// The first Drag after a grab only records x, so the carousel does not jump by the
		// distance to an old position.
		if (!_carouselRotationInitialized)
		{
			_lastXMousePosition = worldPos.x;
			_carouselRotationInitialized = true;
		}
		else
		{
			// Turns 75 degrees per world unit of horizontal movement; moving right raises z.
			// Example: moving from x 0.2 to 0.1 lowers z by 7.5 degrees.
			if (_lastXMousePosition > worldPos.x)
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z - (_lastXMousePosition - worldPos.x) * 75);
			}
			else if (_lastXMousePosition < worldPos.x)
			{
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + (worldPos.x - _lastXMousePosition) * 75);
			}
			
			_lastXMousePosition = worldPos.x;
		}
	}

	private void PlaySound()
	{
		_degree = Mathf.RoundToInt(transform.eulerAngles.z);

		// Rounds to the nearest multiple of 60, with sector edges at 30 plus multiples of 60.
		// Example: 95 becomes 120 and 345 becomes 0.
		if(_degree >= 330 || _degree < 30)
			_degree = 0;
		else if(_degree >= 30 && _degree < 90)
			_degree = 60;
		else if(_degree >= 90 && _degree < 150)
			_degree = 120;
		else if(_degree >= 150 && _degree < 210)
			_degree = 180;
		else if(_degree >= 210 && _degree < 270)
			_degree = 240;
		else if(_degree >= 270 && _degree < 330)
			_degree = 300;
		
		if(_lastDegree != _degree)
		{
			_lastDegree = _degree;
			if(AudioManager.Instance != null) AudioManager.Instance.PlayWithDynamicAudioSource("CarouselSelect");
		}
	}

	private void Release()
	{
		if(_currentState == DragState.DraggingCarousel)
		{
			_carouselRotationInitialized = false;
			Vector3 releasePosition = _camera.ScreenToWorldPoint(Input.mousePosition);
			// A tap on the centre that moves less than 0.05 world units leaves the carousel where
			// it is and raises no mode change.
			if((_clickPosition - releasePosition).magnitude >= 0.05f)
			{
				StartCoroutine(FixCarouselPosition());
			}
		}
		
		_currentState = DragState.None;
	}

	private IEnumerator FixCarouselPosition()
	{
		Vector3 memEulerAngles = transform.eulerAngles;
		float currentZ = memEulerAngles.z;
		float center = 0.0f;

		// These sectors are open at the lower edge and closed at the upper one. Every other angle,
		// from above 330 up to 30, belongs to PIANO, centred on 0.
		if (currentZ > 30 && currentZ <= 90)
		{
			center = 60;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.ANIMALS;
		}
		else if (currentZ > 90 && currentZ <= 150)
		{
			center = 120;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.NUMBERS;
		}
		else if (currentZ > 150 && currentZ <= 210)
		{
			center = 180;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.COLORS;
		}
		else if (currentZ > 210 && currentZ <= 270)
		{
			center = 240;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.LEAVES;
		}
		else if (currentZ > 270 && currentZ <= 330)
		{
			center = 300;
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.STARS;
		}
		else
		{
			_magicPianoMode = MagicPianoGameController.MagicPianoMode.PIANO;
		}

		// The mode is reported before the animation starts, so listeners switch boards while the
		// carousel is still turning.
		ChangeMode(_magicPianoMode);
		float currentTime = 0;
		
		Vector3 rotation = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
		
		// These loops test the angle read back from the transform, which Unity keeps between 0 and
		// 360. Each frame steps 5 degrees times the speed curve at the elapsed time, and each
		// check sees the value set on the previous frame.
		if(transform.eulerAngles.z > center)
		{
			if(center == 0 && transform.eulerAngles.z > 330)
			{
				// Turns upward past 360; the read-back angle wraps to a small value and ends the
				// loop. Example: 345 climbs until it reads about 2, then snaps to 0.
				while(transform.eulerAngles.z > 330 && transform.eulerAngles.z < 360)
				{
					transform.eulerAngles = rotation;
					
					currentTime += Time.deltaTime;
					rotation.z += 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
					
					yield return null;
				}
			}
			else if(center == 0 && transform.eulerAngles.z < 30)
			{
				// Turns downward past 0; the read-back angle wraps to about 359, which ends the
				// loop.
				while(transform.eulerAngles.z < 30)
				{
					transform.eulerAngles = rotation;
					
					currentTime += Time.deltaTime;
					rotation.z -= 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
					
					yield return null;
				}
			}
			else
			{
				while(transform.eulerAngles.z > center)
				{
					transform.eulerAngles = rotation;
					
					currentTime += Time.deltaTime;
					rotation.z -= 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
					
					yield return null;
				}
			}
		}
		else
		{
			while(transform.eulerAngles.z < center)
			{
				transform.eulerAngles = rotation;
				
				currentTime += Time.deltaTime;
				rotation.z += 5 * _carouselAnimationSpeedCurve.Evaluate(currentTime);
				
				yield return null;
			}
		}
		
		rotation.z = center;
		transform.eulerAngles = rotation;
	}

	public void ChangeMode(MagicPianoGameController.MagicPianoMode magicPianoMode)
	{
		if(PerformModeChange != null)
			PerformModeChange(magicPianoMode);


	}
}
