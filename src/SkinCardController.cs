/*
 * Controls one card in the skin picker. It decides whether its skin is locked, swaps the Spine
 * skin to match, and plays intro, idle, outro and selection animations on track 0.
 * SkinWagonController drives the cards as a group through Setup, Reset, the intro and outro
 * methods, MoveCard and PlayFadeOut. A click hands an unlocked card to the wagon, or plays the
 * locked reaction. While the card is enabled, subscription lock and unlock notifications re-run
 * Setup.
 */
using UnityEngine;
using System.Collections;

public class SkinCardController : FeatureBase
{
    SkeletonAnimation _skeletonAnimation;
    public SceneData.SkinType _skin;

    public SkinWagonController _wagonController;

    [SpineAnimation]
    public string _introAnimationOn = string.Empty;
    [SpineAnimation]
    public string _introAnimationOff = string.Empty;
    [SpineAnimation]
    public string _idleAnimationOn = string.Empty;
    [SpineAnimation]
    public string _idleAnimationOff = string.Empty;
    [SpineAnimation]
    public string _outroAnimationOn = string.Empty;
    [SpineAnimation]
    public string _outroAnimationOff = string.Empty;

    [SpineAnimation]
    public string _selectedLockedAnimation = string.Empty;
    [SpineAnimation]
    public string _selectedAnimation = string.Empty;
    [SpineAnimation]
    public string _unselectedAnimation = string.Empty;

    [SpineSkin]
    public string _spineSkinLockedName = string.Empty;
    [SpineSkin]
    public string _spineSkinName = string.Empty;

    /// <summary>
    /// Starts locked until Setup recomputes it; OnClick and PlaySelectedAnimation branch on it.
    /// </summary>
    bool _locked = true;

    /// <summary>
    /// Null until Start records a position, so a Reset before Start leaves the position alone.
    /// </summary>
    Vector3? _originalLocalPosition;

    public SceneData.SkinType Skin {
        get {
            return _skin;
        }
    }

    private void Start()
    {
        // The position is captured before the wagon can move the card, giving Reset a fixed place
        // to return to.
        _originalLocalPosition = transform.localPosition;
        Debug.Log(string.Format("PosX: {0} ({1})",_originalLocalPosition.Value.x, _skin));
        _skeletonAnimation = GetComponent<SkeletonAnimation>();
        Setup();
    }

    public void Setup()
    {
        // A free skin is never locked. Any other skin is locked only when the scenario locks new
        // skins and the user is not subscribed.
        if (isSkinFree())
        {
            _locked = false;
        }
        else
        {
            _locked = ScenarioManager.Instance.LockNewSkins() && !SubscriptionManager.Instance.Subscribed;
        }

        if (_locked)
        {
            _skeletonAnimation.skeleton.SetSkin(_spineSkinLockedName);
        }
        else
        {
            _skeletonAnimation.skeleton.SetSkin(_spineSkinName);
        }
    }

    public void Reset()
    {
        if (_originalLocalPosition != null)
        {
            transform.localPosition = _originalLocalPosition.Value;
        }

        if (_skeletonAnimation != null)
        {
            // Restores full opacity after PlayFadeOut has taken alpha down to 0.
            _skeletonAnimation.skeleton.A  =1.0f;
        }
        
    }

    public void Unlock()
    {
        Debug.Log("[SkinCardController] Unlock");
        // Setup re-reads the lock state and skin first. The idle loop then matches whether this
        // card holds the current skin.
        Setup();
        if (_skin == SkinManager.Instance.CurrentSkin)
        {
            _skeletonAnimation.state.SetAnimation(0, _idleAnimationOn, true);
        }
        else
        {
            _skeletonAnimation.state.SetAnimation(0, _idleAnimationOff, true);
        }
    }


    public void Lock()
    {
        Debug.Log("[SkinCardController] Lock");
        // Same steps as Unlock: the new lock state comes from Setup, not from which notification
        // fired.
        Setup();
        if (_skin == SkinManager.Instance.CurrentSkin)
        {
            _skeletonAnimation.state.SetAnimation(0, _idleAnimationOn, true);
        }
        else
        {
            _skeletonAnimation.state.SetAnimation(0, _idleAnimationOff, true);
        }
    }

    public void OnEnable()
    {
        if (SubscriptionManager.Instance != null)
        {
            SubscriptionManager.Instance.RegisterNotifyUnlock(Unlock);
            SubscriptionManager.Instance.RegisterNotifyLock(Lock);
        }
    }

    public void OnDisable()
    {
        if (SubscriptionManager.Instance != null)
        {
            // Removes the delegates that OnEnable added, so a disabled card gets no lock
            // notifications.
            SubscriptionManager.Instance.UnregisterNotifyUnlock(Unlock);
            SubscriptionManager.Instance.UnregisterNotifyLock(Lock);
        }
    }

    public void PlayIntro(bool selected = false)
    {
        if(selected)
        {
            _skeletonAnimation.state.SetAnimation(0, _introAnimationOn, false);
            // The looping idle is queued with no delay after the one-shot intro, so the card keeps
            // animating once the intro ends.
            _skeletonAnimation.state.AddAnimation(0, _idleAnimationOn, true,0.0f);
        }
        else
        {
            _skeletonAnimation.state.SetAnimation(0, _introAnimationOff, false);
            _skeletonAnimation.state.AddAnimation(0, _idleAnimationOff, true, 0.0f);
        }

    }

    public void PlayOutro(bool selected = false)
    {
        if(selected)
        {
            _skeletonAnimation.state.SetAnimation(0, _outroAnimationOn, false);
        }
        else
        {
            _skeletonAnimation.state.SetAnimation(0, _outroAnimationOff, false);
        }
    }

    public IEnumerator PlayFadeOut(float fadeTime)
    {
        float currentTime = 0.0f;
        while (currentTime < fadeTime)
        {
            // Alpha falls linearly from 1 to 0: with fadeTime 0.5 and currentTime 0.25, A is 0.5.
            // The final assignment covers the last frame, and a fadeTime of 0.
            _skeletonAnimation.skeleton.A = (fadeTime - currentTime) / fadeTime;
            currentTime += Time.deltaTime;
            yield return null;
        }
        _skeletonAnimation.skeleton.A = 0;
    }

    public IEnumerator MoveCard(float time, Vector3 toPosition)
    {
        Vector3 originalPosition = transform.position;
        Vector3 delta = toPosition - originalPosition;
        float currentTime = 0.0f;

        while (currentTime < time)
        {
            // Linear move in world space: with time 0.5 and currentTime 0.25 the card is halfway.
            // The line after the loop snaps it exactly onto toPosition.
            transform.position = originalPosition + (currentTime * delta) / time;
            currentTime += Time.deltaTime;
            yield return null;
        }
        transform.position = originalPosition + delta;
    }

    public void PlaySelectedAnimation( )
    {
        if(_locked)
        {
            // A locked card plays its locked reaction, then returns to the "off" idle loop.
            _skeletonAnimation.state.SetAnimation(0, _selectedLockedAnimation, false);
            _skeletonAnimation.state.AddAnimation(0, _idleAnimationOff, true, 0.0f);
        }
        else
        {
            _skeletonAnimation.state.SetAnimation(0, _selectedAnimation, false);
            _skeletonAnimation.state.AddAnimation(0, _idleAnimationOn, true, 0.0f);
        }
    }

    public void PlayUnselectedAnimation()
    {
        _skeletonAnimation.state.SetAnimation(0, _unselectedAnimation, true);
    }

    private bool isSkinFree()
    {
        // Returns true only if this card's skin appears in the scene list's FreeSkins; a null list
        // counts as no free skins.
        SceneData.SkinType[] freeSkins = SceneManager.Instance.ScenesList.FreeSkins;

        if (freeSkins != null)
        {
            foreach (SceneData.SkinType freeSkin in freeSkins)
            {
                if (freeSkin == this._skin)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void OnClick()
    {
        // Every click is logged under the card's GameObject name, whether the card is locked or
        // not.
        LogFeatureHit(name, ContextState.SkinSelector);
        if (_locked)
        {
            PlaySelectedAnimation();
            ScenarioManager.Instance.HandleOnClickLockedSkin();
        }
        else
        {
            _wagonController.SwitchSkin(this);
        }
    }
}
