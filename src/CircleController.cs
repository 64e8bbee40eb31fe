using UnityEngine;


    /// <summary>
    /// This script enables an object to move arund a circular arc.
    /// </summary>
public class CircleController : MonoBehaviour
    {
        #region Constants

        public const float DefaultCircleRadius = 2.5f;

        private const float SpeedThreshold = 0.01f;
        private const float SlowDown = 0.05f;

        #endregion

        #region Variables

        public bool _antiClockWise;
        
        private Transform _circleOrigin;

        float _offsetInDegrees;
        float _offsetInRadias;
        
        public float _yOffSet;
        
        // The object to be moved around the circle.
        public Transform _anchor = null;
        // Circular movement variables
        private float _radius;
        private float _currentAngle;

        // Accumulated angle from the beginning.
        private float _accumulatedAngle;

        //Auto initialization: user draggs
        private float _speed;
        private float _dragDistance;
        
        protected bool _initialized = false;

        public bool _randomizeAngle;
        public float ZRotation;
        
        public float _radiusOffset;
        public float _angleOffset;
        public float _regularSpeed;

        public bool _canMoveOnStartup;

        public System.Action LapCompleted;

        #endregion

        #region Variables accessible on the inspector

        private bool _wrapAroundArc = true;
        public int _arcAngle = 90;
        
        public bool _autoInitialize = true;
        private float _arcDegrees = 180f;
        public float _angularSpeed = 1f;

        #endregion

        #region Properties

        /// <summary>
        /// Current position of the circle controller in angle.
        /// </summary>
        public float AngleInDegrees
        {
            get
            {
                return _currentAngle;
            }
        }

        public float RadiusInDegrees
        {
            get { return _radius; }
            set { _radius = value; }
        }
        
        /// <summary>
        /// Current position of the circle controller in radians.
        /// </summary>
        public float AngleInRadians
        {
            get
            {
                return Mathf.PI * _currentAngle / 180f;
            }
        }
        
        /// <summary>
        /// Accumulated angle of movement from the beginning.
        /// </summary>
        public float AccumulatedAngle
        {
            get
            {
                return _accumulatedAngle;
            }
        }
        
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }
        
        public float DragDistance
        {
            get { return _dragDistance; }
            set { _dragDistance = value; }
        }
        
        public float RegularSpeed
        {
            get { return _regularSpeed; }
            set { _regularSpeed = value; }
        }

        #endregion

        #region Mono

        /// <summary>
        /// Register as a world circle listener.
        /// </summary>
        void Awake()
        {
            WorldManager.RegisterWorldCircleListener(this);

        }

        /// <summary>
        /// Unregister as a world circle listener.
        /// </summary>
        void OnDestroy()
        {
            WorldManager.UnregisterWorldCircleListener(this);
        }
        
		/// <summary>
		/// Initialize with a random angle.
		/// </summary>
		void Start()
        {
            if (_autoInitialize)
            {
                // Extend here to other objects.
                int randomizedAngle = 0;

                if (_randomizeAngle)
                {
                    randomizedAngle = Random.Range(-15,15);
                  
                }
                
                Init(_radiusOffset, new Vector2(0, 0), _angleOffset + randomizedAngle, _arcAngle);
            }

        }

      #endregion


      #region Public Methods

        /// <summary>
        /// Initialize the circle controller.
        /// </summary>
        /// <param name="radius">The radius of the circle.</param>
        /// <param name="origin">Angular origin of the circle. </param>
        /// <param name="angle">The start angle.</param>
        public void Init(float radius, Vector2 origin, float angle, int arcAngle, bool wrapAround = true, float depthOffset = 0)
        {
        	// Each Init call looks up the pivot by name, and it throws if the scene has no object
        	// called "WorldLayersPivot".
        	_circleOrigin = GameObject.Find("WorldLayersPivot").transform;
            _arcAngle = arcAngle;
            _wrapAroundArc = wrapAround;
            _radius = radius;
            _currentAngle = angle;
            _accumulatedAngle = _currentAngle;

            // Rotates the arc so it is centred on straight up. For example, a 90 degree arc gives
            // an offset of 90 - 45 = 45 degrees, so the arc runs from 45 to 135 degrees.
            _offsetInRadias = (Mathf.PI / 2) - ((Mathf.PI / 180) * (_arcAngle / 2f));
            _offsetInDegrees = (180f / Mathf.PI) * (_offsetInRadias);
          
            
            _arcDegrees = _arcAngle;

            if (_anchor != null)
            {
                Vector3 temp = _anchor.position;
                temp.z += depthOffset;
                _anchor.position = temp;
            }
            

            // Only the first Init moves the object. Later calls change the settings and leave it
            // where it is.
            if (!_initialized)
            {
                _initialized = true;
                IncrementPositionAtCircleInDegrees(0); // move to the desired angle.
            }
        }

		/// <summary>
		/// Moves the circle controller to next position given an offset in angle.
		/// </summary>
        /// <param name="amount">Offset in angle.</param>
		public void IncrementPositionAtCircleInDegrees(float amount)
        {
            #region Calculate new position and orientation by the given angle

            if (_initialized)
            {
                _currentAngle += amount;
                _accumulatedAngle += amount;

                if (_wrapAroundArc)
                {
                    // Past either end of the arc, the angle is shifted one arc length so the
                    // object comes back in at the other end, and each shift counts as a lap.
                    if (_currentAngle >= (_arcAngle + _offsetInDegrees))
                    {
                        _currentAngle -= _arcAngle;
                        
                        if (LapCompleted != null)
                        {
							LapCompleted();    
						}
                    }
                    else if (_currentAngle <= _offsetInDegrees)
                    {
                        _currentAngle += _arcDegrees;
                        
                        if (LapCompleted != null)
                        {
                        	LapCompleted();
                        }
                    }

                }
               
                float angleInRad = (Mathf.PI/180f)*(_currentAngle-_offsetInDegrees); 
                
                float x = _radius * Mathf.Cos(_offsetInRadias + angleInRad) + _circleOrigin.localPosition.x;
                // The y value is corrected by DefaultCircleRadius and then offset by _yOffSet.
                float y = _radius * Mathf.Sin(_offsetInRadias + angleInRad) + _circleOrigin.localPosition.y + _yOffSet - DefaultCircleRadius;
                
                Vector3 temp = transform.position;
                float z = temp.z;
            
                transform.position = new Vector3 (x, y, z);
                // Resets local z to 0 after moving in world space, so the object stays on its
                // layer plane.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0); // NN does not retain 0 value on Z, causing objs to go over 2.5f
                
                transform.localRotation = Quaternion.identity;
                // The object is turned by the same angle it has moved around the circle, so it
                // stays pointing along the radius.
                transform.Rotate(0,0, _currentAngle - 90 + ZRotation);
            }

            #endregion
        }
        
        /// <summary>
        /// Applies rotation to the circle controller. Commonly used for dragging with
        /// finger/mouse.
        /// </summary>
        public void Rotate(float offset)
        {
            if (_initialized)
            {
                IncrementPositionAtCircleInDegrees(!_antiClockWise ? offset * _angularSpeed : -(offset * _angularSpeed));
            }
            else
            {
                // Drags made before Init add to the start angle, and Start then uses it.
                _angleOffset += offset;
            }
        }
        
        public float GetInitialPositionInDegrees()
        {
            return _angleOffset;
        }

        public void PerformInertia()
        {
            if (Mathf.Abs(_speed) > SpeedThreshold)
            {
                // Speed falls by 5% each call until it drops below SpeedThreshold. For example, 1
                // degree per call takes about 90 calls to reach 0.01.
                _speed *= 0.95f;
                IncrementPositionAtCircleInDegrees(!_antiClockWise ? _speed : -_speed);
            }
        }

        public void PerformRegularSpeed()
        {
            if (_regularSpeed > 0f)
            {
                // The direction sign is the reverse of the one Rotate uses for the same
                // _antiClockWise setting.
                IncrementPositionAtCircleInDegrees(!_antiClockWise ? -_regularSpeed*Time.deltaTime : _regularSpeed*Time.deltaTime);
            }
        }

	#endregion
    }

public class CrittersSizeVelocityRandomizer : MonoBehaviour
{
    private CircleController _circleController;
    public float _persentageOfChange = 0.5f;
    
    float _originalScale;
    float _originalSpeed;
    
    
    void Start()
    {
        _circleController = GetComponent<CircleController>();
        _circleController.LapCompleted += RandomizeValues;
        _originalScale = transform.localScale.x;
        _originalSpeed = _circleController.RegularSpeed;
    }

    public void RandomizeValues()
    {
        // For example, with 0.5 the factor falls in [0.5, 1.5), and that same factor scales both
        // speed and size.
        float randomModifier = UnityEngine.Random.Range(-_persentageOfChange, _persentageOfChange) + 1f;
        
        _circleController.RegularSpeed = _originalSpeed*randomModifier;
        
        // Scale is reset to the original before multiplying, so the random changes never add up
        // over laps.
        transform.localScale = new Vector3(_originalScale, _originalScale, _originalScale);
        transform.localScale *= randomModifier;
    }
}


/// <summary>
/// A script which determines a flower's behaviour,
/// playing sounds when it shows or hides and
/// animating when pressed.
/// </summary>
public class FlowerController : InteractableItem {
    
    public void Hide()
    {
        AudioManager.Instance.Play("HideFlower", false);
    }

    public void Show()
    {
        AudioManager.Instance.Play("ShowFlower", false);
    }
    
    void OnPress(bool isDown)
    {
		 // Every press and release is logged, but only a press plays the animation.
		 LogInteraction("Flower/Grass");
		
         if (isDown)
         {
             gameObject.GetComponent<Animation>().Play();
         }
    }
}
