/*
 * Coordinates three groups of LayerControllers: it builds them on Start, forwards touch-driven
 * movement to the world layers, and animates day and night when the day-cycle manager calls
 * HandleDay or HandleNight. World layers are only moved and recolored, while day and night layers
 * are swapped on and off and faded. A transition runs in two five-second stages. First the
 * outgoing period's layers are tinted and faded out. Then the groups are swapped, and the world
 * layers are tinted while the incoming period's layers fade in. StartMovement sets the
 * _performingTouch flag and StopMovement clears it, and each LayerController reads it back to
 * suspend inertia during a drag.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class LayerManager : MonoBehaviour, IDayCycleListener
{
    private bool _performingTouch = false;
    public bool PerformingTouch { get { return _performingTouch; } }

    /// <summary>
    /// World layers receive movement and color calls. Day and night layers are only enabled,
    /// disabled, tinted and faded.
    /// </summary>
    public LayerController[] _worldLayers;
    public LayerController[] _dayLayers;
    public LayerController[] _nightLayers;

    /// <summary>
    /// When false, both transition coroutines finish at once without changing anything.
    /// </summary>
    public bool _hasDayCycle = true;

    WorldBackground _dayBackground;
    WorldBackground _nightBackground;

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable. HandleDay and HandleNight use it to choose between
    /// animating and applying the state directly.
    /// </summary>
    private bool _enabled = false;

    private bool _isDayTime = true;

    void Start () 
    {
        CreateWorldLayers();
    }

    private void CreateWorldLayers()
    {
        // Every group is built, including the one SetDay or SetNight will disable, so a later
        // Enable only has to show it.
        CreateLayer(_worldLayers);
        CreateLayer(_dayLayers);
        CreateLayer(_nightLayers);
    }

    private void CreateLayer(LayerController[] layerList)
    {
        foreach (LayerController controller in layerList)
        {
            controller.CreateLayer(this);
        }
    }

    /// <summary>
    /// Shows the day group, hides the night group and snaps world colors to day. SetNight is the
    /// mirror image.
    /// </summary>
    private void SetDay()
    {
        foreach (LayerController layer in _dayLayers)
        {
            layer.Enable();
        }
        foreach (LayerController layer in _nightLayers)
        {
            layer.Disable();
        }
        foreach (LayerController layer in _worldLayers)
        {
            layer.SetAsDay();
        }
    }

    private void SetNight()
    {
        foreach (LayerController layer in _nightLayers)
        {
            layer.Enable();
        }
        foreach (LayerController layer in _dayLayers)
        {
            layer.Disable();
        }
        foreach (LayerController layer in _worldLayers)
        {
            layer.SetAsNight();
        }
    }

    public void StartMovement()
    {
        _performingTouch = true;
        foreach (LayerController layer in _worldLayers)
        {
            layer.StartMovement();
        }
    }

    #region Day Night Cylce
    IEnumerator InitializeDayCycle()
    {
        // Applies the state one frame later. The value used is whatever _isDayTime holds at that
        // moment, so the last HandleDay or HandleNight before it wins.
        yield return null;
        if(_isDayTime)
            SetDay();        
        else
            SetNight();        
    }

    /// <summary>
    /// Alternates the two transitions indefinitely. Each yield of StartCoroutine waits until that
    /// transition has finished.
    /// </summary>
    IEnumerator DayNightCycle()
    {        
        while (true)
        {
            yield return StartCoroutine(TransitionDayNight());
            yield return StartCoroutine(TransitionNightDay());
        }
    }

    IEnumerator TransitionDayNight()
    {
        if (_hasDayCycle)
        {
            // Sky stage first, then world stage, at 5 seconds each, so a full transition takes
            // about 10 seconds.
            yield return StartCoroutine(TransitionSkyDayNight(5f));
            yield return StartCoroutine(TransitionWorldDayNight(5f));
        }
    }

    IEnumerator TransitionSkyDayNight(float duration)
    {
        yield return null;
        // The day group is made visible first so it can be faded out.
        SetDay();
        float currentTime = 0f;
        float percentage = 0f;

        while (currentTime < duration)
        {
            // percentage runs from 0 to just below 1, because the loop ends once elapsed time
            // reaches duration. With 0.02 s frames over 5 s, the last value is about 0.996, and no
            // call is made with exactly 1.
            percentage = currentTime / duration;

            foreach (LayerController controller in _dayLayers)
            {
                controller.TransitionDayNight(percentage);
                controller.FadeOut(percentage);            
            }

            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator TransitionWorldDayNight(float duration)
    {
        float currentTime = 0f;
        float percentage = 0f;
        // Swaps to the night group at the start. The night layers then fade in while the world
        // layers are tinted over the same percentage.
        SetNight();

        while (currentTime < duration)
        {
            percentage = currentTime / duration;

            foreach (LayerController controller in _worldLayers)
            {
                controller.TransitionDayNight(percentage);                
            }
            foreach (LayerController controller in _nightLayers)
            {
                controller.TransitionDayNight(percentage);
                controller.FadeIn(percentage);
            }

            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator TransitionNightDay()
    {
        if (_hasDayCycle)
        {
            yield return StartCoroutine(TransitionSkyNightDay(5f));
            yield return StartCoroutine(TransitionWorldNightDay(5f));
        }
    }

    IEnumerator TransitionSkyNightDay(float duration)
    {
        yield return null;
        SetNight();
        float currentTime = 0f;
        float percentage = 0f;

        while (currentTime < duration)
        {
            percentage = currentTime / duration;

            foreach (LayerController controller in _nightLayers)
            {
                controller.TransitionNightDay(percentage);
                controller.FadeOut(percentage);              
            }

            currentTime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator TransitionWorldNightDay(float duration)
    {
        float currentTime = 0f;
        float percentage = 0f;
        SetDay();

        while (currentTime < duration)
        {
            percentage = currentTime / duration;

            foreach (LayerController controller in _worldLayers)
            {                
                controller.TransitionNightDay(percentage);                
            }
            foreach (LayerController controller in _dayLayers)
            {
                controller.TransitionNightDay(percentage);
                controller.FadeIn(percentage);                
            }

            currentTime += Time.deltaTime;
            yield return null;
        }
    }
    #endregion

    #region Manager Movement
    public void UpdateAllLayersMovement()
    {
        foreach (LayerController controller in _worldLayers)
        {
            controller.UpdateCircleMovement();
        }
    }
    public void StopMovement(float frameCounts)
    {
        // Cleared before forwarding, so later UpdateAllLayersMovement calls let inertia run again.
        _performingTouch = false;
        foreach (LayerController controller in _worldLayers)
        {
            controller.StopMovement(frameCounts);
        }
    }
    public void TouchMovement(float offset)
    {
        foreach (LayerController controller in _worldLayers)
        {
            controller.TouchMovement(offset);
        }
    }

    public void Rotate(float offset)
    {
        foreach (LayerController controller in _worldLayers)
        {
            controller.Rotate(offset);
        }
    }
    #endregion

    /// <summary>
    /// Only world layers are cleared. Their circle lists become empty, so later movement calls do
    /// nothing for them.
    /// </summary>
    public void ClearManager()
    {
        foreach (LayerController controller in _worldLayers)
        {
            controller.ClearLayer();
        }
    }

    void OnEnable()
    {
        // Registering here and unregistering in OnDisable means callbacks only arrive while this
        // object is enabled.
        DayCycleManager.RegisterWorldTimeListener(this);

        _enabled = true;
    }

    void OnDisable()
    {
        // Stops any running transition, so a disable can leave layers part-way through a fade.
        StopAllCoroutines();
        DayCycleManager.UnregisterWorldTimeListener(this);

        _enabled = false;
    }

    public void HandleNight()
    {
        _isDayTime = false;
        // While _enabled is false, as it still is during OnEnable's registration call before the
        // flag is set, the state is applied after one frame instead of animated.
        if(_enabled)
            StartCoroutine(TransitionDayNight());
        else
            StartCoroutine(InitializeDayCycle());
    }

    public void HandleDay()
    {
        _isDayTime = true;
        if (_enabled)
            StartCoroutine(TransitionNightDay());
        else
            StartCoroutine(InitializeDayCycle());
    }
}
