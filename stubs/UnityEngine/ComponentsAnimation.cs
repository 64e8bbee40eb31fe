// Stand-in for Unity (UnityEngine): legacy Animation, AnimationClip, Animator and ParticleSystem.
// Nothing is sampled or drawn; they only keep time. A clip plays for its length (set by whoever
// makes the clip; a blank clip has length 0) measured with Time.time, or until Stop. An Animator
// has no states: it keeps the triggers set. A particle system is alive for 5 s (Unity's default
// duration) after Play.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// Settable here: the stand-in has no curves to measure.
		public float length { get; set; }
	}

	public class Animation : Behaviour
	{
		[SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
		AnimationClip _playing;
		float _start;

		public AnimationClip clip;

		// As in Unity, a clip added under another name is a copy bearing that name.
		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip.name != newName)
				clip = new AnimationClip { name = newName, length = clip.length };
			_clips.RemoveAll(c => c == null || c.name == newName);
			_clips.Add(clip);
		}

		public bool Play()
		{
			return Begin(clip);
		}

		public bool Play(string animation)
		{
			AnimationClip c = _clips.Find(k => k != null && k.name == animation);
			if (c == null && clip != null && clip.name == animation)
				c = clip;
			if (c == null)
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
			return Begin(c);
		}

		bool Begin(AnimationClip c)
		{
			if (c == null)
				return false;
			_playing = c;
			_start = Time.time;
			return true;
		}

		public void Stop()
		{
			_playing = null;
		}

		public bool isPlaying
		{
			get { return _playing != null && Time.time - _start < _playing.length; }
		}
	}

	public class Animator : Behaviour
	{
		readonly HashSet<string> _triggers = new HashSet<string>();

		public void SetTrigger(string name)
		{
			_triggers.Add(name);
		}
	}

	public class ParticleSystem : Component
	{
		float _start = float.NegativeInfinity;

		public void Play()
		{
			_start = Time.time;
		}

		public bool IsAlive()
		{
			return Time.time - _start < 5f;
		}
	}
}
