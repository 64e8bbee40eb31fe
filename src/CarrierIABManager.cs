/*
 * Receives carrier billing results through public methods that each take one string, the shape a
 * message delivered by method name needs, and relays them to static Action fields that other code
 * assigns. The object survives scene loads so these handlers stay reachable. Most handlers only
 * invoke their delegate when one is set. CancelSucceeded, SetSubscribed and SyncCancelSucceeded
 * also change subscription state through SubscriptionManager, and CancelSucceeded syncs through
 * KiwiManager as well.
 */
using System;
using UnityEngine;
using Syvelix.BravaVo;
using Prime31;

public class CarrierIABManager : MonoBehaviour
{
	/// <summary>
	/// These are public static delegate fields rather than events, so any code can overwrite or
	/// clear another subscriber's handler.
	/// </summary>
	public static Action purchaseSucceededEvent;
	public static Action<string,string> subscribePinCodeCaptureTimedOutEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action restoreSucceededEvent;
	public static Action<string,string> restorePinCodeCaptureTimedOutEvent;
	public static Action<string> restoreFailedEvent;
	public static Action cancelSucceededEvent;
	public static Action<string> cancelFailedEvent;
	public static Action smsSucceededEvent;
	public static Action smsFailedEvent;
	public static Action<string> getCarrierSuccess;
	public static Action<string> getCarrierFailed;
	public static Action sendPincodeSucceessEvent;
	public static Action sendPincodeErrorEvent;
    public static Action validPinCodeEvent;
    public static Action invalidPinCodeEvent;
    public static Action subscribeInOneClickSuccessEvent;
    public static Action subscribeInOneClickPendingEvent;
    public static Action subscribeInOneClickFailEvent;

	void Awake()
	{
		// Keeps this GameObject alive through scene changes.
		DontDestroyOnLoad(this);
	}

	public void CancelSucceeded(string empty)
	{
        // The sync and the switch to unsubscribed happen only when a listener is set; with no
        // listener, a successful cancel changes no local state.
        if (cancelSucceededEvent != null)
        {
        	KiwiManager.Instance.SyncSubscriptions();
            SubscriptionManager.Instance.SetUnsubscribed();
			cancelSucceededEvent.fire();
        }
	}

	public void CancelFailed(string error)
	{
        if (cancelFailedEvent != null)
        {
			cancelFailedEvent.fire(error);
        }
	}

	public void GetCarrierSuccess(string carrierId)
	{
		if (getCarrierSuccess != null)
		{
			getCarrierSuccess.fire (carrierId);
		}
	}

	public void GetCarrierFailed(string error)
	{
		if (getCarrierFailed != null) 
		{
			getCarrierFailed.fire (error);
		}
	}

	public void SendPincodeSuccess(string empty)
	{
		if(sendPincodeSucceessEvent != null)
		{
			// Invoked directly rather than through fire, like the other parameterless handlers
			// below.
			sendPincodeSucceessEvent();
		}
	}

	public void SendPincodeError(string empty)
	{
		if(sendPincodeErrorEvent != null)
		{
			sendPincodeErrorEvent();
		}
	}

	public void SetSubscribed(string subscribed)
	{
		// Convert.ToBoolean accepts "true" or "false" in any letter case; any other text throws
		// FormatException, and null gives false.
		SubscriptionManager.Instance.SetSubscribed(Convert.ToBoolean(subscribed), false);
	}

	public void SubscribeSucceeded(string empty)
	{
        if (purchaseSucceededEvent != null)
        {
			purchaseSucceededEvent.fire();
        }
	}

    public void SubscribePinCodeCaptureTimedOut(string json)
    {
		if(subscribePinCodeCaptureTimedOutEvent != null)
		{
            string ddd = string.Empty;
            string number = string.Empty;

            // If FromJson returns null, the event still fires with an empty ddd and number.
            PhoneData phoneData = PhoneData.FromJson(json);

            if (phoneData != null) {
                ddd = phoneData.ddd;
                number = phoneData.number;
            }

            subscribePinCodeCaptureTimedOutEvent(ddd, number);
		}
    }
	
	public void SubscribeFailed(string error)
	{
        if (purchaseFailedEvent != null)
        {
			purchaseFailedEvent.fire(error);
        }
	}

	public void RestoreSucceeded(string empty)
	{
		if (restoreSucceededEvent != null)
		{
			restoreSucceededEvent.fire();
		}
	}

	public void RestorePinCodeCaptureTimedOut(string json)
	{
		if(restorePinCodeCaptureTimedOutEvent != null)
		{
            string ddd = string.Empty;
            string number = string.Empty;
			
            PhoneData phoneData = PhoneData.FromJson(json);
			
            if (phoneData != null) {
                ddd = phoneData.ddd;
                number = phoneData.number;
            }
			
            restorePinCodeCaptureTimedOutEvent(ddd, number);
		}
	}
	
	public void RestoreFailed(string error)
	{
		if (restoreFailedEvent != null)
		{
			restoreFailedEvent.fire(error);
		}
	}

    public void SubscribeInOneClickSuccess(string empty)
    {
        if(subscribeInOneClickSuccessEvent != null)
        {
            subscribeInOneClickSuccessEvent();
        }
    }

    public void SubscribeInOneClickPending(string empty)
    {
        if (subscribeInOneClickPendingEvent != null)
        {
            subscribeInOneClickPendingEvent();
        }
    }

    public void SubscribeInOneClickFail(string empty)
    {
        if (subscribeInOneClickFailEvent != null)
        {
            subscribeInOneClickFailEvent();
        }
    }

	public void SmsSucceededEvent(string empty)
	{
		if(smsSucceededEvent != null)
		{
			smsSucceededEvent();
		}
	}

	public void SmsFailedEvent(string empty)
	{
		if(smsFailedEvent != null)
		{
			smsFailedEvent();
		}
	}

	public void SyncCancelSucceeded(string empty)
	{
		// Unsubscribes only when outside the free period, and fires no event either way.
		if(!SubscriptionManager.IsWithinFreeTime())
		{
			SubscriptionManager.Instance.SetUnsubscribed();
		}
	}

    /// <summary>
    /// The string argument is ignored; only the listener is invoked.
    /// </summary>
    public void ValidPinCode(string error)
    {
        if (validPinCodeEvent != null)
        {
            validPinCodeEvent();
        }
    }

    public void InvalidPinCode(string error)
    {
        if (invalidPinCodeEvent != null)
        {
            invalidPinCodeEvent();
        }
    }
}
