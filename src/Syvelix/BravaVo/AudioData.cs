/*
 * Serializable entry tying a lookup id to a clip and its playback volume.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
	[Serializable]
	public class AudioData
	{
		public string Id;
		public AudioClip Audio;
		public float Volume = 1f;
	}
}
