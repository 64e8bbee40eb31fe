/*
 * Places six mountain sprites through CircleController and swaps them between base, day and night
 * variants whenever the day-cycle listener, registered only while enabled, is notified.
 */
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class MountainsController : MonoBehaviour, IDayCycleListener
{
	#region Constants
    private const float MountainsRadius = 2.75f;
	private const int MountainsAmount = 6;
	private const float MountainsInitialAngle = 22.5f;
	private const float MountainsYOffset = 1.6f;
	#endregion
	
	/// <summary>
	/// Sprites are matched by reference in UpdateTimeState, so each field needs a distinct asset;
	/// if assets are shared, the first matching branch wins.
	/// </summary>
	public Sprite Mountain01;
	public Sprite Mountain02;
	public Sprite Mountain03;
	
	public Sprite Mountain01Day;
	public Sprite Mountain02Day;
	public Sprite Mountain03Day;
	
	public Sprite Mountain01Night;
	public Sprite Mountain02Night;
	public Sprite Mountain03Night;
    
    public GameObject _mountainPrefab;

    /// <summary>
    /// Kept for UpdateTimeState; the mountains are created once, in Awake.
    /// </summary>
    private List<GameObject> _mountains = new List<GameObject>();
    
    #region Unity Messages
    
    private void Awake()
    {
        InitMontains();
    }
	
	private void OnEnable()
	{
		DayCycleManager.RegisterWorldTimeListener(this);
	}
	
	private void OnDisable()
	{
		DayCycleManager.UnregisterWorldTimeListener(this);
	}

    #endregion
    #region Mountains Implementation
    private void InitMontains()
    {
        for (int i = 0; i < MountainsAmount; i++)
        {
            var mn = Instantiate(_mountainPrefab) as GameObject;
            _mountains.Add(mn);
            var circleController = mn.GetComponent<CircleController>();
            // Start angles run 0, 22.5, 45 up to 112.5 degrees, all around a centre raised by 1.6.
            circleController.Init(MountainsRadius, new Vector2(0, MountainsYOffset), MountainsInitialAngle * i, 180, true);
            mn.transform.parent = transform;
            // Forces depth to 0 after reparenting.
            mn.transform.localPosition = new Vector3(mn.transform.localPosition.x,mn.transform.localPosition.y, 0);
			SpriteRenderer renderer = mn.GetComponent<SpriteRenderer>();
			
			// i mod 3 cycles through 03, 02 and 01, so each base sprite is used by two mountains.
			var activeSprite = i % 3;
			switch (activeSprite)
			{
				case 0: renderer.sprite = Mountain03; break;
				case 1: renderer.sprite = Mountain02; break;
				case 2: renderer.sprite = Mountain01; break;
			}
        }
    }
	
	public void HandleNight()
	{
		UpdateTimeState(true);
	}
	
	public void HandleDay()
	{
		UpdateTimeState(false);
	}
	
	/// <summary>
	/// Night replaces base or day sprites, and day only replaces night sprites, so a mountain still
	/// on a base sprite stays on it when day comes.
	/// </summary>
	private void UpdateTimeState(bool isNight)
	{
		foreach (var mountain in _mountains)
		{
			SpriteRenderer sr = mountain.GetComponent<SpriteRenderer>();
			
			if (isNight)
			{
				if (sr.sprite == Mountain01 || sr.sprite == Mountain01Day) sr.sprite = Mountain01Night;
				else if (sr.sprite == Mountain02 || sr.sprite == Mountain02Day) sr.sprite = Mountain02Night;
				else if (sr.sprite == Mountain03 || sr.sprite == Mountain03Day) sr.sprite = Mountain03Night;
			}
			else
			{
				if (sr.sprite == Mountain01Night) sr.sprite = Mountain01Day;
				else if (sr.sprite == Mountain02Night) sr.sprite = Mountain02Day;
				else if (sr.sprite == Mountain03Night) sr.sprite = Mountain03Day;
			}
        }
	}

    #endregion
}
