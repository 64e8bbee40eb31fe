// Replacement for spine-unity: SkeletonAnimation and the [SpineAnimation]/[SpineSkin] inspector
// attributes. skeletonData (Spine.SkeletonData) stands for the skeleton's art; it is read when
// slots and animations are looked up. The state advances in Update by the frame time.
using System;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public Spine.SkeletonData skeletonData;
	public float zSpacing;
	Spine.Skeleton mSkeleton;
	Spine.AnimationState mState;

	public Spine.Skeleton skeleton { get { return mSkeleton ?? (mSkeleton = new Spine.Skeleton(this)); } }
	public Spine.AnimationState state { get { return mState ?? (mState = new Spine.AnimationState(() => skeletonData)); } }

	void Update()
	{
		state.Update(Time.deltaTime);
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class SpineAnimationAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class SpineSkinAttribute : Attribute
{
}
