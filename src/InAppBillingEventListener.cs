using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;
using Prime31;

public class InAppBillingEventListener : MonoBehaviour
{

	private void Awake()
	{
		// make sure this object is always around regardless of what event occurs. It needs to be around to handle messages
		// for the store among other things
		DontDestroyOnLoad( this );
	}


	/// <summary>
	/// Every += here needs a matching -= in OnDisable. The static events would otherwise keep
	/// calling this object after it is destroyed.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impoprtant events to be informed of what is happening
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += googleQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
	}


	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= googleQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
	}
	
	void billingSupportedEvent()
	{
		Debug.Log("[InAppBillingEventListener] billingSupportedEvent");
		// A supported billing service leads to an inventory query, whose result decides the
		// subscribed state.
		GoogleIABManager.Instance.QueryInventory();
	}
	
	
	void billingNotSupportedEvent( string error )
	{
		Debug.Log("[InAppBillingEventListener] billingNotSupportedEvent: " + error);
		var data = new Dictionary<string, string>();
		data.Add("tipo_erro", error);
		data.Add("tela", SubscriptionUtils.GetStringOrigin());
		// The event name and keys are analytics identifiers and must not change. The origin is
		// reset after logging so the next failure is not charged to this screen.
		AnalyticsManager.Instance.LogEvent("Subscription - Falha asinatura", data, 1, true);
        SubscriptionUtils.ResetOrigin();
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log("[InAppBillingEventListener] queryInventoryFailedEvent: " + error);
	}


	void googleQueryInventorySucceededEvent(List<GooglePurchase> purchases)
	{
		Prime31.Utils.logObject( purchases );
		bool subscribed = false;
		// One purchase in the Purchased state is enough. An empty list leaves subscribed false.
		foreach (GooglePurchase purchase in purchases)
		{
			if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				subscribed = true;
				break;
			}
		}

		// During free time the inventory result is ignored, so an empty inventory cannot revoke
		// access then.
		if (SubscriptionManager.IsWithinFreeTime() == false) //purchase is only necessary if the free time is over.
		{
			SubscriptionManager.Instance.SetSubscribed(subscribed, true);
		}
	}


	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log("[InAppBillingEventListener] purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}
}
