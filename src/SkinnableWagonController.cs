using UnityEngine;

/// <summary>
/// Base wagon with a Spine body; keeps neighbouring wagons' idle animations out of phase.
/// </summary>
public class SkinnableWagonController : WagonController
{
    /// <summary>
    /// Reference to the SkeletonAnimation component or it's derived classes AnimPosBased and MultipleSkinAnimation
    /// </summary>
    public SkeletonAnimation _skeletonAnimation;

    public SkeletonAnimation _additionalSkeletonAnimation;

    public int _numberOfIdleAnimationPhases = 1;

    // The Skeleton Animation component associated to this wagon.
    // Other wagons are able to read this attribute.
    // It is considered a read only attribute.
    // Wagon animations should be controlled by the Wagon itself.
    public SkeletonAnimation SkeletonAnimation { get { return _skeletonAnimation;} }
    

    // Next wagon in the world (physical).
    private SkinnableWagonController _leftWagon;
    public SkinnableWagonController LeftWagonController {get{return _leftWagon;} set{_leftWagon = value;}}

    // Previous wagon in the world (physical).
    private SkinnableWagonController _rightWagon;
    public SkinnableWagonController RightWagonController {get{return _rightWagon;} set{_rightWagon = value;}}

    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        UpdateWagon();
    }

    private void Update()
    {
        base.Update();
    }

    public void Setup()
    {
        // Adjust the idle animation phase
        if (_numberOfIdleAnimationPhases > 1 && _skeletonAnimation.state != null)
        {
            Spine.TrackEntry currentTrack = _skeletonAnimation.state.GetCurrent(0);

            // Check if my left wagon is enabled
            if (_leftWagon != null && _leftWagon.gameObject.activeSelf)
            {
                Spine.TrackEntry neighbourTrack = _leftWagon.SkeletonAnimation.state.GetCurrent(0);
                // The offset is one phase behind the left wagon. Example: 4 phases give -0.25 ×
                // endTime.
                UpdateAnimation(neighbourTrack, currentTrack, -1f / _numberOfIdleAnimationPhases);
            }
        }
    }

    private void UpdateWagon()
    {
        // Sync the time with the previous wagon to
        // avoid overlapping idle animations
        if (_numberOfIdleAnimationPhases > 1 && _skeletonAnimation.state != null)
        {
            Spine.TrackEntry currentTrack = _skeletonAnimation.state.GetCurrent(0);
            
            // Check if my left wagon is enabled
            if (_leftWagon != null && _leftWagon.gameObject.activeSelf)
            {
                Spine.TrackEntry neighbourTrack = _leftWagon.SkeletonAnimation.state.GetCurrent(0);
                UpdateAnimation(neighbourTrack, currentTrack, -1f / _numberOfIdleAnimationPhases);
            }
            else if (_rightWagon != null && _rightWagon.gameObject.activeSelf)
            {
                Spine.TrackEntry neighbourTrack = _rightWagon.SkeletonAnimation.state.GetCurrent(0);
                UpdateAnimation(neighbourTrack, currentTrack, 1f / _numberOfIdleAnimationPhases);
            }
        }
    }

    private void UpdateAnimation(Spine.TrackEntry track, Spine.TrackEntry currentTrack, float offset)
    {
        // Set my time reference to be the same as the neighbour wagon,
        // plus an offset as fraction of my endTime.
        currentTrack.time = track.time + offset * currentTrack.endTime;

        if (_additionalSkeletonAnimation != null)
        {
            Spine.TrackEntry additionalCurrentTrack = _additionalSkeletonAnimation.state.GetCurrent(0);
            // The additional skeleton is kept on the same time so both animations stay aligned.
            additionalCurrentTrack.time = currentTrack.time;
        }
    }

    /// <summary>
    /// Applies the color to the SkeletonAnimation.
    /// </summary>
    protected void ApplySpineColor(SkeletonAnimation skeleton, Color color)
    {
        if (skeleton != null)
        {
            // Tints the whole skeleton; white restores the original colours.
            skeleton.skeleton.R = color.r;
            skeleton.skeleton.G = color.g;
            skeleton.skeleton.B = color.b;
            skeleton.skeleton.A = color.a;
        }
    }
}
