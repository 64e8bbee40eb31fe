using Syvelix.BravaVo;
using UnityEngine;

/// <summary>
/// Botao que vai pro carrinho de compras
/// </summary>
public class ShopCartButton : FeatureBase
{
    private const string ClickButtonAudioKey = "EnterWagon";

    // Game instance singleton.
    private static ShopCartButton _instance;
    public UIAnchor _skinAnchor;
    public Vector3 _initialPosition;
    public Vector3 _finalPosition;

    private bool _clicked = false;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static ShopCartButton Instance { get { return _instance; } }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ShopCartButton"/> is clicked.
    /// </summary>
    /// <value><c>true</c> if clicked; otherwise, <c>false</c>.</value>
    public bool Clicked
    {
        get { return _clicked; }
    }

    /// <summary>
    /// Unity Awake.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        _clicked = false;
        Disable();
    }

    /// <summary>
    /// Unity OnEnable.
    /// </summary>
    public void OnEnable()
    {
        LogFeatureHit(this.name, FeatureBase.ContextState.World);
        
        // The subscription callbacks are registered only while this object is active.
        if (SubscriptionManager.Instance != null)
        {
            // An unlock hides the cart and a lock shows it again.
            SubscriptionManager.Instance.RegisterNotifyUnlock(Disable);
            SubscriptionManager.Instance.RegisterNotifyLock(Enable);
        }
    }

    /// <summary>
    ///  Unity OnDisable.
    /// </summary>
    public void OnDisable()
    {
        if (SubscriptionManager.Instance != null)
        {
            // Unregisters here so SubscriptionManager keeps no callbacks to a disabled or
            // destroyed button.
            SubscriptionManager.Instance.UnregisterNotifyUnlock(Disable);
            SubscriptionManager.Instance.UnregisterNotifyLock(Enable);
        }
    }

    /// <summary>
    /// Move this button to the right.
    /// </summary>
    private void MoveButtonRight()
    {
        // The right slot is used when the random TV button is also on screen.
        transform.localPosition = _finalPosition;
    }

    /// <summary>
    /// Move this button to the left.
    /// </summary>
    private void MoveButtonLeft()
    {
        transform.localPosition = _initialPosition;
    }
    
    /// <summary>
    /// Disable this instance.
    /// </summary>
    public void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Enable this instance.
    /// </summary>
    public void Enable()
    {
        // Subscribers never see the cart; this dereferences SubscriptionManager.Instance without a
        // null check.
        if (!SubscriptionManager.Instance.Subscribed)
        {
            _clicked = false;
            gameObject.SetActive(true);

            // If has video, move button to right. Else, move left.
            if (VideoManager.Instance != null && VideoManager.Instance.HasAvailableVideos())
            {
                // Leaves room for the TV button; the left slot is used when there are no videos.
                this.MoveButtonRight();
            }
            else
            {
                this.MoveButtonLeft();
            }
        }
    }

    /// <summary>
    /// Refresh the button when video manager lazy loads videos.
    /// </summary>
    public void Refresh()
    {
        // Called after videos finish loading so the button can pick its slot again.
        Enable();
    }

    /// <summary>
    /// Unity OnClick.
    /// </summary>
    private void OnClick()
    {
        _clicked = true;
        AudioManager.Instance.Play(ClickButtonAudioKey);
        // Records the shop cart as the purchase origin before the shop scene handles the click.
        SubscriptionUtils.SetOrigin(SubscriptionUtils.OriginType.ShopCart);
        ScenarioManager.Instance.HandleOnClickShopCartButton();
    }
}
