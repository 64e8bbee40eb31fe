/*
 * Tracks whether the local clock time is night, from 19:00 up to but not including 6:00, and tells
 * registered listeners when that changes. Awake caches the state, and Update rechecks it every
 * frame but calls listeners only on a flip. Registering a listener calls it at once with the
 * cached state. The cached flag and the listener list are static, so every instance shares them.
 */
using Syvelix.BravaVo;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DayCycleManager : MonoBehaviour
{

    private const int NightBeginsAt = 19;
    private const int DayBeginsAt = 6;
    
    private static bool _cachedIsNight = false;
    private static bool _lauchedIsNight = false;
    private static List<IDayCycleListener> _dayCycleListeners = new List<IDayCycleListener>();

    public static bool CachedIsNight
    {
        get { return _cachedIsNight; }
    }


    void Awake()
    {
        _cachedIsNight = IsNight();
        _lauchedIsNight = _cachedIsNight;

        GameObject.DontDestroyOnLoad(this);
    }

    void OnEnable()
    {
        // Re-enabling restores the state recorded in Awake, so if the time of day has changed
        // since launch, the next Update sees the difference and notifies every listener.
        _cachedIsNight = _lauchedIsNight;
    }

    void OnDestroy() {
        _dayCycleListeners.Clear();
    }

    void Update()
    {
        CheckDayNightState();
    }

    private void CheckDayNightState()
    {
        if (_cachedIsNight != IsNight())
        {
            _cachedIsNight = IsNight();
            foreach (IDayCycleListener listener in _dayCycleListeners)
            {
                HandleTime(listener, _cachedIsNight);
            }
        }
    }

    private bool IsNight()
    {
        bool result = false;

        DateTime startTime = DateTime.Now;
        if (startTime.Hour >= NightBeginsAt || DateTime.Now.Hour < DayBeginsAt)
        {
            result = true;
        }

        return result;
    }
    
    public static void RegisterWorldTimeListener(IDayCycleListener listener)
    {
        _dayCycleListeners.Add(listener);
        HandleTime(listener, _cachedIsNight);
    }

    public static void UnregisterWorldTimeListener(IDayCycleListener listener)
    {
        _dayCycleListeners.Remove(listener);
    }

    private static void HandleTime(IDayCycleListener timeListener, bool isNight)
    {
        if (isNight)
            timeListener.HandleNight();
        else
            timeListener.HandleDay();
    }
}
