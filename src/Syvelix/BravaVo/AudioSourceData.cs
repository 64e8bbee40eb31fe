/*
 * Records one sound started through AudioManager.Play: its id, the pooled source playing it and an
 * optional callback that receives the id when the sound ends.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public class AudioSourceData
	{
		private readonly string _id;
		private readonly AudioSource _audioSource;
		private readonly Action<string> _endSoundNotification;

		public AudioSourceData(string id, AudioSource audioSource, Action<string> endSoundNotification)
		{
			_id = id;
			_audioSource = audioSource;
			_endSoundNotification = endSoundNotification;
		}

		public string Id { get { return _id; } }
	
		public bool IsPlaying()
		{
			// Returns false when the source has been destroyed or its clip cleared, so Update
			// treats such sounds as ended.
			return _audioSource != null && _audioSource.clip != null && _audioSource.isPlaying;
		}

		public void EndSoundNotification()
		{
			if(_endSoundNotification != null)
			{
				_endSoundNotification(_id);
			}
		}
	}
}
