/*
 * Play moves the effect, activates it, plays a random sound and starts the particle system; Update
 * deactivates the system's object once its particles finish.
 */
using UnityEngine;

public class SimpleParticle : MonoBehaviour
{
	[SerializeField] ParticleSystem _particleSystem;
	[SerializeField] string[] _sounds;

	void Update ()
	{
		if (!_particleSystem.IsAlive())
		{
			_particleSystem.gameObject.SetActive(false);
		}
	}

	public void Play(Vector3 position)
	{
		AudioManager.Instance.Play(GetRandomSound(), false);

		gameObject.transform.position = position;
		gameObject.SetActive(true);
		_particleSystem.Play();
	}

	string GetRandomSound()
	{
		return _sounds[Random.Range(0, _sounds.Length)];
	}
}
