/*
 * Drives the mascot's idle behaviour: once the world has started, every 5 to 7 seconds it fires a
 * random look, blink or sound, and a click plays a whistle animation and sound when
 * PortabilityConstraints allows.
 */
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class LupiController : MonoBehaviour
{
    private const string WhistleAnimationName = "Whistle";
	private const string LookingAnimationName = "Look";
	private const string BlinkAnimationName = "Blink";
	
	private const int MinActionTime = 5000;
	private const int MaxActionTime = 7000;
	
	/// <summary>
	/// Starts at DateTime's default value, so the first action fires as soon as the world has
	/// started.
	/// </summary>
	private DateTime _nextActionExecutionTime;
	
	private Animator _spriteAnimator;
	
	void Start ()
	{
		_spriteAnimator = GetComponent<Animator>();
		
	}

	void Update () 
	{
		if(DateTime.Now > _nextActionExecutionTime && WorldManager.WorldStarted())
		{
			PlayRandomAction();
			_nextActionExecutionTime = DateTime.Now.AddMilliseconds(UnityEngine.Random.Range(MinActionTime, MaxActionTime));
		}
	}
	
	private void Animate()
	{
		_spriteAnimator.SetTrigger(WhistleAnimationName);
	
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.Play("LupiWhistle", false);
		}
	}
	
	private void OnClick()
	{
		if (PortabilityConstraints.CanIExecuteWhistle()) 
		{
			Animate();
		}
	}
	
	private void PlayRandomAction()
	{
		// Integer range 1 to 4; cases 2 and 3 both blink, so blinking is half the picks, and case
		// 4 only plays a sound.
		var action = UnityEngine.Random.Range(1, 5);
		switch (action)
		{
			case 1: 
				_spriteAnimator.SetTrigger(LookingAnimationName);
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.Play("LupiHumm", false);
				}
				break;
			case 2:
			case 3: _spriteAnimator.SetTrigger(BlinkAnimationName); break;
			case 4:
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.Play("LupiAham", false);
				}
				break;
		}
	}
}
