/*
 * Shows a frame-rate figure in the GameObject's GUIText, refreshed every UpdateInterval seconds
 * and tinted red below 10, yellow below 30 and green otherwise. Start disables the component when
 * no GUIText is attached.
 */
using UnityEngine;

public class FPSProfiler : MonoBehaviour
{
	public float UpdateInterval = 0.5F; 
 
 	private float _accumulated = 0.0F; 
 	private int _frames = 0; 
 	private float _timeleft; 
 
	void Start() 
	{ 
		if (!GetComponent<GUIText>()) 
		{ 
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!"); 
			enabled = false; 
			return; 
		} 
		
		_timeleft = UpdateInterval;  
	} 
 
	void Update() 
	{ 
		_timeleft -= Time.deltaTime; 
		// Each frame adds its rate scaled by timeScale; for example, 30 frames at deltaTime 1/60
		// and timeScale 1 sum to 1800, so 1800/30 shows as 60.00 FPS.
		_accumulated += Time.timeScale/Time.deltaTime; 
		++_frames; 
 
		// Interval ended - update GUI text and start new interval 
		if( _timeleft <= 0.0 ) 
		{ 
		    // display two fractional digits (f2 format) 
		    float fps = _accumulated / _frames;
            string format = System.String.Format("{0:F2} FPS", fps); 

		    GetComponent<GUIText>().text = format; 
 		 
		    if (fps < 10) 
		        GetComponent<GUIText>().material.color = Color.red; 
		    else 
		    { 
		        if (fps < 30) 
		            GetComponent<GUIText>().material.color = Color.yellow; 
		        else 
		            GetComponent<GUIText>().material.color = Color.green; 
		    } 

		    _timeleft = UpdateInterval; 
		    _accumulated = 0.0F; 
		    _frames = 0; 
		} 
	} 
}
