/*
 * Plays the intro once. First the background gradient fades; then the camera drops to 0 while the
 * mascot falls and sways; then the world rotates until the locomotive reaches 90 degrees. Finally
 * the camera snaps to 0, WorldManager is told the intro ran, a scene-state flag is stored and this
 * object is destroyed. When that flag is already set, Start skips straight to the final step.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class ParachuteController : MonoBehaviour 
{
	private const string StartedStateKey = "intro_started";
	
	private const float GradientSpeed = 0.01f;
	
	private const float CameraSpeed = 0.375f;
	private const float CameraInitialPositionInY = 2f;
	private const float CameraFinalPositionInY = 0f;
	
	private const float LupiShakeSpeed = 3f;
	private const float LupiInitialScale = 2.5f;
	private const float LupiScaleSpeed = 0.003f;
	private const float LupiShakeAngle = 1f;
	private const float LupiInitialX = -2f;
	private const float LupiYSpeed = 0.3f;
	private const float LupiAngularCoefficient = 2.5f;
	
	private float _loopShakeTime = 0f;
	
	private float _lupiRelativeY = 0.75f;
	private float _gradientAlpha = 1f;
	private bool _animationStepOneCompleted;
	private bool _animationStepTwoCompleted;
	private bool _animationStepThreeCompleted;
	
	public GameObject _lupi;
	public GameObject _background;
	
	private void Start()
	{
        if ((bool)SceneStateUtils.GetSceneState(StartedStateKey, false))
		{
			_animationStepOneCompleted = true;
			_animationStepTwoCompleted = true;
			_animationStepThreeCompleted = true;
			// All three flags are set first so any Update still run this frame, before the
			// deferred Destroy, does nothing.
			AnimationFinished();
		}
		else
		{
			_animationStepOneCompleted = false;
			_animationStepTwoCompleted = false;
			_animationStepThreeCompleted = false;
		}
		
		_lupi.transform.localScale = Vector3.one * LupiInitialScale;
        _loopShakeTime = 0f;
	}
	
	private void Update()
	{
		if (!_animationStepOneCompleted)
		{
			if (AnimatingGradient())
			{
				// The camera and mascot move only after the gradient renderer has been turned off.
				if (AnimatingCamera())
				{
                	AnimateLupi();
				}
				else
				{
					_animationStepOneCompleted = true;
				}
			}
		}
		else if (!_animationStepTwoCompleted)
		{
            if (!AnimatingLocomotive())
			{
				_animationStepTwoCompleted = true;
			}
		}
		else if (!_animationStepThreeCompleted)
		{
			AnimationFinished();
		}
	}
	
	private bool AnimatingLocomotive()
	{
		var locomotive = WorldManager.FirstLocomotiveCircleController;
		
		if (locomotive.AngleInDegrees < 90f)
		{
			// The step shrinks from 4 degrees per frame at 0 to 0.25 near 90; at 45 it is 2.125.
			// Rotation stops once the angle reaches 90.
			var velocity = Mathf.Lerp(4f, 0.25f, locomotive.AngleInDegrees / 90f);
			WorldManager.RotateWorld(velocity);
			return true;
		}
		return false;
	}
	
	private bool AnimatingGradient()
	{
		// The amount taken off grows with total elapsed time, so the fade speeds up: at 2 seconds
		// it drops 0.02 per frame.
		_gradientAlpha -= Time.time * GradientSpeed;
		
		if (_gradientAlpha < 0)
		{
			_gradientAlpha = 0;
			_background.GetComponent<Renderer>().enabled = false;
		}
		
		_background.GetComponent<Renderer>().material.color = new Color(0.35f, 0.86f, 0.9f, _gradientAlpha - Time.time * GradientSpeed);
		// True only after alpha has gone below zero and the renderer was turned off.
		return !_background.GetComponent<Renderer>().enabled;
	}
	
	private void AnimateLupi()
	{
		if (_lupi.GetComponent<Renderer>().isVisible)
			_lupi.transform.localScale = new Vector3(_lupi.transform.localScale.x + LupiScaleSpeed, _lupi.transform.localScale.y + LupiScaleSpeed, _lupi.transform.localScale.z);
		
		_lupiRelativeY -= Time.deltaTime * LupiYSpeed;
		// X moves right by 2.5 for each unit the camera descends: at camera y 1 the mascot is at x
		// 0.5.
		_lupi.transform.position = new Vector3(LupiInitialX - (Camera.main.transform.position.y - CameraInitialPositionInY) * LupiAngularCoefficient,Camera.main.transform.position.y + _lupiRelativeY, _lupi.transform.position.z);
	
		float z;
		
		if (_lupi.GetComponent<Renderer>().isVisible)
		{
			_loopShakeTime += Time.deltaTime;
			// Sways up to 25 degrees either way, at 3 radians per second of visible time.
			z = Mathf.Sin(LupiShakeSpeed * _loopShakeTime) * LupiShakeAngle * 25f;
			_lupi.transform.localRotation = Quaternion.Euler(0, 0, z);
		}
	}
	
	private bool AnimatingCamera()
	{
		float targetY;
		
		var cameraPosition = Camera.main.transform.position;
		// Descends 0.375 units per second; from y 2 it takes about 5.3 seconds.
		targetY = cameraPosition.y - Time.deltaTime * CameraSpeed;
		
		if (targetY <= CameraFinalPositionInY)
		{
			targetY = CameraFinalPositionInY;
			return false;
		}
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, targetY, Camera.main.transform.position.z);
		return true;
	}
	
	private void AnimationFinished()
	{
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, CameraFinalPositionInY, Camera.main.transform.position.z);
		WorldManager.IntroExecuted();
		SceneStateUtils.SetSceneState(StartedStateKey, true);
		Destroy(gameObject);
		// Setting the flag after Destroy still takes effect because Destroy is deferred to the end
		// of the frame.
		_animationStepThreeCompleted = true;
	}
}
