/*
 * Indexes the Sounds array by Id on Awake and answers lookups by id; an unknown or null id gives
 * null instead of throwing.
 */
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class AudioDataCollection : MonoBehaviour 
{
	public AudioData[] Sounds;
	
	protected Dictionary<string, AudioData> _indexedAudioClips = new Dictionary<string, AudioData>();

	private void Awake()
	{
		Init();
	}

	public AudioData GetAudioDataById(string id)
	{
		AudioData audioData;

		try
		{
			audioData = _indexedAudioClips[id];
		}
		catch (Exception)
		{
			audioData = null;
		}

		return audioData;
	}
	
	protected void Init()
	{
		foreach (AudioData audioData in Sounds)
		{
			// A repeated Id keeps the last matching entry in Sounds.
			_indexedAudioClips[audioData.Id] = audioData;
		}
	}
}
