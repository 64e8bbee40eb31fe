/*
 * GoogleIABManager bridges an Android Java billing plugin to C# static events. The Java side calls
 * its public lowercase methods with JSON or error strings. Each method parses its input and fires
 * the matching event. InAppBillingEventListener subscribes to several of these events and reacts,
 * for example by querying inventory once billing is supported. purchaseSucceeded and
 * purchaseFailed also record analytics for the native popup flow, then close the full-screen wait
 * popup that PurchaseProduct opened. The Plugin property fetches the Java singleton on first use
 * and caches it in a static field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Prime31;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	
	public static event System.Action billingSupportedEvent; // fired when the billing service has connected and billing is supported
	public static event System.Action<string> billingNotSupportedEvent; // fired when the billing service has connected and billing is not supported. The string is the error
	public static event System.Action<List<GooglePurchase>> queryInventorySucceededEvent; // Fired when the inventory is queried successfully
	public static event System.Action<string> queryInventoryFailedEvent; // Fired when the inventory query fails
	public static event System.Action<string,string> purchaseCompleteAwaitingVerificationEvent; // first string is the purchase data and the second is the signature
	public static event System.Action<GooglePurchase> consumePurchaseSucceededEvent; // Fired when a purchase is consumed
	public static event System.Action<string> consumePurchaseFailedEvent; // Fired when the consume of a purchase fails
	/// <summary>
	/// These two are plain static delegate fields, not events, so any class can assign or invoke
	/// them directly.
	/// </summary>
	public static System.Action<KiwiSubscription> purchaseSucceededEvent;
	public static System.Action<string> purchaseFailedEvent; // Fired when a purchase fails
	
	private const string GooglePlayWaitingPopupTitle = "GooglePlayWaitingPopupTitle";
	private const string GooglePlayWaitingPopupMessage = "GooglePlayWaitingPopupMessage";
	
	/// <summary>
	/// The field is static, so every GoogleIABManager shares one cached Java object.
	/// </summary>
	private static AndroidJavaObject _plugin;

	private static GoogleIABManager _instance;
	private FullScreenWaitPopup _waitingPopup;

	public static GoogleIABManager Instance
	{
		get
		{
			if(_instance == null)
			{		
				_instance = (GoogleIABManager) FindObjectOfType(typeof(GoogleIABManager));

				if(_instance == null)
				{
					Debug.LogWarning("GoogleIABManager: Something is realy wrong here!");	
				}
			}

			return _instance;	
		}
	}

	private AndroidJavaObject Plugin
	{
		get 
		{
			if (_plugin == null) 
			{
				// The using block disposes only the class wrapper after the static call; the
				// returned instance is kept.
				using (AndroidJavaClass plugin = new AndroidJavaClass("com.syvelix.bravavo.GoogleIABPlugin"))
				{
					_plugin = plugin.CallStatic<AndroidJavaObject>("instance");
				}
			}
			return _plugin;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public void Init(bool shouldEnableLogging)
	{
		if (Application.platform != RuntimePlatform.Android) return;
	}

	public bool AreSubscriptionsSupported()
	{
		if (Application.platform != RuntimePlatform.Android) return false;

		return false;
	}

	public void QueryInventory()
	{
		if (Application.platform != RuntimePlatform.Android) return;
	}

	public void PurchaseProduct( string sku )
	{
		// The public overload always passes an empty developer payload.
		this.PurchaseProduct( sku, string.Empty );
	}
	
	/// <summary>
	/// Fake Kiwi register
	/// </summary>
	IEnumerator FakePurchaseResult()
	{
		// After a three-second wait on scaled game time, a fixed JSON string runs through
		// purchaseSucceeded, the same path a real result takes.
		yield return new WaitForSeconds(3f);
		string kiwiPurchaseJson = "{\"id\": 0, \"sku\": \"com.syvelix.bravavo.xyz\", \"externalTransactionId\": \"externalTransactionId\", " +
			"\"price\": 0, \"currencyCode\": \"$\", \"createdAsTrial\": false, \"trialDurationInDays\": 0, \"activatedAt\": 0," +
			"\"expiresAt\": 0}";
		Instance.purchaseSucceeded(kiwiPurchaseJson);
	}
	
	private void PurchaseProduct( string sku, string developerPayload )
	{
		// The popup opens before the platform check, so it appears in the editor as well.
		ShowWaitingPopup();
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
	}

	#region Events
	public void billingSupported( string empty )
	{
		Prime31.ActionExtensions.fire( billingSupportedEvent );
	}
	
	
	public void billingNotSupported( string error )
	{
		Prime31.ActionExtensions.fire( billingNotSupportedEvent, error );
	}

	public void queryInventorySucceeded( string json )
	{
		if( queryInventorySucceededEvent != null )
		{
			// JSON is parsed only when a handler is attached. A missing "purchases" key throws,
			// and a value that is not a list reaches fromList as null.
			var dict = Prime31.JsonExtensions.dictionaryFromJson( json );
			queryInventorySucceededEvent( GooglePurchase.fromList( dict["purchases"] as List<object> ) );
		}
	}
	
	
	public void queryInventoryFailed( string error )
	{
		Prime31.ActionExtensions.fire( queryInventoryFailedEvent, error );
	}
			
		                
	public void purchaseCompleteAwaitingVerification( string json )
	{
		if( purchaseCompleteAwaitingVerificationEvent != null )
		{
			var dict = Prime31.JsonExtensions.dictionaryFromJson( json );
			// The indexer throws if either key is missing, and ToString throws if the stored value
			// is null.
			var purchaseData = dict["purchaseData"].ToString();
			var signature = dict["signature"].ToString();
			
			purchaseCompleteAwaitingVerificationEvent( purchaseData, signature );
		}
	}

	public void purchaseSucceeded( string json )
	{
		var dict = Prime31.JsonExtensions.dictionaryFromJson(json);
		KiwiSubscription result = new KiwiSubscription(dict);
		// The flag is cleared on the first result, so one native flow logs at most once. For
		// example, with a null sku the flag is still cleared but no event is logged.
		if (AnalyticsManager.Instance.NativePopupFlow)
		{
			AnalyticsManager.Instance.NativePopupFlow = false;
			string sku = (result.sku != null) ? result.sku : string.Empty;
			if (result.sku != null)
			{
				AnalyticsManager.Instance.LogEvent("click_subscribe_button", MixpanelTool.BuildClickedSubscribeButtonEvent("native_ok", sku), MixpanelTool.Channel.mixpanel, false);	
			}
		}
		// Listeners get the result before the popup closes.
		purchaseSucceededEvent.Fire(result);
		HideWaitingPopup();
	}

	public void purchaseFailed( string error )
	{
		Debug.Log("[GoogleIABManager] purchaseFailed: " + error);
		// The check is a case-sensitive Contains. A message with "User canceled" logs nothing and
		// leaves NativePopupFlow set for the next result.
		if (AnalyticsManager.Instance.NativePopupFlow && error.Contains("User canceled") == false)
		{
			AnalyticsManager.Instance.NativePopupFlow = false;
			AnalyticsManager.Instance.LogEvent("click_subscribe_button", 
			                                   MixpanelTool.BuildClickedSubscribeButtonEvent("native_ok", "error"), 
			                                   MixpanelTool.Channel.mixpanel, false);	
		}
		Prime31.ActionExtensions.fire( purchaseFailedEvent, error );
		HideWaitingPopup();
	}
	
	
	public void consumePurchaseSucceeded( string json )
	{
		if( consumePurchaseSucceededEvent != null )
			Prime31.ActionExtensions.fire( consumePurchaseSucceededEvent, new GooglePurchase( Prime31.JsonExtensions.dictionaryFromJson( json ) ) );
	}
	
	
	public void consumePurchaseFailed( string error )
	{
		Prime31.ActionExtensions.fire( consumePurchaseFailedEvent, error );
	}
	#endregion
	
	private void ShowWaitingPopup()
	{
		// The callback clears the field; HideWaitingPopup itself calls Hide but leaves the field
		// set.
		_waitingPopup = WindowsManager.Instance.ShowFullScreenWaitPopup(() => { _waitingPopup = null; });
	}
	
	private void HideWaitingPopup()
	{
		if (_waitingPopup != null)
		{
			_waitingPopup.Hide();
		}
	}
}
