using System;
using UnityEngine;
using static Syvelix.BravaVo.SubscriptionAction;

/// <summary>
/// The KiwiManager is a wrapper around the Kiwi plugininterface.
/// Singleton within the app
/// </summary>
public class KiwiManager : MonoBehaviour
{

	// Localization keys for restore feedback
	private const string KiwiRestoreInvalidTitleKey = "KiwiRestoreInvalidTitle";
	private const string KiwiRestoreInvalidMessageKey = "KiwiRestoreInvalidMessage";

	public const string KiwiSubscriptionFailedTitleKey = "KiwiSubscriptionFailedTitle";
	public const string KiwiSubscriptionFailedMessageKey = "KiwiSubscriptionFailedMessage";

	// Instance
	private static KiwiManager _instance;
	
	// Android plugin
	private AndroidJavaObject _plugin;

	public Action SubscriptionInvalid;

	// This flag is used to show a pending subscription and then reset the subscription state.
	private bool _pendingInvalidSubscritionMessage;

	public bool PendingInvalidSubscriptionmessage
	{
		get { return _pendingInvalidSubscritionMessage; }
	}

	/// <summary>
	/// Restore operation will be performed on every
	/// subscription passed on skus array. This caused
	/// several alerts when querying Kiwi. Checking this bool
	/// and the respective array size ensures that feedback is
	/// provided only once, at the end of the process.
	/// </summary>
	private string[] _skusToRestore;
	/// <summary>
	/// Counts plugin callbacks for the current restore batch; the batch ends when it equals
	/// _skusToRestore.Length.
	/// </summary>
	private int _skusToRestoreProcessed;
	/// <summary>
	/// Cleared by the first restore callback that shows feedback, so later callbacks in the same
	/// batch stay silent.
	/// </summary>
	private bool _restoreShowFeedback = true;

	// Accessor to Singleton instance
	public static KiwiManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Falls back to a scene search when accessed before Awake has run; may still
				// return null.
				_instance = (KiwiManager)FindObjectOfType(typeof(KiwiManager));
				
				if (_instance == null)
				{
					Debug.LogWarning("KiwiManager: Something is realy wrong here!");
				}
			}
			
			return _instance;
		}
	}

    public Action<string> OnGetCountrySuccessEvent;
    public Action<string> OnGetCountryErrorEvent;

	// Loads the android plugin ans sets it as singleton in plugin
    void Awake()
	{
        // Kept across scene loads so plugin callbacks sent by name still find this object.
        DontDestroyOnLoad(this);
        _instance = this;

        // Retrieve an instance of the android plugin.
		if (Application.platform == RuntimePlatform.Android)
		{
			using(AndroidJavaClass jc = new AndroidJavaClass("com.syvelix.bravavo.KiwiPlugin"))
			{
				// Stays null off Android; methods that do not check the platform first guard on
				// this instead.
				_plugin = jc.CallStatic<AndroidJavaObject>("instance");
			}
		}
    }

	public void ValidatePromocode(string promocode)
	{
		if(_plugin != null)
		{
			_plugin.Call("validatePromocode", promocode);
		}
	}

    void Start()
    {
        StartCoroutine(WaitAndCheckSubscription());
    }

	/// <summary>
	/// Returns "None" whenever the plugin is not loaded.
	/// </summary>
	public string getSubscriptionType()
	{
		if(_plugin != null)
		{
			return _plugin.Call<string>("getSubscriptionType");
		}

		return "None";
	}

	/// <summary>
	/// Kiwi should query the server only after the location is resolved
	/// This way, it will initialize connection with the correct server
	/// Otherwise, if the server is untestable, kiwi will fail to initialize
	/// </summary>
	private System.Collections.IEnumerator WaitAndCheckSubscription()
	{
		// Polls once per frame; the check never starts if the content location is never resolved.
		while(!LocationProvider.Instance.ContentLocationResolved)
		{
			yield return null;
		}
		Debug.Log("[KiwiManager] CheckSubscription");
		CheckSubscriptions();
	}
	
	/// <summary>
	/// Register the specified sku.
	/// Calls the android plugin method to register kiwi SKU(product id)	
	/// </summary>
	/// <param name="sku">Sku.</param>
	public void RegisterSubscription(string sku)
	{
		if(Application.platform != RuntimePlatform.Android)
			return;
		
		// Calls Android Plugin Method
		_plugin.Call("registerSubscription", sku);
	}

	/// <summary>
	/// True while a batch is outstanding, that is, fewer callbacks have arrived than SKUs were
	/// sent.
	/// </summary>
	public bool ProcessingRestore()
	{
		if(_skusToRestore != null && _skusToRestoreProcessed != _skusToRestore.Length)
			return true;

		return false;
	}

	public bool IsLastSkuToRestore()
	{
		return _skusToRestore == null || _skusToRestoreProcessed == _skusToRestore.Length;
	}

	/// <summary>
	/// Restore the specified array of skus.
	/// </summary>
	/// <param name="skus">Skus.</param>
	public void RestoreSubscription(string[] skus)
	{
		if(Application.platform != RuntimePlatform.Android)
			return;

		// A new batch is ignored while one is still being processed, so counters are not reset
		// mid-batch.
		if (!ProcessingRestore())
		{
			// Counter and flag are reset before any plugin call, since callbacks may arrive during
			// the loop.
			_skusToRestoreProcessed = 0;
			_restoreShowFeedback = true;
			_skusToRestore = skus;
			foreach(string sku in _skusToRestore)
			{
				Debug.Log("[KiwiManager] RestoreSubscription(" + sku + ")");
		
				// Calls Android Plugin Method
				_plugin.Call("restoreSubscription", sku);
			}
		}		
	}

	/// <summary>
	/// Restore the specified sku.
	/// </summary>
	/// <param name="sku">Sku.</param>
	public void RestoreSubscription(string sku)
	{
		if(Application.platform != RuntimePlatform.Android)
			return;
		
		// Calls Android Plugin Method
		_plugin.Call("restoreSubscription", sku);
	}
	
	/// <summary>
	/// Gets the Google account email.
	/// </summary>
	/// <returns>Google account email.</returns>
	public string GetGoogleAccountEmail()
	{
		if(Application.platform != RuntimePlatform.Android)
			return string.Empty;
		
		// Calls Android Plugin Method
		return _plugin.Call<string>("getGoogleAccountEmail");
	}

	/// <summary>
	/// Checks the subscriptions.
	/// Calls Android plugin method to check subscription
	/// </summary>
	public void CheckSubscriptions()
	{
		if(Application.platform != RuntimePlatform.Android)
			return;

		// Calls Android Plugin Method
		_plugin.Call("checkSubscriptions");
	}
	
	public void SyncSubscriptions()
	{
		if(Application.platform != RuntimePlatform.Android)
			return;
		
		// Calls Android Plugin Method
		_plugin.Call("synSubscription");
	}

	/// <summary>
	/// Our plugin will call this metods someway asynchronously.
	/// We must always set as unpending after feedback is provided
	/// </summary>
	/// <param name="message">Message.</param>
	public void RegisterOnRegisteredSubscription(string message)
	{
		SetAsUnpendingKiwiRegistry();
		SetAsUnpendingSubscription();

		Debug.Log("[KiwiManager] OnRegisteredSubscription: " + message);
	}

	public void RegisterOnRestoredSubscription(string message)
	{
		SetAsUnpendingKiwiRegistry();
		SetAsUnpendingSubscription();
		
		Debug.Log("[KiwiManager] OnRestoredSubscription: " + message);
	}

	public void RegisterOnInvalidSubscription(string message)
	{
		SetAsUnpendingKiwiRegistry();

		// Fires SubscriptionInvalid only when a subscription was marked pending; otherwise only
		// the registry flag is cleared.
		if (PlayerPrefs.GetInt("FortumoPendingSubscriptionKey", 0) == 1)
		{
			SetAsUnpendingSubscription();
			SubscriptionInvalid.Fire();
		}
	
		Debug.Log("[KiwiManager] OnInvalidSubscription: " + message);
	}

	public void RegisterOnProcessingSubscription(string message)
	{
		SetAsUnpendingKiwiRegistry();

		Debug.Log("[KiwiManager] OnProcessingSubscription: " + message);
	}

	/// <summary>
	/// A success callback shows feedback right away, even before the batch is finished, and then
	/// mutes the rest.
	/// </summary>
	public void RestoreOnRegisteredSubscription(string message)
	{
		_skusToRestoreProcessed++;
		if (_restoreShowFeedback)
		{
			_restoreShowFeedback = false;
			SetAsUnpendingSubscription();
			SubscriptionManager.Instance.SetSubscribed(true, false);
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(SubscriptionPopupFlowTemplate.Blue, null);

			Debug.Log("[KiwiManager] RestoreOnRegisteredSubscription: " + message);
		}
	}

	public void RestoreOnRestoredSubscription(string message)
	{
		_skusToRestoreProcessed++;
		if (_restoreShowFeedback)
		{
			_restoreShowFeedback = false;
			SetAsUnpendingSubscription();
			SubscriptionManager.Instance.SetSubscribed(true, false);
			WindowsManager.Instance.ShowCarrierBillingSuccessPopup(SubscriptionPopupFlowTemplate.Blue, null);

			Debug.Log("[KiwiManager] RestoreOnRestoredSubscription: " + message);
		}
	}

	public void RestoreOnInvalidSubscription(string message)
	{
		_skusToRestoreProcessed++;
		// Failure feedback waits for the last SKU, so one success anywhere in the batch shows
		// success and no failure message.
		if (_restoreShowFeedback && IsLastSkuToRestore())
		{
			_restoreShowFeedback = false;
			SetAsUnpendingSubscription();
			// Set the localized feedback to be displayed
			WindowsManager.Instance.ShowMessagePopup(
				LocationProvider.Instance.GetString(KiwiRestoreInvalidTitleKey),
				LocationProvider.Instance.GetString(KiwiRestoreInvalidMessageKey),
				(Action)null);

			Debug.Log("[KiwiManager] RestoreOnInvalidSubscription: " + message);
		}
	}
	
	public void RestoreOnProcessingSubscription(string message)
	{
		_skusToRestoreProcessed++;
		if (_restoreShowFeedback && IsLastSkuToRestore())
		{
			_restoreShowFeedback = false;
			SetAsUnpendingSubscription();
			// Set the localized feedback to be displayed
			WindowsManager.Instance.ShowMessagePopup(
				LocationProvider.Instance.GetString(KiwiRestoreInvalidTitleKey),
				LocationProvider.Instance.GetString(KiwiRestoreInvalidMessageKey),
				(Action)null);

			Debug.Log("[KiwiManager] RestoreOnProcessingSubscription: " + message);
		}
	}

	public void OnCheckSubscriptionsSucceeded(string sku)
	{
		try
		{
			// A null or empty SKU means no active subscription.
			if(string.IsNullOrEmpty(sku))
			{
				Debug.Log("[KiwiManager] CheckSubscriptions: no subscription");
				SubscriptionManager.Instance.SetSubscribed(false, false);

				if (PlayerPrefs.GetInt("FortumoPendingSubscriptionKey", 0) == 1)
				{
					// The flag is raised only when a subscription was pending, so the
					// invalid-subscription message is not shown on a normal launch without one.
					_pendingInvalidSubscritionMessage = true;
				}

				SetAsUnpendingSubscription();
			}
			else
			{	
				Debug.Log("[KiwiManager] CheckSubscriptions: " + sku);
				// A SKU containing "fortumo" or "mozca" is passed as false; any other SKU is
				// passed as true.
				bool isOperadora = !(sku.Contains("fortumo") || sku.Contains("mozca"));
				SubscriptionManager.Instance.SetSubscribed(true, isOperadora);
				SetAsUnpendingSubscription();
			}
		}
		catch(Exception e)
		{
			Debug.Log("[KiwiManager] CheckSubscriptions error: " + e.Message);
		}
	}

	public void OnCheckSubscriptionsFailed(string message)
	{
		Debug.Log("[KiwiManager] CheckSubscriptions error");
	}

    /// <summary>
    /// Reports the country code used for content
    /// </summary>
    public void GetCountry()
    {
        // Reports a fixed code and completes synchronously, so success handlers run inside this
        // call.
        OnGetCountrySuccess("CN");
    }

    private void OnGetCountrySuccess(string countryId)
    {
        // Fire is called on the handler as it stands; ResolveContentLocation assigns it before
        // calling GetCountry.
        OnGetCountrySuccessEvent.Fire(countryId);
    }

    private void OnGetCountryError(string error)
    {
        OnGetCountryErrorEvent.Fire(error);
    }

	private void ShowSuccessPopup()
	{
	}
	
	private void SuccessPopupClosed()
	{
	}
	
	/// <summary>
	/// Writes to disk at once, so the cleared flag survives if the app is killed.
	/// </summary>
	private void SetAsUnpendingSubscription()
	{
		PlayerPrefs.SetInt("FortumoPendingSubscriptionKey", 0);
		PlayerPrefs.Save();
	}

	private void SetAsUnpendingKiwiRegistry()
	{
		PlayerPrefs.SetInt("FortumoPendingKiwiRegisterKey", 0);
		PlayerPrefs.Save();
	}
}
