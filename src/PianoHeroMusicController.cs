using System;
using UnityEngine;

/// <summary>
/// Tune mode of the piano board: the player plays the keys of _tune in order, and Finished fires
/// each time the whole tune has been played. A wrong key starts the tune again.
/// </summary>
public class PianoHeroMusicController : MonoBehaviour
{
	/// <summary>
	/// The tune as the _soundName of each key, in order.
	/// </summary>
	public string[] _tune;
	public Action Finished;

	private int _nextNote;

	/// <summary>
	/// Runs after the board's Awake has set the keys' ButtonClicked, so the key handler is added
	/// to it.
	/// </summary>
	private void Start()
	{
		foreach (MagicPianoButton key in GetComponentsInChildren<MagicPianoButton>(true))
		{
			string soundName = key._soundName;
			key.ButtonClicked += () => KeyPlayed(soundName);
		}
	}

	private void OnEnable()
	{
		_nextNote = 0;
	}

	private void KeyPlayed(string soundName)
	{
		if (_tune == null || _tune.Length == 0)
			return;

		if (_tune[_nextNote] != soundName)
		{
			// A wrong key may still be the first note of a new attempt.
			_nextNote = _tune[0] == soundName ? 1 : 0;
		}
		else
		{
			_nextNote++;
		}

		if (_nextNote == _tune.Length)
		{
			_nextNote = 0;
			Finished.Fire();
		}
	}
}
