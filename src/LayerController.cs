/*
 * Builds one world layer from a prefab and passes each call from its LayerManager on to the pieces
 * inside that layer. CreateLayer must run first. It instantiates the prefab under this object,
 * collects the prefab's CircleControllers, and caches the day-cycle color controllers and
 * backgrounds found below this object. After that, the manager drives movement through
 * StartMovement, TouchMovement, StopMovement and UpdateCircleMovement, and drives tinting and
 * fading through the day/night and fade methods. UpdateCircleMovement reads the manager's
 * PerformingTouch flag to decide whether inertia runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayerController : MonoBehaviour
{
    /// <summary>
    /// Supplies the prefab to instantiate (LayerObject) and the z depth the instance is placed at.
    /// </summary>
    public WorldLayer _worldLayer;

    private LayerManager _layerManager;

    /// <summary>
    /// Filled by CreateLayer. Every movement method iterates this list.
    /// </summary>
    List<CircleController> _layerCircleControllers;

    DayCycleColorController[] _dayCycleColorControllers;

    WorldBackground[] _worldBackgrounds;

    List<GameObject> _layerObjects;

    private void Awake()
    {
        // The lists are created here so CreateLayer can append to them. The two arrays stay null
        // until CreateLayer runs, so the day/night and fade methods depend on it having been
        // called.
        _layerCircleControllers = new List<CircleController>();
        _layerObjects = new List<GameObject>();
    }

    void Update()
    {
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void CreateLayer(LayerManager layerManager)
    {
        _layerManager = layerManager;

        GameObject layerObject = (GameObject)Instantiate(_worldLayer.LayerObject);

        // Collected before reparenting. Only the new instance's circles are gathered, not any
        // circles already under this object.
        CircleController[] circleControllers = layerObject.GetComponentsInChildren<CircleController>();

        layerObject.transform.SetParentAndCopyTransform(transform);

        // Reapplies the prefab's own scale after reparenting, so the instance keeps its authored
        // size.
        layerObject.transform.localScale = _worldLayer.LayerObject.transform.localScale;

        // Keeps x and y but replaces z with the layer's Depth. For example, Depth 3 puts the layer
        // at local z = 3.
        layerObject.transform.localPosition = new Vector3(layerObject.transform.localPosition.x,
                                                          layerObject.transform.localPosition.y,
                                                          (float)_worldLayer.Depth);

        foreach (CircleController controller in circleControllers)
        {
            _layerCircleControllers.Add(controller);
            _layerObjects.Add(controller.gameObject);
        }

        // Searched from this object rather than the new instance, so matching components anywhere
        // below it are included.
        _dayCycleColorControllers = GetComponentsInChildren<DayCycleColorController>();
        _worldBackgrounds = GetComponentsInChildren<WorldBackground>();
    }
    public void SetAsDay()
    {
        foreach (DayCycleColorController color in _dayCycleColorControllers)
        {
            color.SetAsDay();
        }
    }
    public void SetAsNight()
    {
        foreach (DayCycleColorController color in _dayCycleColorControllers)
        {
            color.SetAsNight();
        }
    }
    public void TransitionDayNight(float t)
    {
        foreach (DayCycleColorController color in _dayCycleColorControllers)
        {
            color.TransitionDayNight(t);
        }
    }
    public void TransitionNightDay(float t)
    {
        foreach (DayCycleColorController color in _dayCycleColorControllers)
        {
            color.TransitionNightDay(t);
        }
    }
    public void FadeOut(float t)
    {
        foreach (WorldBackground worldBackground in _worldBackgrounds)
        {
            worldBackground.FadeOut(t);
        }
    }
    public void FadeIn(float t)
    {
        foreach (WorldBackground worldBackground in _worldBackgrounds)
        {
            worldBackground.FadeIn(t);
        }
    }

    /// <summary>
    /// Sets every circle's speed to zero when a touch starts, so only the drag moves them.
    /// </summary>
    public void StartMovement()
    {
        foreach (CircleController circleController in _layerCircleControllers)
        {
            circleController.Speed = 0f;
        }
    }

    public void StopMovement(float frameCounts)
    {
        foreach (CircleController circleController in _layerCircleControllers)
        {
            // Release speed is the drag distance spread over the drag's frames. For example,
            // DragDistance 60 over 20 frames gives Speed 3. DragDistance is then reset for the
            // next drag. A frameCounts of 0 yields an infinite or NaN float speed.
            circleController.Speed = circleController.DragDistance / frameCounts;
            circleController.DragDistance = 0;
        }
    }

    public void Rotate(float offset)
    {
        foreach (CircleController circleController in _layerCircleControllers)
        {
            circleController.Rotate(offset);
        }
    }

    public void UpdateCircleMovement()
    {
        foreach (CircleController circleController in _layerCircleControllers)
        {
            // Inertia is skipped while the manager reports a touch in progress. The regular speed
            // is applied either way.
            if (!_layerManager.PerformingTouch)
            {
                circleController.PerformInertia();
            }

            circleController.PerformRegularSpeed();
        }
    }

    public void TouchMovement(float offset)
    {
        foreach (CircleController circleController in _layerCircleControllers)
        {
            // Accumulates the drag scaled by each circle's angular speed. StopMovement later turns
            // this total into a release speed.
            circleController.DragDistance += offset * circleController._angularSpeed;
            circleController.Rotate(offset);
            
            circleController.PerformInertia();
            circleController.PerformRegularSpeed();
        }
    }

    public void ClearLayer()
    {
        _layerCircleControllers.Clear();
    }
}
