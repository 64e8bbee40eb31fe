using Syvelix.BravaVo;
using UnityEngine;

public class AnimalsGameController : MiniGameBase, ISceneLifeCycleListener
{
    public BackButton _backButton;

    // REAL CARD

    public RealAnimalCard _prefabRealCard;

    // DRAW CARD

    public GameObject _listParent;
    public GameObject _fade;
    public AnimalCard[] _cardList;
    public UILabel _title;

    // LOCAL VARIABLES 

    private RealAnimalCard _realAnimalCard;
    private bool _androidBackPressed;
    private static bool _awaked;

    int _cardsSelected;

    // MONOBEHAVIOUR METHODS

    void Awake()
    {
        base.Awake();
        SceneManager.RegisterLifeCycleListener(gameObject, this);

#if UNITY_EDITOR
        if (!_awaked)
        {
            InitializeGame();
        }
#endif
    }

    void OnEnable()
    {
        base.OnEnable();

        _cardsSelected = 0;
    }

    void OnDisable()
    {
        LogPlayed(_cardsSelected.ToString());
    }

    void Start()
    {
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape) && !_androidBackPressed)
        {
            _androidBackPressed = true;
            GoToPlaygroundHandler();
        }
    }

    // LIFE CYCLE METHODS

    public void Activated(bool reuse, string lastSceneName)
    {
        if (!_awaked)
        {
            InitializeGame();
        }

		_androidBackPressed = false;
    }

	public void Desactived(){
	}

	public void Destroyed(){
		_awaked = false;
	}

	// LOCAL METHODS

	private void GoToPlaygroundHandler() {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
        }

        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: AnimalsGame");
		SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
	}

    private void ShowingRealCardUpdateHandler(float percent)
    {
        ActiveFade(true);
        _fade.GetComponent<UIPanel>().alpha = Mathf.Lerp(0f, 0.4f, percent);
    }

    private void HidingRealCardUpdateHandler(float percent)
    {
        _fade.GetComponent<UIPanel>().alpha = Mathf.Lerp(0.4f, 0f, percent);
        ActiveFade(false);
    }

    private void SetupListParent()
    {
        _listParent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void SetupButtons()
	{
		_backButton.TouchNotification += GoToPlaygroundHandler;
	}

    private void SetupDrawCard()
    {
        foreach (var animalCard in _cardList)
        {
            animalCard.ShowRealCard = ShowRealCardHandler;
        }
    }

    private void SetupRealCard()
    {
        GameObject go = GameObject.Instantiate(_prefabRealCard.gameObject) as GameObject;
        go.transform.parent = transform;
        go.transform.localScale = new Vector3(1, 1, 1);

        _realAnimalCard = go.GetComponent<RealAnimalCard>();
        _realAnimalCard.ShowingUpdate = ShowingRealCardUpdateHandler;
        _realAnimalCard.HidingUpdate = HidingRealCardUpdateHandler;

        // Update position idle
        go.transform.position = 
            new Vector3(
                go.transform.position.x * ScreenUtils.MINIGAME_SCALE,
                -ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE,
                go.transform.position.z * ScreenUtils.MINIGAME_SCALE);
        _realAnimalCard.OriginPosition = go.transform.position;
    }
	
	public void InitializeGame() {
		_awaked = true;
        
		if(LocationProvider.Instance != null) {
            _title.text = LocationProvider.Instance.GetString("AnimalsTitleKey");
        }

        _fade.SetActive(false);
        SetupListParent();
        SetupButtons();
        SetupDrawCard();
        SetupRealCard();
	}

    private void ShowRealCardHandler(AnimalCard animalCard)
    {
        _cardsSelected++;
        LogLevelChanged(_cardsSelected.ToString());

        if (_realAnimalCard.ChangeState(RealAnimalCard.AnimatorState.Showing))
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.Play("Select");
            }
            _realAnimalCard.Setup(animalCard.GetAnimalAssets());
            animalCard.IncrementCurrentIdx();
        }
    }    

    private void ActiveFade(bool active)
    {
        if (_fade.GetComponent<UIPanel>().alpha == 0)
        {
            _fade.SetActive(active);
        }
    }
}
