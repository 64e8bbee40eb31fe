/*
 * Base behaviour for a wagon on a rotating world circle. A tap that moves the circle by no more
 * than 2 degrees rotates the whole world until the wagon sits at 90 degrees; the wagon is then
 * selected, the camera zooms in, and the scene returned by OnClickAction loads if its bundle is
 * ready. The static _lastClickedWagon carries that choice across a scene reload, so Start can
 * re-centre the wagon and Update can zoom out again. Activated clears the selection and zooms out
 * when returning from a scene other than the startup or skin-change scene.
 */
using System;
using UnityEngine;
using Syvelix.BravaVo;

public class WagonController : MonoBehaviour, ISceneLifeCycleListener
{
    public const SceneData.SceneCategory VideoWagonAction = SceneData.SceneCategory.VideoWagon;
    public const SceneData.SceneCategory VideoGroupWagonAction = SceneData.SceneCategory.VideoGroupWagon;
    public const SceneData.SceneCategory PlaygroundAction = SceneData.SceneCategory.Playground;
    public const SceneData.SceneCategory LullabyAction = SceneData.SceneCategory.Lullaby;
    private const string ClickedObjectAudioKey = "WagonClickedKey";
    private const string EnterVideoWagonAudioKey = "EnterWagon";
    private const float VideoDefaultAngle = 0;
    private const float VideoRotationMaxAngle = 1.5f;
    private const float VideoRotationSpeed = 0.5f;
    private const float ShakeSpeed = 6;
    private const float ShakeAngle = -0.03f;
    private const float MinMoviment2IgnoreTouchInDegrees = 2;

    //Filled by inheritors
    protected string _wagonId;
    protected int _wagonPosition;


    /// <summary>
    /// Set by an accepted tap and cleared once the rotation it started ends and the wagon is
    /// selected.
    /// </summary>
    private bool _clicked;
    private float _initialTouchAngle = 0f;
    private CircleController _circleController;
    public GameObject _glowObject;
    public GameObject _shakeObject;
    private float _rotateFixedAngle;
    private float _rotateAngle;
    /// <summary>
    /// Static so it survives a scene reload; Start uses it to recentre the wagon the user came back
    /// from. A wagon destroyed while its scene is open (_selected) keeps it for that reload.
    /// </summary>
    private static string _lastClickedWagon;
    private Func<SceneData.SceneCategory> _onClickAction;
	private bool _recovering = false;
	/// <summary>
	/// False from a press until this wagon's circle moves more than
	/// MinMoviment2IgnoreTouchInDegrees, so OnClick accepts only taps that did not drag the world.
	/// It starts true, so no tap counts before the first press is seen.
	/// </summary>
	private bool _rotateWhileTouching = true;

    private bool _selected;

    public Func<SceneData.SceneCategory> OnClickAction
    {
        set { _onClickAction = value; }
    }

    public string WagonId
    {
		get{ return _wagonId; }
		set{ _wagonId = value; }
    }

    public int WagonPosition
    {
		get{ return _wagonPosition; }
		set{ _wagonPosition = value; }
    }

    // Use this for initialization
    protected void Start()
    {
        _circleController = GetComponent<CircleController>();
		if (_lastClickedWagon != null && _wagonId != null && _wagonId.Equals(_lastClickedWagon))
		{
			// For example, a wagon at 40 degrees passes 50 to RotateWorld, turning every circle at
			// once.
			float amount = 90 - GetComponent<CircleController>().AngleInDegrees;
			WorldManager.RotateWorld(amount);
			// The zoom-out runs from the first Update rather than here.
			_recovering = true;
		}
    }

    void OnDestroy()
	{
		// Leaves the id alone if this wagon opened a scene or if another wagon was clicked last.
		if(!_selected && _lastClickedWagon != null && _wagonId != null && _wagonId.Equals(_lastClickedWagon))
		{
        	ResetLastClickedWagon();
		}
    }
    
    protected void OnClick()
    {
		if (!_rotateWhileTouching) {
			_clicked = true;
			_lastClickedWagon = _wagonId;
			// For example, a wagon at 70 degrees gives 20, which UpdateWagonPositionIfNeeded uses
			// up over the next frames; at exactly 90 it is 0, and the next Update selects the
			// wagon at once.
			float deltaAngle = 90 - GetComponent<CircleController>().AngleInDegrees;
			_rotateAngle = deltaAngle;
		}
    }

    // Update is called once per frame
    protected void Update()
    {
		if (_recovering)
		{
			StartCoroutine(WorldCameraController.Instance.PlayCameraZoomOut());
			_recovering = false;
		}

		// Every wagon records its own circle's angle on each press, whether or not the press lands
		// on it.
		if (Input.GetMouseButtonDown (0)) {
			_rotateWhileTouching = false;
			_initialTouchAngle = _circleController.AngleInDegrees;
		}
		
		if (!_rotateWhileTouching) {
			if (Mathf.Abs(_circleController.AngleInDegrees - _initialTouchAngle) > MinMoviment2IgnoreTouchInDegrees) {
				_rotateWhileTouching = true;
			}
			
		}

        if (_shakeObject != null)
        {
            AnimationUtils.Shake(_shakeObject, ShakeAngle, ShakeSpeed);
        }

        UpdateWagonPositionIfNeeded();

        // Selection waits until UpdateWagonPositionIfNeeded has set _rotateAngle to exactly 0.
        if (_clicked && _rotateAngle == 0)
        {
            _clicked = false;
            _selected = true;
		
            if (_glowObject != null)
            {
                _glowObject.gameObject.SetActive(true);
            }

            AudioManager.Instance.Play(EnterVideoWagonAudioKey);
			
            // OnClickAction must be assigned before a tap completes, because it is invoked here
            // without a check.
            SceneData.SceneCategory sceneToLoad = _onClickAction.Invoke();

            bool canLoadScene = false;

            // Only these four categories have a bundle check; any other result leaves canLoadScene
            // false, and the wagon stays selected with no scene change.
            if (sceneToLoad == SceneData.SceneCategory.VideoWagon)
            {
                canLoadScene = BundlesManager.Instance.IsVideoWagonBundleReady();
            }

            if (sceneToLoad == SceneData.SceneCategory.Playground)
            {
                canLoadScene = BundlesManager.Instance.IsPlaygroundBundleReady();
            }

            if (sceneToLoad == SceneData.SceneCategory.VideoGroupWagon)
            {
                canLoadScene = BundlesManager.Instance.IsVideoGroupWagonBundleReady();
            }

            if (sceneToLoad == SceneData.SceneCategory.Lullaby)
            {
                canLoadScene = BundlesManager.Instance.IsLullabyBundleReady();
            }

            if(canLoadScene)
            {
                // The scene loads from the callback, only after the zoom-in clip has finished.
                StartCoroutine(WorldCameraController.Instance.PlayCameraZoomIn(() => SceneManager.Instance.LoadScene(sceneToLoad, true)));
            }
        }
    }

    public void Activated(bool reuse, string lastSceneName)
    {
        string startupSceneName = SkinManager.Instance.GetSceneName(SceneManager.Instance.StartupScene);
        string changeSkinSceneName = SkinManager.Instance.GetSceneName(SceneData.SceneCategory.SkinChange);
        // A return from the startup or skin-change scene keeps the selection, and so does a null
        // lastSceneName.
        if (_selected && lastSceneName != null && !startupSceneName.Equals(lastSceneName) && !lastSceneName.Equals(changeSkinSceneName))
        {
            _selected = false;

            if (_glowObject != null)
            {
                _glowObject.SetActive(false);
            }
            StartCoroutine(WorldCameraController.Instance.PlayCameraZoomOut());
        }

        // After a skin switch, each wagon turns the menu buttons back on, whether or not it was
        // selected.
        if (SwitchSkinButton.Instance.Clicked)
        {
            ParentMenu.Instance.Enable();
            RandomTvButton.Instance.Enable();
            SwitchSkinButton.Instance.Enable();
            ShopCartButton.Instance.Enable();
        }
    }

    public void Desactived()
    {

    }

    public void Destroyed()
    {

    }

    private void UpdateWagonPositionIfNeeded()
    {
        if (_rotateAngle != 0)
        {
            // Steps while more than 1.5 degrees remain, then turns the rest in one step.
            if (_rotateAngle > VideoRotationMaxAngle || _rotateAngle < -VideoRotationMaxAngle)
            {
                // Time.time grows with run time, so the clamp almost always applies. For example,
                // 30 degrees at Time.time 10 gives 150, which is cut to 1.5; after 19 steps 1.5
                // remains, and the else branch turns it on the next frame.
                float delta = _rotateAngle * VideoRotationSpeed * Time.time;
                if (delta > VideoRotationMaxAngle)
                {
                    delta = VideoRotationMaxAngle;
                }
                if (delta < -VideoRotationMaxAngle)
                {
                    delta = -VideoRotationMaxAngle;
                }
                _rotateAngle -= delta;

                WorldManager.RotateWorld(delta);
            }
            else
            {
                WorldManager.RotateWorld(_rotateAngle);
                _rotateAngle = 0;
            }
        }
    }

    public static void ResetLastClickedWagon()
    {
        // With no id stored, no wagon re-centres on its next Start.
        _lastClickedWagon = null;
    }
}
