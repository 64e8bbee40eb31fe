/*
 * Adds the localized sound set: it indexes its Sounds on Awake, persists across scenes and
 * registers with AudioManager.Instance, which must already exist, so its ids win lookups.
 */
using UnityEngine;

public class LocalizedAudioDataCollection : AudioDataCollection 
{
	void Awake()
	{
		DontDestroyOnLoad(this);
		
		Init();
		
		AudioManager.Instance.RegisterLocalizedAudioDataCollection(this);
	}

	private void OnDestroy()
	{
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.UnregisterLocalizedAudioDataCollection(this);
		}
	}

	private void OnEnable()
	{

	}

	private void OnDisable()
	{

	}
}
