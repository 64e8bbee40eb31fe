/*
 * Plays an idle animation, then a randomly chosen one after a random wait, and repeats whenever
 * that random animation completes. It starts only after the button on the same object becomes
 * Available, plus one more second.
 */
using UnityEngine;
using System.Collections;

public class SkinnableRandomAnimationPlayer : MonoBehaviour
{
    [System.Serializable]
    public class SkinnableAnimation
    {
        [SerializeField][SpineAnimation]
        string _animation = string.Empty;
        public string Animation
        {
            get
            {
                return _animation;
            }
        }
    }

    [SpineAnimation][SerializeField]
    string _idleAnimation = string.Empty;

    [SerializeField]
    int _minIdleTime = 5;
    [SerializeField]
    int _maxIdleTime = 10;

    [SerializeField]
    SkinnableAnimation[] _randomAnimations;

    string _lastAnimationInSequence;

    SkeletonAnimation _skeletonAnimation;
    SkinnablePlaygroundGameButton _playgroundButton;

    IEnumerator Start()
    {
        _playgroundButton = GetComponent<SkinnablePlaygroundGameButton>();
        // Polls once per frame; if the button never becomes Available, the sequence never starts.
        while (_playgroundButton.CurrentState != SkinnablePlaygroundGameButton.PlaygroundButtonState.Available)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);
        _skeletonAnimation = GetComponent<SkeletonAnimation>();

        PlayAnimationSequence();

        _skeletonAnimation.state.Complete += AnimationEnded;
    }

    string GetRandomAnimation()
    {
        int randomAnimationIndex = Random.Range(0, _randomAnimations.Length);
        return _randomAnimations[randomAnimationIndex].Animation;
    }

    void AnimationEnded(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        string currentAnimation = _skeletonAnimation.state.GetCurrent(0).Animation.Name;

        // Complete also fires for the idle; only the random animation's completion restarts the
        // sequence.
        if (_lastAnimationInSequence == currentAnimation)
        {
            PlayAnimationSequence();
        }
    }

    void PlayAnimationSequence()
    {
        // Integer Random.Range excludes the maximum, so the defaults 5 and 10 give a wait of 5 to
        // 9 seconds. That wait is the queued animation's delay.
        int nIdleTime = UnityEngine.Random.Range(_minIdleTime, _maxIdleTime);
        _skeletonAnimation.state.SetAnimation(0, _idleAnimation, false);
        _lastAnimationInSequence = GetRandomAnimation();
        _skeletonAnimation.state.AddAnimation(0, _lastAnimationInSequence, false, nIdleTime);
    }
}
