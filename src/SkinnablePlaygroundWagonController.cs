/*
 * Shows a wagon that stays tinted and unusable until the playground bundle is ready, then opens
 * like a normal wagon. Start places two localized titles and any extra objects into Spine slots,
 * then launches CheckAssetsStatus. That coroutine polls the bundle every half second while showing
 * a spinner. When the bundle is ready, it sets _status to SUCCESS and restores full color. OnClick
 * opens the wagon only in that state. OnEnable restarts the check after a disable if the check had
 * not finished.
 */
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;

public class SkinnablePlaygroundWagonController : SkinnableWagonController
{
    public GameObject _spinObject;
    public float _zSpacing;

    public Color _unaviableColor = Color.white;

    public TextMesh _title1;
    public TextMesh _title2;
    public ObjectSlotPair[] _attachObjects;

    public Sprite _playGroundSelection;

    private WagonAssetStatus _status;
    private SkeletonAnimation[] _attachedSkeletonAnimation;

    private bool _disabled;


    private void Start()
    {
        base.Start();

        _skeletonAnimation.zSpacing = _zSpacing;

        Spine.Slot slot = _skeletonAnimation.skeleton.FindSlot("text_position_01");
        slot.Attachment = new Spine.GameObjectAttachment(_title1.gameObject, "Title");
        // Each title takes the tint stored in its slot's setup data, so the text matches the
        // skeleton's art.
        _title1.color = new Color(slot.Data.R, slot.Data.G, slot.Data.B, slot.Data.A);

        slot = _skeletonAnimation.skeleton.FindSlot("text_position_02");
        slot.Attachment = new Spine.GameObjectAttachment(_title2.gameObject, "Title");
        _title2.color = new Color(slot.Data.R, slot.Data.G, slot.Data.B, slot.Data.A);

        // Parallel to _attachObjects. Entry i is the SkeletonAnimation on attached object i, or
        // null if it has none. CheckAssetsStatus tints these together with the body.
        _attachedSkeletonAnimation = new SkeletonAnimation[_attachObjects.Length];
        for (var i = 0; i < _attachObjects.Length; i++)
        {
            _attachedSkeletonAnimation[i] = _attachObjects[i].SlotObject.GetComponent<SkeletonAnimation>();
        }

        if (_attachObjects != null)
        {
            foreach (var objectSlotPair in _attachObjects)
            {
                // Each object becomes its named slot's attachment, replacing whatever the slot
                // held, so it moves with that slot.
                _skeletonAnimation.skeleton.FindSlot(objectSlotPair.SlotName).Attachment =
                    new Spine.GameObjectAttachment(objectSlotPair.SlotObject, objectSlotPair.SlotObject.name);
            }
        }

        _title1.text = LocationProvider.Instance.GetString("PlaygroundWagonTitle1Key");
        _title2.text = LocationProvider.Instance.GetString("PlaygroundWagonTitle2Key");
        StartCoroutine(CheckAssetsStatus());
    }

    private void OnClick()
    {
        if (_status == WagonAssetStatus.SUCCESS)
        {
            AnalyticsManager.Instance.LogEvent("opens_playground", MixpanelTool.BuildOpensPlaygroundEvent());
            base.OnClick();
        }
        else if(!BundlesManager.Instance.IsPlaygroundBundleReady())
        {
            AudioManager.Instance.PlayIfUnique("LupiSpeak03");
        } 
    }

    private void OnDisable()
    {
        _disabled = true;
    }

    private void OnEnable()
    {
        // Deactivating a GameObject stops its coroutines, so a check interrupted by a disable is
        // restarted here. WagonId must be set and the status must not yet be SUCCESS.
        if (_disabled)
        {
            if (!string.IsNullOrEmpty(WagonId))
            {
                if (_status != WagonAssetStatus.SUCCESS)
                {
                    StartCoroutine(CheckAssetsStatus());
                }
            }
        }

        _disabled = false;
        base.OnEnable();
    }

    public IEnumerator CheckAssetsStatus()
    {
        _status = WagonAssetStatus.LOADING;
        // The body and attached skeletons keep the unavailable tint, white by default, until
        // loading ends.
        ApplySpineColor(_skeletonAnimation, _unaviableColor);

        if (_attachedSkeletonAnimation != null)
        {
            foreach (SkeletonAnimation skeleton in _attachedSkeletonAnimation)
            {
                ApplySpineColor(skeleton, _unaviableColor);
            }
        }

        while (!BundlesManager.Instance.IsPlaygroundBundleReady())
        {
            // The spinner is started only if it is not already playing, so polling every 0.5 s
            // does not restart its animation.
            if (_spinObject != null && !_spinObject.GetComponent<Animation>().isPlaying)
            {
                _spinObject.GetComponent<Animation>().Play();
                _spinObject.GetComponent<Renderer>().enabled = true;
            }

            yield return new WaitForSeconds(0.5f);
        }

        if (_spinObject != null)
        {
            // Once the bundle is ready, the spinner is destroyed rather than hidden. The field is
            // nulled so later checks skip it.
            Destroy(_spinObject);
            _spinObject = null;
        }        

        _status = WagonAssetStatus.SUCCESS;

        ApplySpineColor(_skeletonAnimation, Color.white);
        if (_attachedSkeletonAnimation != null)
        {
            foreach (SkeletonAnimation skeleton in _attachedSkeletonAnimation)
            {
                ApplySpineColor(skeleton, Color.white);
            }
        }
    }
}
