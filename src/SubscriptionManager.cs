/*
 * Tracks whether the player may reach locked content and on what grounds, and keeps that state in
 * PlayerPrefs across sessions. Billing results arrive through SetSubscribed(bool, bool), which
 * records each source's answer and commits a change once either source reports subscribed or both
 * have reported not subscribed. Awake, however, starts the component already subscribed under
 * FreeChinaStores. Free days from promo code responses or Android callbacks extend a stored
 * expiration date, and a separate subscription free days date is kept beside it. Each assignment
 * to Subscribed fires the unlock or lock delegate, which other objects build up through the
 * Register and Unregister methods.
 */
using System;
using System.Threading;
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionManager : MonoBehaviour
{
    /// <summary>
    /// Pause reason stored and returned through PauseReason; nothing in this class branches on it.
    /// </summary>
    public enum PauseStatus
    {
        Ordinary,
        GooglePlaySubscription
    }

    /// <summary>
    /// Stored in PlayerPrefs as its int value, so reordering or inserting members changes what
    /// previously saved numbers mean.
    /// </summary>
    public enum SubscriptionType
    {
        None,
        Carrier,
        GooglePlay,
        FreeDays,
        FreeMinutes,
        FreeChinaStores
    }

    private PauseStatus _pauseReason = PauseStatus.Ordinary;
    private bool _subscribed;
    private SubscriptionType _subscriptionType = SubscriptionType.None;
    public bool _logging = false;
    public bool _overrideBilling;
    /// <summary>
    /// Result of the latest billing check per source: the Finished flag says the source has
    /// answered, the Value flag what it answered. SetSubscribed(bool, bool) combines both pairs to
    /// decide when to commit.
    /// </summary>
    private bool _googleFinished;
    private bool _googleValue;
    private bool _carrierFinished;
    private bool _carrierValue;
    private bool _subscriptionManagerReady;
    /// <summary>
    /// Set in Awake, or found lazily by Instance; the static helpers IsWithinFreeMinutes and
    /// IsWithinFreeTime read it directly.
    /// </summary>
    private static SubscriptionManager _instance;
    /// <summary>
    /// Holds the free days expiration as DateTime.ToString text; every reader turns it back into a
    /// date with DateTime.Parse.
    /// </summary>
    private static string PlayerPrefsFreeDaysExpirationDateKey = "free_days_expiration_date";
    /// <summary>
    /// Separate expiration for subscription free days, written only by SaveSubscriptionFreeDays and
    /// read by IsWithinSubscriptionFreeDays.
    /// </summary>
    private static string PlayerPrefsSubscriptionFreeDaysExpirationDateKey = "subscription_free_days_expiration_date";

    /// <summary>
    /// Set to 1 the first time Subscribed becomes true; this class never resets it, so
    /// SubscriptionExpired can still tell a past subscriber apart.
    /// </summary>
    private static string EverSubscribedKey = "EverSubscribedKey";
    private static string IsSubscribedKey = "isSubscribed";
    private static string SubscriptionTypeKey = "SubscriptionType";
    /// <summary>
    /// Multicast delegates built by the Register and Unregister methods and fired from the
    /// Subscribed setter.
    /// </summary>
    private Action NotifyUnlock;
    private Action NotifyLock;

    public SubscriptionManager()
    {
    }

    public PauseStatus PauseReason
    {
        get { return _pauseReason; }
        set { _pauseReason = value; }
    }

    public bool SubscriptionManagerReady
    {
        get { return _subscriptionManagerReady; }
    }

    /// <summary>
    /// The setter fires on each assignment, even when the value does not change: true marks the
    /// device as ever subscribed and then fires unlock, false fires lock.
    /// </summary>
    public bool Subscribed
    {
        get { return _subscribed; }
        set
        {
            _subscribed = value;
            if (_subscribed)
            {
                SetEverSubscribed();
                NotifyUnlock.Fire();
            }
            else
            {
                NotifyLock.Fire();
            }
        }
    }

    public SubscriptionType CurrentSubscriptionType
    {
        get { return _subscriptionType; }
    }

	/// <summary>
	/// True only for a device that subscribed at some point and is not subscribed now; a device
	/// that never subscribed gives false.
	/// </summary>
	public bool SubscriptionExpired
	{
		get { return GetEverSubscribed() && !_subscribed; }
	}

    public bool GoogleFinished
    {
        get { return _googleFinished; }
        set { _googleFinished = value; }
    }

    public bool GoogleValue
    {
        get { return _googleValue; }
        set { _googleValue = value; }
    }

    public bool CarrierFinished
    {
        get { return _carrierFinished; }
        set { _carrierFinished = value; }
    }

    public bool CarrierValue
    {
        get { return _carrierValue; }
        set { _carrierValue = value; }
    }

    /// <summary>
    /// Returns the cached instance; when none is cached it searches the loaded scenes, and if that
    /// also fails it logs a warning and returns null.
    /// </summary>
    public static SubscriptionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (SubscriptionManager) FindObjectOfType(typeof (SubscriptionManager));
                if (_instance == null)
                    Debug.LogWarning(
                                     "SubscriptionManager: Something is realy wrong here!"
                                    );
            }

            return _instance;
        }
    }

    public void RegisterNotifyUnlock(Action callback)
    {
        NotifyUnlock += callback;
    }

    public void UnregisterNotifyUnlock(Action callback)
    {
        NotifyUnlock -= callback;
    }

    public void RegisterNotifyLock(Action callback)
    {
        NotifyLock += callback;
    }

    public void UnregisterNotifyLock(Action callback)
    {
        NotifyLock -= callback;
    }

    private bool GetEverSubscribed()
    {
        // A missing key reads as 0, meaning never subscribed.
        return (PlayerPrefs.GetInt(EverSubscribedKey, 0) == 1);
    }

    private void SetEverSubscribed()
    {
        // Writes and saves only on the first transition, so repeated unlocks do not save
        // PlayerPrefs again.
        if (!GetEverSubscribed())
        {
            PlayerPrefs.SetInt(EverSubscribedKey, 1);
            PlayerPrefs.Save();
        }
    }

    private void CheckFreeDays()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call("checkIfReceivedFreeDays");
        }
    }

    private void Awake()
    {
		// DontDestroyOnLoad keeps this component alive across scene loads. Setting Subscribed
		// fires the unlock delegate with whatever has been registered so far, and the ready flag
		// is raised last so SubscriptionManagerReady turns true only after the state is set.
		DontDestroyOnLoad (this);
		_instance = this;
        _subscriptionType = SubscriptionType.FreeChinaStores;
        Subscribed = true;
        _subscriptionManagerReady = true;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus false means the app is resuming, so the Android activity is asked again to
        // check for received free days.
        if (pauseStatus == false)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

                currentActivity.Call("checkIfReceivedFreeDays");
            }
        }
    }

    private void Update()
    {
    }


    public void SetSubscribed(bool isSubscribed, bool isGoogle)
    {
        // The "subscribed" analytics event is logged only while "lastSubscriptionCheckStr" is
        // absent; the private SetSubscribed writes that key, so the event goes out at most once
        // before the first committed check.
        if (isSubscribed && !PlayerPrefs.HasKey("lastSubscriptionCheckStr"))
        {
			StartCoroutine(AnalyticsManager.Instance.SetSuperProperties());
            AnalyticsManager.Instance.LogEvent("subscribed", MixpanelTool.BuildUserCompletedSubscription (AnalyticsManager.Instance.NumberOfVideosWatched, AnalyticsManager.Instance.CharactersWatched), 2, false);
        }
        if (isGoogle)
        {
            GoogleFinished = true;
            GoogleValue = isSubscribed;
        }
        else
        {
            CarrierFinished = true;
            CarrierValue = isSubscribed;
        }

        // A positive answer commits at once, but a negative one waits for the other source: for
        // example, Google reports false while the carrier has not finished, so nothing changes;
        // when the carrier later reports false, the state commits as unsubscribed.
        if (isSubscribed || (isGoogle && CarrierFinished && !CarrierValue) || (!isGoogle && GoogleFinished && !GoogleValue))
            SetSubscribed(isSubscribed);
    }

    /// <summary>
    /// Commits the state and persists it. When both values are true, Carrier wins because it is
    /// checked second. The commit also stores the time of the check, passes the type name to
    /// analytics and saves PlayerPrefs.
    /// </summary>
    private void SetSubscribed(bool isSubscribed)
    {
        Subscribed = isSubscribed;
        if (isSubscribed)
        {
            if (GoogleValue)
            {
                _subscriptionType = SubscriptionType.GooglePlay;
                PlayerPrefs.SetInt(SubscriptionTypeKey, (int) _subscriptionType);
            }
            if (CarrierValue)
            {
                _subscriptionType = SubscriptionType.Carrier;
                PlayerPrefs.SetInt(SubscriptionTypeKey, (int) _subscriptionType);
            }
        }
        else
        {
            _subscriptionType = SubscriptionType.None;
            PlayerPrefs.SetInt(SubscriptionTypeKey, (int) _subscriptionType);
        }

        PlayerPrefs.SetInt(IsSubscribedKey, isSubscribed ? 1 : 0);
        PlayerPrefs.SetString("lastSubscriptionCheckStr", DateTime.Now.ToString());
        AnalyticsManager.Instance.SetPluginSubscriptionType(_subscriptionType.ToString());
		PlayerPrefs.Save();
    }

    public void SetUnsubscribed()
    {
        // Skips the per-source flags and commits unsubscribed directly.
        SetSubscribed(false);
    }


    private void ShowFreeDaysInfoPopup(string daysCountStr)
    {
        // The localized template is passed to String.Format, so its {0} placeholder receives the
        // day count.
        var message = LocationProvider.Instance.GetString("won_free_days_msg");

        message = String.Format(message, daysCountStr);

        WindowsManager.Instance.ShowInformationPopup(message, 7f);
    }

	/**
	* Método para callback de promocoes REST
	*/
	public void PromocodeValidationCallback(string jsonResponse) {
		// A null or empty response goes straight to the invalid code alert. Otherwise the same
		// JSON is parsed in both formats, and the v2 format is used whenever its IsValid check
		// passes.
		if ( !string.IsNullOrEmpty(jsonResponse) ) {
			try
			{
				PromocodeProperties response = PromocodeProperties.FromJson(jsonResponse);
				PromocodePropertiesv2 responsev2 = PromocodePropertiesv2.FromJson(jsonResponse);
				string daysCountStr = null;
				
				if (responsev2.IsValid())
				{
					// Subscription days take precedence over trial days, and only subscription
					// days are also saved to the subscription free days date. Both kinds grant
					// free days through AddFreeDays: with subscription_days 0 and trial_days 7,
					// daysCountStr becomes "7".
					if (responsev2.subscription_days > 0)
					{
						SaveSubscriptionFreeDays(responsev2.subscription_days);
						daysCountStr = "" + responsev2.subscription_days;
					}
					else
					if (responsev2.trial_days > 0)
					{
						daysCountStr = "" + responsev2.trial_days;
					}
				}
				else
				{
					if (response.subscription_free_days > 0)
					{
						SaveSubscriptionFreeDays(response.subscription_free_days);
						daysCountStr = "" + response.subscription_free_days;
					}
					else
					if (response.free_days > 0)
					{
						daysCountStr = "" + response.free_days;
					}
				}
				
				// If no count was positive, daysCountStr stays null, AddFreeDays returns false,
				// and the invalid code alert is shown.
				if ( AddFreeDays(daysCountStr) ) {
					ShowFreeDaysInfoPopup(daysCountStr);
					WindowsManager.Instance.HidePromocodeScreen();
					WindowsManager.Instance.HideSettingsScreen();
				} else {
					WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeInvalidCodeTitle", "PromocodeInvalidCodeMsg", "OK", null);
				}
			} catch {
				Debug.LogWarning("Could not parse Json file");
				WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeInvalidCodeTitle", "PromocodeInvalidCodeMsg", "OK", null);
			}
		} else {
			WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeInvalidCodeTitle", "PromocodeInvalidCodeMsg", "OK", null);
		}
		// Reached on every path, so the loading popup is dismissed whether the code was accepted
		// or not.
		WindowsManager.Instance.HideLoadingPopup();
	}

    public void ReceivedFreeDaysCallback(string daysCountStr)
    {
        // Unlike the promo code path, a null, empty or rejected count shows nothing here.
        if (AddFreeDays(daysCountStr))
        {
            ShowFreeDaysInfoPopup(daysCountStr);
        }
    }

	public bool AddFreeDays(int days){
		// Any int becomes non-empty text, so zero or a negative value passes the check in
		// AddFreeDays and is applied.
		return AddFreeDays ("" + days);
	}

    private bool AddFreeDays(string daysCountStr)
    {
        // Returns false without changes for null or empty text. int.Parse runs before anything is
        // written, so non-numeric text throws and leaves the stored date untouched.
        if (daysCountStr != null && !daysCountStr.Equals(string.Empty))
        {
            DateTime currentFreeDaysExpirationDate = GetFreeDaysExpirationDate();

            DateTime now = DateTime.Now;
            DateTime newExpirationDate;

            // Active free days are extended from their current end rather than from now: if 3 days
            // remain and 7 are added, the new end is 10 days away. If none remain, the end is now
            // plus 7.
            if (IsWithinFreeDays())
                newExpirationDate = currentFreeDaysExpirationDate.AddDays(int.Parse(daysCountStr));
            else
                newExpirationDate = now.AddDays(int.Parse(daysCountStr));

            PlayerPrefs.SetString(PlayerPrefsFreeDaysExpirationDateKey, newExpirationDate.ToString());
            PlayerPrefs.Save();

            // Paid types are kept so that free days do not mask a Carrier or GooglePlay
            // subscription.
            if (_subscriptionType != SubscriptionType.Carrier && _subscriptionType != SubscriptionType.GooglePlay)
                _subscriptionType = SubscriptionType.FreeDays;

            Subscribed = true;

            return true;
        }
        return false;
    }

    public void Unlock()
    {
        // Subscribed is assigned first, so unlock listeners still see the previous type when they
        // run.
        Subscribed = true;
        _subscriptionType = SubscriptionType.FreeMinutes;
    }

    public void Lock()
    {
        // Acts only on FreeMinutes access, so Lock cannot revoke paid or free days access.
        if (_subscriptionType == SubscriptionType.FreeMinutes)
        {
            Subscribed = false;
            _subscriptionType = SubscriptionType.None;
        }
    }

    public static bool IsWithinFreeTime()
    {
        return (IsWithinFreeMinutes() || IsWithinFreeDays());
    }

    public static bool IsWithinFreeMinutes()
    {
        return (_instance.CurrentSubscriptionType == SubscriptionType.FreeMinutes);
    }

    public static bool IsWithinFreeDays()
    {
        // When no date is stored, the default is one day ago, so the result is false.
        DateTime expirationDate = GetFreeDaysExpirationDate();

        return (DateTime.Now.CompareTo(expirationDate) < 0);
    }

    public static int FreeDaysLeft()
    {
        DateTime expirationDate = GetFreeDaysExpirationDate();
        // Converts the remaining hours to days and rounds; Mathf.Round rounds halves to even, so
        // 36 hours (1.5) gives 2, 60 hours (2.5) gives 2, and a past date gives zero or a negative
        // number.
        var daysLeft = (float)(expirationDate - DateTime.Now).TotalHours / 24f;

        return (int)Mathf.Round(daysLeft);
    }

    public static DateTime GetFreeDaysExpirationDate()
    {
        // When the key is missing, yesterday's date is used, which makes any comparison treat free
        // days as expired.
        return DateTime.Parse(PlayerPrefs.GetString(PlayerPrefsFreeDaysExpirationDateKey, DateTime.Now.AddDays(-1).ToString()));
    }

    public static bool IsWithinSubscriptionFreeDays()
    {
        DateTime expirationDate = GetSubscriptionFreeDaysExpirationDate();

        return (DateTime.Now.CompareTo(expirationDate) < 0);
    }

    private static DateTime GetSubscriptionFreeDaysExpirationDate()
    {
        // Uses the same one-day-ago default as the free days date, so no stored value means not
        // within subscription free days.
        return DateTime.Parse(PlayerPrefs.GetString(PlayerPrefsSubscriptionFreeDaysExpirationDateKey, DateTime.Now.AddDays(-1).ToString()));
    }
    
    private void SaveSubscriptionFreeDays(int freeDays)
    {
        DateTime now = DateTime.Now;
        
        // The base is the free days end, not the subscription free days end.
        // PromocodeValidationCallback calls this before AddFreeDays, so the date is read before
        // that call extends it.
        if (IsWithinFreeDays())
            now = GetFreeDaysExpirationDate();
            
        PlayerPrefs.SetString(PlayerPrefsSubscriptionFreeDaysExpirationDateKey, now.AddDays(freeDays).ToString());
        PlayerPrefs.Save();
    }
    public void ShowSubscriptionPopup(ShowSubscriptionPopupAction action)
    {
        WindowsManager.Instance.ShowSubscriptionPopup(action);
    }

    private void GooglePlayRestoreSubscription()
    {
    }
    
    public bool IsInTrialMode () {
        // Only the paid types ask KiwiManager; free access of any kind counts as not in trial
        // mode.
        if (CurrentSubscriptionType == SubscriptionType.Carrier || CurrentSubscriptionType == SubscriptionType.GooglePlay)
        {
            string type = KiwiManager.Instance.getSubscriptionType();

            return (type == "TRIAL");
        }

        return false;
    }
}
