/*
 * A wagon that stays LOADING, with a spinner and a greyed sprite, polling every half second until
 * the playground bundle is ready. Clicks while loading only play a speech sound; after that they
 * log analytics and open the wagon through the base class.
 */
using System.Collections;
using Syvelix.BravaVo;
using UnityEngine;

public class PlaygroundWagonController : WagonController
{
	public GameObject _spinObject;
	public SpriteRenderer _sprite;
	public UILabel _title;
	public Sprite _playGroundSelection;
	
	private WagonAssetStatus _status;
	private bool _disabled;

    private void Start()
    {
        base.Start();
        _title.text = LocationProvider.Instance.GetString("PlaygroundWagonTitleKey");
        StartCoroutine(CheckAssetsStatus());
    }
	
	private void OnClick()
	{
        if (_status == WagonAssetStatus.LOADING)
		{
			// If the bundle became ready between polls, the click does nothing until the status
			// flips.
			if (!BundlesManager.Instance.IsPlaygroundBundleReady())
			{
				AudioManager.Instance.PlayIfUnique("LupiSpeak03");
			}
		}
		else
		{
			AnalyticsManager.Instance.LogEvent("opens_playground", MixpanelTool.BuildOpensPlaygroundEvent(), mixpanel_event_type.user_event, true);
			base.OnClick();
        }
	}
	
	private void OnDisable()
	{
		_disabled = true;
	}
	
	private void OnEnable()
	{
		// Coroutines stop when the object is deactivated, so polling restarts here if it was cut
		// off while still loading.
		if (_disabled && !string.IsNullOrEmpty( WagonId ) && _status == WagonAssetStatus.LOADING)
		{
			StartCoroutine( CheckAssetsStatus() );
		}
		_disabled = false;
	}

	public IEnumerator CheckAssetsStatus()
	{
		_status = WagonAssetStatus.LOADING;
        
		while (!BundlesManager.Instance.IsPlaygroundBundleReady())
		{
			if (!_spinObject.GetComponent<Animation>().isPlaying)
			{
				_spinObject.GetComponent<Animation>().Play();
				_spinObject.GetComponent<Renderer>().enabled = true;
				_sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		if (_sprite != null)
		{
			_sprite.color = new Color(1f, 1f, 1f, 1f);
		}
		
		Destroy(_spinObject);
		_spinObject = null;
		
		_status = WagonAssetStatus.SUCCESS;
	}
}
