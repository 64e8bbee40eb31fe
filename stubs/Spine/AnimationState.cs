// Replacement for Spine (spine-csharp): AnimationState and TrackEntry. Tracks play in frame time
// (SkeletonAnimation.Update); Complete fires each time a track's animation reaches its end.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		public SpineAnimationData Animation { get; internal set; }
		public float time;
		public float endTime;
		internal bool loop, completed;
		internal float delay;
		internal TrackEntry next;
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;

		readonly Func<SkeletonData> data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		internal AnimationState(Func<SkeletonData> data) { this.data = data; }

		TrackEntry NewEntry(string name, bool loop)
		{
			SpineAnimationData animation = (data() ?? new SkeletonData()).FindAnimation(name);
			return new TrackEntry { Animation = animation, endTime = animation.Duration, loop = loop };
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = NewEntry(animationName, loop);
		}

		// Queues after the track's last entry; the delay counts in that entry's time, and a delay
		// of 0 or less is added to its end. On an empty track the animation starts at once.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			TrackEntry entry = NewEntry(animationName, loop);
			entry.delay = delay <= 0f ? delay + last.endTime : delay;
			return last.next = entry;
		}

		internal void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry e = tracks[i];
				if (e == null) continue;
				float last = e.time, end = e.endTime;
				e.time += delta;
				bool done = e.loop ? end > 0f && Math.Floor(last / end) < Math.Floor(e.time / end) : !e.completed && e.time >= end;
				if (done)
				{
					e.completed = true;
					if (Complete != null) Complete(this, i, end > 0f ? (int)(e.time / end) : 1);
				}
				if (tracks[i] == e && e.next != null && e.time >= e.next.delay)
				{
					tracks[i] = e.next;
					e.next.time = e.time - e.next.delay;
				}
			}
		}
	}
}
