/*
 * Shows a light texture at night and hides it by day through a day-cycle listener registered only
 * while enabled; a click toggles it and plays the matching on or off sound.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class LightController : MonoBehaviour, IDayCycleListener
{
	private UITexture _light;
	
	private void OnEnable()
	{
		// Fetched before registering so the day and night handlers have a texture to toggle.
		_light = gameObject.GetComponent<UITexture>();
		DayCycleManager.RegisterWorldTimeListener(this);
	}
	
	private void OnDisable()
	{
        DayCycleManager.UnregisterWorldTimeListener(this);
	}
	
	public void HandleDay()
	{
		_light.enabled = false;
	}
	
	public void HandleNight()
	{
		_light.enabled = true;
    }

    void OnClick()
    {
        if (_light.enabled)
        {
            _light.enabled = false;
            AudioManager.Instance.Play("TrainLightOff", false);
        }
        else
        {
            _light.enabled = true;
            AudioManager.Instance.Play("TrainLightOn", false);
        }
    }
}
