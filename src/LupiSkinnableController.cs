/*
 * Drives a clickable Spine character that plays a random action every five or six seconds once the
 * world has started, and a fixed action animation when clicked. A click clears _mayDoRandomAction,
 * which blocks random actions. The Spine Complete event sets it back whenever any animation
 * finishes. Update accumulates time, and PlayRandomAction picks either one of the listed
 * animations or a sound.
 */
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class LupiSkinnableController : InteractableItem
{
    public string[] _randomAnimations;
    public string ClickActionAnimationName = "whistling";
    public string IdleAnimationName = "idle";
    public string _lupiSoundOnClick = string.Empty;

    /// <summary>
    /// These are passed as ints to Random.Range, whose int upper bound is exclusive, so waits are 5
    /// or 6 whole seconds and never 7.
    /// </summary>
    private const int MinActionTime = 5;
    private const int MaxActionTime = 7;

    private float _currentTime;
    private float _timeToPlayAnimation;
    private bool _mayDoRandomAction = true;

    private SkeletonAnimation _skeletonAnimation;

    public Action ActionOnClick;

    void Awake ()
    {
        _skeletonAnimation = GetComponent<SkeletonAnimation>();
        _timeToPlayAnimation = UnityEngine.Random.Range(MinActionTime, MaxActionTime);

	    // Fires for every completed animation, including loops of idle, so the flag is restored
	    // soon after the click animation ends.
	    _skeletonAnimation.state.Complete += AnimationEnded;
	}

    void AnimationEnded(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _mayDoRandomAction = true;
    }
	
	void Update ()
	{
	    if (WorldManager.WorldStarted())
	    {
	        _currentTime += Time.deltaTime;

	        // Time keeps accumulating while a random action is blocked, so it fires on the first
	        // frame after it is allowed again.
	        if (_currentTime > _timeToPlayAnimation && _mayDoRandomAction)
	        {
	            PlayRandomAction();
	            _currentTime = 0;
                _timeToPlayAnimation = UnityEngine.Random.Range(MinActionTime, MaxActionTime);
	        }
	    }
	}

    void Animate()
    {
        // The click action starts only when track 0 is empty or playing idle, so repeated clicks
        // do not restart it. Idle is queued to loop after the action.
        if (_skeletonAnimation.state.GetCurrent(0) == null || _skeletonAnimation.state.GetCurrent(0).Animation.Name.Equals(IdleAnimationName))
        {
            _skeletonAnimation.state.SetAnimation(0, ClickActionAnimationName, false);
            _skeletonAnimation.state.AddAnimation(0, IdleAnimationName, true, 0);

            if (AudioManager.Instance != null && !string.IsNullOrEmpty(_lupiSoundOnClick))
                AudioManager.Instance.Play(_lupiSoundOnClick, false);

            ActionOnClick.Fire();
        }
    }

    void OnClick()
    {
        LogInteraction();

        if (PortabilityConstraints.CanIExecuteWhistle())
        {
            _mayDoRandomAction = false;
            Animate();
        }
    }

    void PlayRandomAction()
    {
        // The range is one wider than the list, giving each animation and the sound equal odds.
        // For example, with 3 animations r is 0 to 3, and r = 3 plays the sound.
        int r = UnityEngine.Random.Range(0, _randomAnimations.Length + 1);

        if (r < _randomAnimations.Length)
        {
            _skeletonAnimation.state.SetAnimation(0, _randomAnimations[r], false);
            _skeletonAnimation.state.AddAnimation(0, IdleAnimationName, true, 0);
        }
        else
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.Play("LupiAham", false);
        }

    }
}
