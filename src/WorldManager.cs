/*
 * Turns touch drags into rotation of every registered CircleController and drives their inertia
 * each frame, once IntroExecuted has set the static _canMove. A press zeroes all speeds, each held
 * frame rotates the circles by the horizontal finger movement and adds to their drag distance, and
 * the release turns that distance into a fling speed. State shared with other classes is static:
 * the circle list, the locomotive controllers and DragReleased, which the camera zooms clear to
 * stop a touch. It also plays random ambient sounds, picks day or night background audio, and
 * quits on Escape when no window is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Syvelix.BravaVo;

public class WorldManager : MonoBehaviour, IDayCycleListener
{
    private
    const int DragSpeed = 55;
    private
    const float InertiaFrameCountToTimeFactor = 2;

    private
    static List<CircleController> _circleControllers = new List<CircleController>();
    private
    static CircleController _firstLocomotiveCircleController;
    private
    static CircleController _lastLocomotiveCircleController;
    /// <summary>
    /// Stays false until IntroExecuted and gates all drag and inertia.
    /// </summary>
    private
    static bool _canMove = false;
    private
    static bool _blockDrag = false;
    private
    static bool _dragReleased = true;

    private bool _performingTouch = false;
    private bool _stopOnTouch = false;
    private float _dragLastPosition = 0;
    /// <summary>
    /// Counts the frames of the current drag; TouchMovement increments it and StopMovement divides
    /// by it.
    /// </summary>
    private float _frameCounts = 0;
    private bool _quitingApplication = false;
    private bool _canCheckUpdate = false;

    public static CircleController FirstLocomotiveCircleController
    {
        get { return _firstLocomotiveCircleController; }
        set { _firstLocomotiveCircleController = value; }
    }
    public static CircleController LastLocomotiveCircleController
    {
        get { return _lastLocomotiveCircleController; }
        set { _lastLocomotiveCircleController = value; }
    }

    public static bool BlockDrag
    {
        get { return _blockDrag; }
        set { _blockDrag = value; }
    }

    public static bool DragReleased
    {
        get { return _dragReleased; }
        set { _dragReleased = value; }
    }

    // Use this for initialization 
    void Awake ()
    {
        // Statics outlive the scene, so each new manager resets them.
        _canMove = false;
        _dragReleased = true;
    }

    void OnEnable() {
        // The first enable, and any enable after OverrideCanCheckUpdate, skips the check; the flag
        // is then set again, so later re-enables run it.
        if (_canCheckUpdate)
        {
            LoadDataManager.Instance.CheckForUpdate();
        }
        _canCheckUpdate = true;
		DayCycleManager.RegisterWorldTimeListener(this);
	}
	
	void OnDisable() {
		DayCycleManager.UnregisterWorldTimeListener(this);
	}

    public string[] _randomWorldSounds;
    private float _randomSoundTimer = 0f;
    public float _randomSoundTime = 15f;

    // Update is called once per frame 
    void Update()
    {
		PerformCircleDrag();

        PlayRandomSounds();

        // Escape quits only when no window is on the stack, and only once.
        if (!_quitingApplication && WindowsManager.Instance.GetStackSize() == 0 && Input.GetKeyUp(KeyCode.Escape))
        {
            _quitingApplication = true;
            Application.Quit();
        }
    }

    private void PlayRandomSounds()
    {
        _randomSoundTimer += Time.deltaTime;

        // The timer resets even when no sounds are set. Random.Range with int bounds excludes the
        // upper bound, so every index can be picked.
        if (_randomSoundTimer >= _randomSoundTime)
        {
            _randomSoundTimer = 0f;
            if (_randomWorldSounds.Length > 0)
            {
                AudioManager.Instance.Play(_randomWorldSounds[UnityEngine.Random.Range(0, _randomWorldSounds.Length)], false);
            }
        }
    }

	
    private void UpdateCircleMovement()
    {
        foreach (CircleController circleController in _circleControllers)
        {
			if(!_performingTouch) {
				circleController.PerformInertia();
			}
            circleController.PerformRegularSpeed();
        }
    }

	void OnDestroy(){
		// Without this, the statics would still point at this scene's circles after it is
		// destroyed.
		_firstLocomotiveCircleController = null;
		_lastLocomotiveCircleController = null;
		_circleControllers.Clear ();
		DayCycleManager.UnregisterWorldTimeListener (this);
	}
    
    public static void IntroExecuted()
    {
        _canMove = true;
        RandomTvButton.Instance.Enable();
        ParentMenu.Instance.Enable();
        SwitchSkinButton.Instance.Enable();
        ShopCartButton.Instance.Enable();
        PlayBackground();
        BundlesManager.Instance.UnloadResourceBundles();
        ScenarioManager.Instance.HandleOnOpen();

        if (KiwiManager.Instance.PendingInvalidSubscriptionmessage)
        {
            WindowsManager.Instance.ShowMessagePopup(LocationProvider.Instance.GetString("KiwiSubscriptionFailedTitle"), LocationProvider.Instance.GetString("KiwiSubscriptionFailedMessage"));
        }
    }

	public static bool WorldStarted(){
		return _canMove;
	}

    private void PerformCircleDrag()
    {
        if (_canMove)
        {
            // Ends a touch in progress once something clears DragReleased, such as a camera zoom.
            bool forceStop = !_dragReleased && _performingTouch;

            if (!_blockDrag)
            {
                // A finger lifted after a forced stop has no touch left to stop.
                if ((Input.GetMouseButtonUp(0) && _performingTouch) || forceStop)
                {
                    StopMovement();
                }

                // On a frame with both a release and a press, the release is handled first.
                if (Input.GetMouseButtonDown(0))
                {
                    StartMovement();
                }

                if (Input.GetMouseButton(0) && _performingTouch)
                {
                    TouchMovement();
                }
            }

            foreach (CircleController circleController in _circleControllers)
            {
                if (!_performingTouch)
                {
                    circleController.PerformInertia();

                }else if(_stopOnTouch){
                    
                    // A finger held almost still for more than 15 frames sets _stopOnTouch. The
                    // frame count and distance restart here, so only movement after the pause
                    // counts toward the fling.
                    _frameCounts = 1;
                    circleController.DragDistance = 0;
                    
                }
                
                circleController.PerformRegularSpeed();
            }

            _stopOnTouch = false;
        }
    }
    
    private void StopMovement()
    {
        foreach (CircleController circleController in _circleControllers)
        {
            // Fling speed is the drag distance over half the frame count, e.g. 10 units over 20
            // frames gives a speed of 1; a touch in progress has counted at least one frame.
            circleController.Speed = circleController.DragDistance / (_frameCounts / InertiaFrameCountToTimeFactor);
            circleController.DragDistance = 0f;
        }
        
        _frameCounts = 0;
        _performingTouch = false;
        _dragLastPosition = 0;
    }

    private void StartMovement()
    {
        _performingTouch = true;
        // Stored as a fraction of screen width; for example, 540 on a 1080-wide screen is 0.5.
        _dragLastPosition = Input.mousePosition.x / Screen.width;
        
        foreach (CircleController circleController in _circleControllers)
        {
            circleController.Speed = 0f;
        }
    }
    
    private void TouchMovement()
    {
        float delta;
        float newMousePositionRatio = Input.mousePosition.x / Screen.width;
        // A value of 0 means there is no earlier sample, and a finger exactly at the left edge is
        // read the same way.
        if (_dragLastPosition == 0)
        {
            delta = 0;
        }
        else
        {
            delta = _dragLastPosition - newMousePositionRatio;
        }

        _frameCounts++;
        _dragLastPosition = newMousePositionRatio;

        // For example, a move from 0.50 to 0.48 gives 0.02 * 55 = 1.1 for that frame.
        delta = delta * DragSpeed;

        // Below 0.05 after scaling means less than about 0.0009 of the screen width in one frame.
        _stopOnTouch = (Math.Abs(delta) < .05f && _frameCounts > 15);
        
        if (delta != 0)
        {
            foreach (CircleController circleController in _circleControllers)
            {
                // The drag distance used for the fling is scaled by each circle's _angularSpeed,
                // while Rotate receives the unscaled delta.
                circleController.DragDistance += delta * circleController._angularSpeed;

                circleController.Rotate(delta);
                circleController.PerformInertia();
                circleController.PerformRegularSpeed();
            }
        }
    }
    
    public static void RotateWorld(float amount)
    {
        foreach (CircleController circleController in _circleControllers)
        {
            circleController.Rotate(amount);
        }
    }
    
    public static void RegisterWorldCircleListener(CircleController circleController)
    {
        // The list allows duplicates, so a controller registered twice is rotated twice per call;
        // Remove drops one entry.
        _circleControllers.Add(circleController);
    }
    
    public static void UnregisterWorldCircleListener(CircleController circleController)
    {
        _circleControllers.Remove(circleController);
    }

    private static void PlayBackground()
    {
        // Nothing plays while AudioManager has no instance.
        if (AudioManager.Instance != null)
        {
            if (DayCycleManager.CachedIsNight)
            {
                AudioManager.Instance.PlayNight();
            }
            else
            {
                AudioManager.Instance.PlayDay();
            }
        }
    }

    public static void LegalTextDisagree()
    {
        Application.Quit();
    }

    public void HandleNight()
    {
        if (WorldStarted())
        {
            PlayBackground();
        }
    }

    public void HandleDay()
    {
        if (WorldStarted())
        {
            PlayBackground();
        }
    }

    /// <summary>
    /// Suppresses only the next OnEnable's update check, because OnEnable sets the flag again.
    /// </summary>
    public void OverrideCanCheckUpdate() {
        _canCheckUpdate = false;
    }

}
