/*
 * Builds an inactive pool of SimpleParticle copies, _poolSizePerParticle per prefab. A random free
 * one is played where a click ray hits the box collider, and also at shuffled spawn points from a
 * self-restarting coroutine every few seconds. A particle is free when its object is inactive;
 * with none free, the request is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class SimpleParticleController : InteractableItem
{
	[SerializeField] Camera _camera;
	[SerializeField] GameObject[] _particlePrefabs;
	[SerializeField] int _poolSizePerParticle;
	[SerializeField] float _particleDepth;
	[SerializeField] Transform[] _spawnPoints;
	[SerializeField] BoxCollider _boxCollider;
	[SerializeField] int _minRandomEmitTime = 5;
	[SerializeField] int _maxRandomEmitTime = 10;
	SimpleParticle[] _particlePool;
	int[] _randomIndices;

	void Awake()
	{
		Vector3 newPosition = gameObject.transform.localPosition;
		newPosition.z += 20f;
		gameObject.transform.localPosition = newPosition;
	}

	void Start ()
	{
		List<SimpleParticle> particlesInPool = new List<SimpleParticle>();

		for (int i = 0; i < _particlePrefabs.Length; i++)
		{
			for (int j = 0; j < _poolSizePerParticle; j++)
			{
				var particle = Instantiate(_particlePrefabs[i]) as GameObject;
				particle.transform.parent = transform;
				particle.SetActive(false);
				particlesInPool.Add(particle.GetComponent<SimpleParticle>());
			}
		}

		_particlePool = particlesInPool.ToArray();
		// Identity map of spawn indices, reordered before each burst.
		_randomIndices = new int[_spawnPoints.Length];
		
		for (int i = 0; i < _randomIndices.Length; i++)
		{
			_randomIndices[i] = i;
		}
		
		StartCoroutine(RandomEmits());
	}

	SimpleParticle GetParticle()
	{
		List<int> availableParticles = new List<int>();

		for (int i = 0; i < _particlePool.Length; i++)
		{
			if (!_particlePool[i].gameObject.activeInHierarchy)
			{
				availableParticles.Add(i);
			}
		}

		if (availableParticles.Count >= 1)
		{
			int random = availableParticles[UnityEngine.Random.Range(0, availableParticles.Count)];
			return _particlePool[random];
		}

		Debug.Log("Sorry, there is no available particle  in the pool at this moment.");
		return null;
	}

	void Update () 
	{
		if (_boxCollider != null && Input.GetMouseButtonDown(0))
		{
			// The hit test uses Camera.main, but the world point comes from _camera; its z is
			// replaced with _particleDepth in PlayParticle.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.collider == _boxCollider)
				{
					LogInteraction();
					Vector3 worldPoint = _camera.ScreenToWorldPoint(Input.mousePosition);
					worldPoint.z = _boxCollider.transform.position.z;
					PlayParticle(worldPoint);
				}
			}
		}	
	}

	void PlayParticle(Vector3 position)
	{
		position.z = _particleDepth;
		SimpleParticle particle = GetParticle();
		
		if (particle != null)
		{
			particle.Play(position);
		}
	}
	
	IEnumerator RandomEmits()
	{
		if (_spawnPoints.Length >= 1)
        {
            // Integer overload with an exclusive maximum: the defaults give a wait of 5 to 9
            // seconds.
            float randomTime = UnityEngine.Random.Range(_minRandomEmitTime, _maxRandomEmitTime);
            yield return new WaitForSeconds(randomTime);

            // 0 with one spawn point, otherwise 1.
            int minEmits = Mathf.Min(_spawnPoints.Length / 2, 1);
            int emitCount = UnityEngine.Random.Range(minEmits, _spawnPoints.Length);
			_randomIndices.Shuffle();
			
			// Emits emitCount + 1 particles, so from 1 up to all spawn points; for example, 4
			// points give 2 to 4 emits, spaced 0.05 to 0.5 seconds apart.
			for (int i = 0; i <= emitCount; i++)
			{
				PlayParticle(_spawnPoints[_randomIndices[i]].position);
				float emitDelay = UnityEngine.Random.Range(0.05f, 0.5f);
				yield return new WaitForSeconds(emitDelay);
			}

            // The next burst runs as a new coroutine; with no spawn points, nothing is ever
            // emitted.
            StartCoroutine(RandomEmits());
		}
	}
	

}
