// Replacement for Spine (spine-csharp data): what a skeleton's art would carry, given by the host
// or a test as SkeletonAnimation.skeletonData (JsonUtility-friendly). Every list may stay empty:
// then any slot name is found (at the origin), and any animation lasts DefaultDuration.
using System;

namespace Spine
{
	[Serializable]
	public class SkeletonData
	{
		public SlotData[] Slots = new SlotData[0];
		public BoneData[] Bones = new BoneData[0];
		public SpineAnimationData[] Animations = new SpineAnimationData[0];
		public float DefaultDuration = 1f;

		internal SpineAnimationData FindAnimation(string name)
		{
			foreach (SpineAnimationData a in Animations) if (a.Name == name) return a;
			return new SpineAnimationData { Name = name, Duration = DefaultDuration };
		}
	}

	[Serializable]
	public class SlotData
	{
		public string Name;
		public string Bone;
		public float R = 1f, G = 1f, B = 1f, A = 1f;
	}

	[Serializable]
	public class BoneData
	{
		public string Name;
		public float X, Y;
	}

	// Spine's Animation, renamed so that it never clashes with UnityEngine.Animation.
	[Serializable]
	public class SpineAnimationData
	{
		public string Name;
		public float Duration;
	}
}
