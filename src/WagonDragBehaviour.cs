using UnityEngine;

public class WagonDragBehaviour : MonoBehaviour
{
    #region members
    public Transform _offset;
	public Transform _root;
    public Transform _lastTile;
    public Camera _camera;
    #endregion

    #region private getters
    private float _rightLimit;
    private float _leftLimit;
    private bool _ready ;
    #endregion
    #region Private Variables
    private bool _touchStarted = false;
    
    private DragState _currentState = DragState.None;

    private Vector3 _initialPoint;
    private Vector3 _currentPoint;
    private Vector3 _currentPosition;
    private Vector3 _scale;
    private float _elapsedTime;
    private float _decayElapsedTime;
    #endregion

    #region Public Variables
    private Vector3 _velocity;
	public float _velocityDecay = 1f;
    #endregion

    private void Awake()
    {
	    _scale.x = 1f / _root.transform.localScale.x;
        _scale.y = 1f / _root.transform.localScale.y;
        _scale.z = 1f / _root.transform.localScale.z;

        _elapsedTime = 0;
        _decayElapsedTime = _velocityDecay;
    }

    public void DisableDrag()
    {
		_initialPoint = Vector3.zero;
		_currentPoint = Vector3.zero;
        _currentPosition = Vector3.zero;
        _initialPoint = Vector3.zero;
	    _currentState = DragState.None;
		_ready = false;
    }
    public void EnableDrag()
    {
        _offset.transform.position = new Vector3(0, _offset.transform.position.y, _offset.transform.position.z);

	    _decayElapsedTime = 0;
        _velocity = Vector3.zero;

        _leftLimit = 0;
		_rightLimit = -(_lastTile.transform.localPosition.x + _lastTile.transform.localScale.x - (2f * _camera.aspect * _scale.x));
        _ready = true;
        _touchStarted = false;
    }
    private void Update()
    {
	    if (_ready	&& !WagonManager.BlockDrag)
        {
            #if (UNITY_EDITOR || UNITY_STANDALONE)
            this.UpdateEditor();
            #else
		    this.UpdateTouch();
            #endif
            this.CheckBounds();
        }
	}

	private void UpdateEditor()
	{
		switch (_currentState)
		{
			case DragState.None:
                if (Input.GetButtonDown("Fire1"))
			    {
					_elapsedTime = 0;
					_velocity = Vector3.zero;
					Vector3 pos = Vector3.zero;
					pos.x = Input.mousePosition.x;
					_initialPoint = _camera.ScreenToWorldPoint(pos);
					_currentPosition = _offset.localPosition;
					_currentState = DragState.Dragging;
			    }
			    else
			    {
					this.ApplyVelocity();
			    }
			    break;
			case DragState.Dragging:
				if(Input.GetButtonUp("Fire1"))
			    {
					_currentState = DragState.None;
					Vector3 velDecay = (_currentPoint - _initialPoint)*_scale.x / _elapsedTime;
                    if (_elapsedTime > 0 && !float.IsNaN(velDecay.x) && !float.IsNaN(velDecay.y) && !float.IsNaN(velDecay.z))
					{
                        _velocity = velDecay;
					}
				    _decayElapsedTime = 0;
                }
			    else
                {
					_elapsedTime += Time.deltaTime;

					Vector3 pos = Vector3.zero;
					pos.x = Input.mousePosition.x;
					_currentPoint = _camera.ScreenToWorldPoint(pos);
				
					Vector3 delta = Vector3.zero;
					delta.x = (_currentPoint.x - _initialPoint.x)*_scale.x;
					_offset.localPosition = _currentPosition + delta;
			    }
			    break;
		}
	}

	private void UpdateTouch()
	{
		if (Input.touchCount > 0)
		{
			Touch activeTouchTmp = Input.GetTouch(0);
            if(activeTouchTmp.phase == TouchPhase.Began)
			{
			    _touchStarted = true;
                _elapsedTime = 0;
                _velocity = Vector3.zero;
				Vector3 pos = Vector3.zero;
				pos.x = activeTouchTmp.position.x;
				_initialPoint = _camera.ScreenToWorldPoint(pos);
				_currentPosition = _offset.localPosition; 
            }
			if (_touchStarted)
			{

				if (activeTouchTmp.phase == TouchPhase.Moved)
				{
					_elapsedTime += Time.deltaTime;
					Vector3 pos = Vector3.zero;
					pos.x = activeTouchTmp.position.x;
					_currentPoint = _camera.ScreenToWorldPoint(pos);
					
					Vector3 delta = Vector3.zero;
					delta.x = (_currentPoint.x - _initialPoint.x)*_scale.x;
					_offset.transform.localPosition = _currentPosition + delta;
				}
				else if (activeTouchTmp.phase == TouchPhase.Ended)
				{
					if (_elapsedTime > Time.deltaTime)
					{
						_velocity.z = 0;
						_velocity.y = 0;
						_velocity.x = (_currentPoint.x - _initialPoint.x) * _scale.x / (_elapsedTime);
						_decayElapsedTime = 0;
					}
				}  
			}
		}
		else
		{
			_touchStarted = false;
			ApplyVelocity();
		}
	}

	private  void ApplyVelocity()
	{
		if (_decayElapsedTime < _velocityDecay)
		{
			Vector3 velocity = Vector3.zero;
		    _decayElapsedTime += Time.deltaTime;
			velocity = _velocity * Time.deltaTime;
 
			_velocity.x = Mathf.Lerp(_velocity.x, 0, _decayElapsedTime/_velocityDecay);
			
			_offset.localPosition  += velocity;
		}
	}

	private void CheckBounds()
	{
		Vector3 currentPos = this._offset.localPosition;

		if (currentPos.x > _leftLimit)
		{
			currentPos.x = _leftLimit;
			this._offset.localPosition = currentPos;
			return;
		}
		if (currentPos.x < _rightLimit)
		{
            currentPos.x = _rightLimit;
			this._offset.localPosition = currentPos;
			return;
		}
	}

	public enum DragState
	{
		None,
		Dragging
	}
}
