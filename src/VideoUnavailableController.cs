/*
 * Blinks a sprite on and off while shown. Show activates the object and starts the toggling
 * coroutine; Hide, Stop or destruction set the stop flag and halt every coroutine.
 */
using UnityEngine;
using System.Collections;

public class VideoUnavailableController : MonoBehaviour
{
	public UISprite _frame;

	bool _stop;
	public float _period = 1f;

    #region Public
	public void Play()
	{
		_stop = false;
		StartCoroutine(Animate());
	}
	public void Stop()
	{
		_stop = true;
		StopAllCoroutines();
	}
	public void Hide()
	{
        Stop();
        gameObject.SetActive( false );
	}
	public void Show()
	{
        gameObject.SetActive( true );
		Play();
	}
    public IEnumerator Animate()
    {
        // Because this starts at false, the first pass hides the frame.
        bool enable = false;
		while( !_stop )
		{
			_frame.enabled = enable;
			enable = !enable;
			yield return new WaitForSeconds( _period );
		}
    }
    void OnDestroy()
	{
		Stop();
	}
    #endregion
}
