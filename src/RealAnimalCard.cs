/*
 * Animates one large card through the states None, Showing, Playing and Hiding, with Update
 * dispatching on the current state each frame. ChangeState starts Showing, and Show eases the card
 * from OriginPosition to the world origin along _showingCurve, reporting progress through
 * ShowingUpdate. When the show ends, Show plays the clip set by Setup and enters Playing. A press,
 * or StartHide called back with the matching id, moves the card to Hiding. Hide eases it back,
 * stops the clip and returns to None. Setup must run before Showing finishes so the clip and image
 * match the chosen animal.
 */
using UnityEngine;

public class RealAnimalCard : MonoBehaviour
{

    public UITexture         _imageTexture;
    public UILabel           _label;

    // EVENTS

    public System.Action<float> ShowingUpdate;
    public System.Action<float> HidingUpdate;

    // LOCAL VARIABLES

    private string _name;
    public enum AnimatorState { Showing, Playing, Hiding, None }
    private AnimatorState _state = AnimatorState.None;
    private float _currentTime;
    private Vector3 _originPosition = new Vector3(0, 0, 0);
    private Vector3 _initialPosition = new Vector3(0, 0, 0);
    private int _currentIdx;
    private string _idPlaying;

    private string _audioName;
    private string _imageName;
    private string _nameKey;    

    // SERIALIZED FILDES

    public float _showingTime;
    public AnimationCurve _showingCurve;

    public float _hidingTime;
    public AnimationCurve _hidingCurve;

    // GET SET

    public Vector3 OriginPosition { get { return _originPosition; } set { _originPosition = value; } }

    // MONOBEHAVIOUR METHODS

    private void Awake()
    {
        _state = AnimatorState.None;
    }

    // BUTTON EVENTS

    private void OnPress(bool isDown)
    {
        // Only the press-down edge starts hiding; the release is ignored.
        if (isDown)
        {
            StartHide(_idPlaying);
        }
    }

    // UPDATE

    void Update()
    {
        switch (_state)
        {
            case AnimatorState.Showing:
                Show();
                break;
            case AnimatorState.Hiding:
                {
                    Hide();
                }
                break;
            case AnimatorState.Playing:
                Play();
                break;
        }
    }

    // PUBLIC METHODS

    public void Setup(AnimalCard.AnimalAssets assets)
    {
		_audioName  = assets.audioName;
		_imageName  = assets.imageName;
		_nameKey    = assets.nameKey;

		if (!BundlesManager.Instance.DisableBundles) {            
            _imageTexture.mainTexture = (Texture2D) BundlesManager.Instance.AnimalsResource.Bundle.LoadAsset(_imageName, typeof(Texture2D));
		}else{
			_imageTexture.mainTexture = Resources.Load(_imageName) as Texture2D;
		}

        // A null or empty key hides the label instead of showing a localized lookup.
        if(!string.IsNullOrEmpty(_nameKey)){
            _label.gameObject.SetActive(true);
            _label.text = LocationProvider.Instance.GetString(_nameKey);
        }
        else{
            _label.gameObject.SetActive(false);
        }
    }

    // STATE MANAGEMENT

    public bool ChangeState(AnimatorState state)
    {
        // Can change only from Idle or Playing state
        if (_state == AnimatorState.None || _state == AnimatorState.Playing)
        {
            _state = state;
            // Resetting the time to zero lets Show and Hide detect their first frame and capture a
            // start position.
            _currentTime = 0;

            return true;
        }
        return false;
    }

    // LOCAL METHODS

    private void Show()
    {
        // Completion is checked before advancing, so the frame after the time is used up switches
        // to Playing without moving the card again.
        if (_currentTime >= _showingTime)
        {
            if (AudioManager.Instance != null)
            {
                // StartHide is handed to AudioManager.Play along with the clip id. If AudioManager
                // is absent, the state still becomes Playing and only a press can start the hide.
                _idPlaying = _audioName;
                AudioManager.Instance.Play(_idPlaying, StartHide);
            }
            _state = AnimatorState.Playing;
        }
        else
        {
            // The time is exactly zero only on the first frame after ChangeState.
            if (_currentTime == 0)
            {
                _initialPosition = _originPosition;
            }

            _currentTime += Time.deltaTime;
            // With _showingTime set to 0.5 and 0.25 s elapsed, the curve is evaluated at 0.5.
            float percent = _showingCurve.Evaluate(_currentTime / _showingTime);

            ShowingUpdate(percent);

            gameObject.transform.position = Vector3.Lerp(_initialPosition, new Vector3(0, 0, 0), percent);
            // Local z is forced to zero after the world-space move so the card stays on its
            // parent's plane.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0);
        }
    }

    private void Hide()
    {
        if (_currentTime >= _hidingTime)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.Stop(_idPlaying);
            }
            _state = AnimatorState.None;
        }
        else
        {
            if (_currentTime == 0)
            {
                // Hiding starts from wherever the card currently is, and ends at the origin that
                // Show started from.
                _initialPosition = gameObject.transform.position;
            }

            _currentTime += Time.deltaTime;
            float percent = _hidingCurve.Evaluate(_currentTime / _hidingTime);

            HidingUpdate(percent);

            gameObject.transform.position = Vector3.Lerp(_initialPosition, _originPosition, percent);
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0);
        }
    }

    /// <summary>
    /// The Playing state has no per-frame work, and it is left only through StartHide.
    /// </summary>
    private void Play()
    {

    }

    private void StartHide(string id)
    {
        if (_state == AnimatorState.Playing)
        {
            // OnPress passes _idPlaying itself, so a press always matches. A callback carrying a
            // different id is ignored, and a null _idPlaying accepts any id.
            if (_idPlaying == null || (_idPlaying != null && _idPlaying.Equals(id)))
            {
                ChangeState(AnimatorState.Hiding);
            }
        }
    }
}
