/*
 * A lullaby wagon that stays tinted with the unavailable color and shows a spinning object until
 * BundlesManager reports the lullaby bundle ready. Then it restores white and lets clicks through
 * to the base handler. Start attaches configured game objects to skeleton slots and gathers their
 * animations so they get the same tint. The readiness check restarts after the object is
 * re-enabled while still loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Syvelix.BravaVo;

public class SkinnableLullabyWagonController : SkinnableWagonController
{
    public GameObject _spinObject;

    public ObjectSlotPair[] _attachObjects;

    public Color _unaviableColor = Color.white;

    /// <summary>
    /// Remains LOADING until CheckAssetsStatus sees the bundle ready; OnClick and OnEnable branch
    /// on it.
    /// </summary>
    private WagonAssetStatus _status = WagonAssetStatus.LOADING;

    private SkeletonAnimation[] _attachedSkeletonAnimation;

    /// <summary>
    /// True only after an OnDisable, so the first OnEnable does not start a second check.
    /// </summary>
    private bool _disabled = false;

    // Use this for initialization
    void Start()
    {
        base.Start();

        _attachedSkeletonAnimation = new SkeletonAnimation[_attachObjects.Length];
        for (int i = 0; i < _attachObjects.Length; i++)
        {
            _attachedSkeletonAnimation[i] = _attachObjects[i].SlotObject.GetComponent<SkeletonAnimation>();
        }

        if (_attachObjects != null)
        {
            foreach (var attachObject in _attachObjects)
            {
                // Replaces the named slot's attachment with the paired game object so it follows
                // that slot.
                this._skeletonAnimation.skeleton.FindSlot(attachObject.SlotName).Attachment = new GameObjectAttachment(attachObject.SlotObject, attachObject.SlotObject.name);
            }
        }
        
        StartCoroutine (CheckAssetsStatus());
    }
    
    private void OnClick()
    {
        // While loading, a click gives only audio feedback when the bundle is not ready. If the
        // bundle became ready before the next poll, the click does nothing.
        if (_status == WagonAssetStatus.LOADING){
            if (!BundlesManager.Instance.IsLullabyBundleReady()){
                AudioManager.Instance.PlayIfUnique("LupiSpeak07");
            }
        }else{
            AnalyticsManager.Instance.LogEvent("opens_lullaby", MixpanelTool.BuildOpensLullabyEvent());
            base.OnClick();
        }
    }
    
    private void OnDisable(){
        _disabled = true;
    }
    
    /// <summary>
    /// Unity stops a behaviour's coroutines when its object is deactivated, so a check still
    /// loading is started again here.
    /// </summary>
    private void OnEnable(){
        if (_disabled){
            if (!string.IsNullOrEmpty(WagonId)){
                if (_status == WagonAssetStatus.LOADING){
                    StartCoroutine (CheckAssetsStatus());
                }
            }
        }
        
        _disabled = false;
        
        base.OnEnable();
    }
    
    public IEnumerator CheckAssetsStatus()
    {
        _status = WagonAssetStatus.LOADING;
        ApplySpineColor(_skeletonAnimation, _unaviableColor);
        if (_attachedSkeletonAnimation != null)
        {
            foreach (var skeleton in _attachedSkeletonAnimation)
            {
                this.ApplySpineColor(skeleton, _unaviableColor);
            }
        }
        // Polls every half second and keeps the spinner animation playing and visible until the
        // bundle is ready.
        while (!BundlesManager.Instance.IsLullabyBundleReady()){
            if (_spinObject != null){
                if (!_spinObject.GetComponent<Animation>().isPlaying)
                {
                    _spinObject.GetComponent<Animation>().Play();
                    _spinObject.GetComponent<Renderer>().enabled = true;
                }
            }
            yield return new WaitForSeconds(.5f);
        }
        if (_spinObject != null)
        {
            // The spinner is destroyed once and nulled, so later checks skip it.
            Destroy(_spinObject);
            _spinObject = null;
        }
        _status = WagonAssetStatus.SUCCESS;
        ApplySpineColor(_skeletonAnimation, Color.white);

        if (_attachedSkeletonAnimation != null)
        {
            foreach (var skeleton in _attachedSkeletonAnimation)
            {
                this.ApplySpineColor(skeleton, Color.white);
            }
        }
    }
}
