/*
 * Runs the skin picker screen. On enable it refreshes every card's lock state, scrolls the current
 * skin's card to the panel center and plays the intros. Picking an unlocked card switches
 * SkinManager's current skin, centers that card, fades the rest and loads World after the outros.
 * Back or Escape loads World without switching. The _loading flag allows one such load per enable.
 */
using UnityEngine;
using System.Collections;

public class SkinWagonController : MonoBehaviour
{

    public UILabel _titleLabel;

    SkinCardController _currentSelectedCard;

    public string _wagonTitleKey = "ChangeSkinTitle";

    public SkeletonAnimation _bgSpine;

    public SkinCardController[] _skinCards;

    public BackButton _backButton;

    public UIScrollView _scrollView;
    /// <summary>
    /// Set by the first SwitchSkin or ReturnToSkin and cleared only in OnEnable, so later taps are
    /// ignored until the screen is enabled again.
    /// </summary>
    bool _loading = false;

    bool _androidBackPressed = false;

    // Use this for initialization
    void Awake()
    {
        // Subscribed once in Awake rather than in OnEnable, so re-enabling the screen does not add
        // the handler twice.
        _backButton.TouchNotification += BackButtonClicked;
    }

    void OnEnable()
    {
        StartCoroutine(SetupWagon());
        _loading = false;
        _androidBackPressed = false;
    }

    IEnumerator SetupWagon()
    {
        // Waits one frame so the cards' Start, which fetches their skeletons and positions, can
        // run before Setup and Reset use them.
        yield return null;
        SetupButtons();
        _currentSelectedCard = GetSkinButtonOfType(SkinManager.Instance.CurrentSkin);

        MoveToSelectedCard();
        PlayIntro();

        _titleLabel.text = LocationProvider.Instance.GetString(_wagonTitleKey);
    }

    void SetupButtons()
    {
        for (int i = 0; i < _skinCards.Length; i++)
        {
            _skinCards[i].Setup();
        }
    }

    public void SwitchSkin(SkinCardController card)
    {
        if (!_loading)
        {
            _loading = true;
            if (_currentSelectedCard.Skin != card.Skin)
            {
                _currentSelectedCard.PlayUnselectedAnimation();
                // Must run before CurrentSkin changes, because it is passed the outgoing skin.
                SceneManager.Instance.DestroyAllScenesFromSkin(SkinManager.Instance.CurrentSkin);
                SkinManager.Instance.CurrentSkin = card.Skin;
                _currentSelectedCard = GetSkinButtonOfType(card.Skin);
                _currentSelectedCard.PlaySelectedAnimation();
                StartCoroutine(AnalyticsManager.Instance.SetSuperProperties());
                StartCoroutine(LoadWorld());
            }
            else
            {
                _currentSelectedCard.PlaySelectedAnimation();
                StartCoroutine(LoadWorld());
            }
            SelectCard();
        }
    }

    public void ReturnToSkin()
    {
        if (!_loading)
        {
            _loading = true;
            SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
        }
    }

    void PlayOutro()
    {
        foreach (SkinCardController card in _skinCards)
        {
            card.PlayOutro(card.Skin == SkinManager.Instance.CurrentSkin);
        }
    }

    void PlayIntro()
    {
        foreach (SkinCardController card in _skinCards)
        {
            card.PlayIntro(card.Skin == SkinManager.Instance.CurrentSkin);
        }
    }

    IEnumerator LoadWorld()
    {
        // One second lets the selected animation play; the outros then get 0.1 seconds before
        // World loads.
        yield return new WaitForSeconds(1.0f);
        PlayOutro();
        yield return new WaitForSeconds(0.1f);
        SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            // GetKey is true on every frame the key is held. The flag makes one press act only
            // once, and only when no window is stacked.
            if (WindowsManager.Instance.GetStackSize() == 0 && !_androidBackPressed)
            {
                _androidBackPressed = true;
                BackButtonClicked();
            }
        }
    }

    void SelectCard()
    {
        foreach (SkinCardController card in _skinCards)
        {
            if(card == _currentSelectedCard)
            {
                UIPanel panel = _scrollView.panel;
                Vector3[] corners = panel.worldCorners;
                // Midpoint of the panel's bottom-left and top-right world corners. Only its x is
                // kept: y comes from the card, and z is the card's z minus 0.1.
                Vector3 worldSelectedCard = (corners[2] + corners[0]) * 0.5f; 
                Vector3 worldSelectedCardPosition = card.transform.position;
                worldSelectedCard.y = worldSelectedCardPosition.y;
                worldSelectedCard.z = card.transform.position.z - 0.1f;
                StartCoroutine(card.MoveCard(0.5f, worldSelectedCard));
            }
            else
            {
                StartCoroutine(card.PlayFadeOut(0.5f));
            }
        }
    }

    void MoveToSelectedCard()
    {
        foreach (SkinCardController card in _skinCards)
        {
            card.Reset();
        }

        UIPanel panel = _scrollView.panel;
        Vector3[] corners = panel.worldCorners;

        Vector3 worldSelectedCard = (corners[2] + corners[0]) * 0.5f;

        Vector3 delta = Vector3.zero;

        // Only x is scrolled: with the center at x 0 and the card at 2.5, delta.x is -2.5.
        // RestrictWithinBounds may then pull the view back, leaving end cards off center.
        delta.x = worldSelectedCard.x - _currentSelectedCard.transform.position.x;

        _scrollView.MoveAbsolute(delta);
        _scrollView.RestrictWithinBounds(true);
    }

    public void BackButtonClicked()
    {
        AudioManager.Instance.Play("Back", false);
        ReturnToSkin();
    }

    SkinCardController GetSkinButtonOfType(SceneData.SkinType type)
    {
        for (int i = 0; i < _skinCards.Length; i++)
        {
            if (_skinCards[i].Skin == type)
            {
                return _skinCards[i];
            }
        }
        // Returns the first card with that skin, or null when none matches.
        return null;
    }
}
