/*
 * Drives a panel that slides horizontally between leftX and rightX. A static state value steers
 * Update, which moves the panel toward the chosen side and snaps it there once within epsilon.
 * OnDrag moves the panel with the finger, and OnPress picks the side to settle on when the finger
 * lifts. The first Start in the process places the panel at initialOffset, sends it left after one
 * delay and right after another, unless it is being dragged.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Controlador do menu dos pais/crianca
/// </summary>
[System.Serializable]
public class ParentMenu : FeatureBase
{
	
	#region Constants
    /// <summary>
    /// Snap tolerance: once the panel is within 0.05 of its target x, Update sets x exactly and
    /// returns to idle.
    /// </summary>
    const float epsilon = 0.05f;
    #endregion
	
	#region Enums
	public enum States {
		idle, dragging, goingRight, goingLeft
	}
	#endregion

	#region Exposed properties to animate the start
    public float leftX;
    public float rightX;
    public float thresholdX;
    public float speed;
	/// <summary>
	/// Scales drag deltas to local units; a delta.x of 50 moves the panel 50 × 0.02 = 1 unit.
	/// </summary>
	public float dragScale = 0.02f;
	public float secondsBeforeShow = 7.0f;
	public float secondsBeforeHide = 3.0f;
	public float initialOffset = 6.5f;

	private static ParentMenu _instance;
	/// <summary>
	/// Static, so every instance shares it and it keeps its value when an instance is replaced.
	/// </summary>
	public static States _state = States.idle;
	/// <summary>
	/// Static, so the intro slide in Start runs once per process rather than once per instance.
	/// </summary>
	private static bool hasPlayedAnimation = false;
	
	public static ParentMenu Instance { 
		get {
			return _instance;
		}
	}
	#endregion
	
	
	#region Methods overridden from Unity
	void Awake()
	{
		_instance = this;
		// The parent starts hidden, so Enable must be called before the panel shows.
		Disable();
	}
	
	void OnDestroy()
	{
	}
	
	IEnumerator Start () {
		
		if (!hasPlayedAnimation) {
			
			hasPlayedAnimation = true;
			
			transform.localPosition = new Vector3(initialOffset, transform.localPosition.y, transform.localPosition.z);
		    
			yield return new WaitForSeconds(secondsBeforeShow);
		
			// A menu held by the user's finger is left where the drag puts it.
			if (_state != States.dragging)
				_state = States.goingLeft;
		
			yield return new WaitForSeconds(secondsBeforeHide);
		
			if (_state != States.dragging)
				_state = States.goingRight;
			
			yield return null;
		
		}
	}
	
	// Update is called once per frame
	void Update () {
        if(_state == States.goingRight) {
			if (rightX > transform.localPosition.x + epsilon) {
		        transform.Translate(speed * Time.deltaTime, 0, 0);
			} else {
				transform.localPosition = new Vector3(rightX, transform.localPosition.y, transform.localPosition.z);
				_state = States.idle;
			}
        } else if (_state == States.goingLeft) {
			if (leftX < transform.localPosition.x - epsilon) {
		        transform.Translate(-speed * Time.deltaTime, 0, 0);
			}else {
				transform.localPosition = new Vector3(leftX, transform.localPosition.y, transform.localPosition.z);
				_state = States.idle;
			}
		}
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Keeps x inside [leftX, rightX]. Only one bound is applied per call, which relies on leftX ≤
	/// rightX.
	/// </summary>
	private void ClampPosition() {
		if (transform.localPosition.x < leftX) {
			transform.localPosition = new Vector3(leftX, transform.localPosition.y, transform.localPosition.z);
		}else if (transform.localPosition.x > rightX) {
			transform.localPosition = new Vector3(rightX, transform.localPosition.y, transform.localPosition.z);
		}
	}
	
    void OnDrag(Vector2 delta) {
        transform.Translate(delta.x * dragScale, 0, 0);
		ClampPosition();
    }

	/// <summary>
	/// Pressing sets dragging, which halts Update's motion. On release, x above thresholdX sends
	/// the panel right and anything else sends it left; for example, x 1.5 with threshold 1 goes
	/// right.
	/// </summary>
	void OnPress(bool isDown) {
		WorldManager.DragReleased = !isDown;

		if(isDown) {
            _state = States.dragging;
		} else {
			LogFeatureHit(this.name, FeatureBase.ContextState.World);
            if(transform.localPosition.x > thresholdX) {
                    _state = States.goingRight;
            } else {
                    _state = States.goingLeft;
            }
		}
	
	}
	
	public void Disable() {
		_state = States.idle;
		transform.parent.gameObject.ForceSetActive(false);
	}
	public void Enable() {
		_state = States.goingRight;
		transform.parent.gameObject.ForceSetActive(true);
	}
	#endregion
}
