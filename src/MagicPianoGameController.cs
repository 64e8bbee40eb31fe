/*
 * Runs the magic piano scene by keeping one of six mode boards active and matching the camera
 * background to it. The carousel reports modes through PerformModeChange, which swaps boards only
 * when the mode maps to a different one. Each activation runs InitializeGame. A reused scene is
 * then reset to the piano board with the carousel at 0. Interactions from any board are counted
 * while the component is enabled and logged when it is disabled.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class MagicPianoGameController : MiniGameBase, ISceneLifeCycleListener
{
	public enum MagicPianoMode
	{
		ANIMALS,
		COLORS,
		LEAVES,
		NUMBERS,
		PIANO,
		STARS
	}
	
	public Camera _camera;
	public CarouselController _carouselController;
	public MagicPianoGameModeController _animalsGame;
	public MagicPianoGameModeController _colorsGame;
	public MagicPianoGameModeController _leavesGame;
	public MagicPianoGameModeController _numbersGame;
	public MagicPianoGameModeController _pianoGame;
	public MagicPianoGameModeController _starsGame;
	public BackButton _backButton;
	
	private bool _androidBackPressed = false;
	private MagicPianoGameModeController _currentGame;

	private Color _blue = new Color(0.15f, 0.66f, 0.88f, 1.0f);
	private Color _green = new Color(0.22f, 0.7f, 0.29f, 1.0f);
	private Color _orange = new Color(0.98f, 0.69f, 0.25f, 1.0f);
	private Color _purple = new Color(0.57f, 0.15f, 0.56f, 1.0f);
	private Color _red = new Color(0.92f, 0.1f, 0.14f, 1.0f);

	private int _pianoInteractionCounter = 0;

	private void Awake()
	{
		base.Awake();
		SceneManager.RegisterLifeCycleListener(this.gameObject,this);
	}

	private void OnEnable()
	{
		base.OnEnable ();

		_pianoInteractionCounter = 0;
	}

	private void OnDisable()
	{
		LogPlayed (_pianoInteractionCounter.ToString());
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp (KeyCode.Escape) && !_androidBackPressed) {
			_androidBackPressed = true;
			this.GoToPlaygroundHandler ();
		}
	}
	
	public void Activated(bool reuse, string lastSceneName)
	{
		// Runs on every activation; see InitializeGame for the handlers.
		this.InitializeGame();
		// Reset relies on InitializeGame having set _currentGame, so these calls must stay in this
		// order.
		if(reuse)
		{
			this.Reset();
		}
	}
	
	public void Desactived()
	{
		
	}
	
	public void Destroyed()
	{
		
	}
	
	public void InitializeGame()
	{
		// += appends, so repeated activations add the mode handler again; a repeated change to the
		// current board does nothing. The back handler is removed before it is added. A reused
		// scene keeps the board it was left on, so that Reset can turn it off.
		_carouselController.PerformModeChange += PerformModeChange;
		if(_currentGame == null)
			_currentGame = _pianoGame;
		this.SetupButtons();
		_androidBackPressed = false;
	}
	
	private void SetupButtons()
	{
		this._backButton.TouchNotification -= this.GoToPlaygroundHandler;
		this._backButton.TouchNotification += this.GoToPlaygroundHandler;

		PianoHeroMusicController pianoHeroMusicController =  _pianoGame.GetComponent<PianoHeroMusicController>();

		// Plain assignment replaces any earlier handler, so these lines can run on every
		// activation without piling up. The piano board reports through its music controller's
		// Finished. The others report through ButtonClicked, which each board raises at most once
		// per enable.
		pianoHeroMusicController.Finished = NotifyPianoInteraction;

		this._animalsGame.ButtonClicked = NotifyPianoInteraction;
		this._colorsGame.ButtonClicked = NotifyPianoInteraction;
		this._leavesGame.ButtonClicked = NotifyPianoInteraction;
		this._numbersGame.ButtonClicked = NotifyPianoInteraction;
		this._starsGame.ButtonClicked = NotifyPianoInteraction;
	}

	private void NotifyPianoInteraction()
	{
		// Each new count is logged as it happens; OnEnable sets it back to 0.
		this._pianoInteractionCounter ++;
		this.LogLevelChanged(this._pianoInteractionCounter.ToString());
	}
	
	private void GoToPlaygroundHandler()
	{
		if(AudioManager.Instance != null) AudioManager.Instance.Play("Back");

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: MagicPianoGame");
		
		SceneManager.Instance.LoadScene( SceneData.SceneCategory.Playground , true);
	}
	
	private void PerformModeChange(MagicPianoMode magicPianoMode)
	{
		MagicPianoGameModeController newGame;
		// NUMBERS uses a white background. The default case falls back to the piano board and
		// leaves the background unchanged.
		switch(magicPianoMode)
		{
		case MagicPianoMode.ANIMALS:
			newGame = _animalsGame;
			_camera.backgroundColor = _green;
			break;
		case MagicPianoMode.COLORS:
			newGame = _colorsGame;
			_camera.backgroundColor = _purple;
			break;
		case MagicPianoMode.LEAVES:
			newGame = _leavesGame;
			_camera.backgroundColor = _orange;
			break;
		case MagicPianoMode.NUMBERS:
			newGame = _numbersGame;
			_camera.backgroundColor = Color.white;
			break;
		case MagicPianoMode.PIANO:
			newGame = _pianoGame;
			_camera.backgroundColor = _red;
			break;
		case MagicPianoMode.STARS:
			newGame = _starsGame;
			_camera.backgroundColor = _blue;
			break;
		default:
			newGame = _pianoGame;
			break;
		}
		
		// The new board is switched on before the old one is switched off. _currentGame must
		// already be set, which InitializeGame ensures.
		if(_currentGame != newGame)
		{
			newGame.gameObject.ForceSetActive(true);
			_currentGame.gameObject.ForceSetActive(false);
			_currentGame = newGame;	
		}
	}
	
	private void Reset()
	{
		// Switches boards without going through the carousel's mode event, then zeroes the
		// carousel angle to match the piano sector.
		this.PerformModeChange(MagicPianoMode.PIANO);
		_carouselController.Reset();
	}
	
	
}
