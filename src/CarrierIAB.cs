/*
 * Wraps an Android Java plugin for carrier billing (subscribe, restore, cancel, PIN-code, SMS and
 * carrier lookup) behind static methods that return at once off Android. The plugin object is
 * fetched once by the static field initializer, and each call is guarded against it being null.
 * SubscribeSubmit, SendPincode and RestoreSubscriptionSubmit save ddd, phone and carrier id in
 * PlayerPrefs before calling the plugin, so Cancel can later rebuild the same phone JSON without
 * arguments. Phone data reaches the plugin as a JSON string built by getJsonFromPhoneData. All
 * methods return void, so no outcome is reported back through this class.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CarrierIAB
{
    /// <summary>
    /// PlayerPrefs keys written by the three submit methods and read back by Cancel; renaming one
    /// leaves values saved under the old name unread.
    /// </summary>
    private const string DDD_PLAYER_PREFS_KEY = "carrier.ddd";
    private const string PHONE_PLAYER_PREFS_KEY = "carrier.phone";
    private const string CARRIER_PLAYER_PREFS_KEY = "carrier.id";
    /// <summary>
    /// Off Android this stays null. On Android it holds the object returned by the plugin class's
    /// static "instance" method, fetched on first use of this class.
    /// </summary>
    private static AndroidJavaObject _plugin = Application.platform == RuntimePlatform.Android ? new AndroidJavaClass("com.syvelix.bravavo.CarrierIABPlugin").CallStatic<AndroidJavaObject>("instance") : null;

    public static void ResolvePendingSubscription()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if (_plugin != null)
        {
            _plugin.Call("resolvePendingSubscription");
        }
    }

    public static void SubscribeSubmit(string ddd, string phone, string carrierId, string sku, bool tryInterceptSms)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        Debug.Log("SubscribeSubmit | DDD: " + ddd + ", PHONE: " + phone + 
		          ", CARRIER_ID: " + carrierId + ", SKU: " + sku + 
		          ", TRY_INTERCEPT_SMS: " + tryInterceptSms);

        // Saved before the plugin call so that a later Cancel, even after a restart, sends the
        // same phone data; Save writes the prefs to disk immediately.
        PlayerPrefs.SetString(DDD_PLAYER_PREFS_KEY, ddd);
        PlayerPrefs.SetString(PHONE_PLAYER_PREFS_KEY, phone);
        PlayerPrefs.SetString(CARRIER_PLAYER_PREFS_KEY, carrierId);
        PlayerPrefs.Save();

        // Country code is passed empty, so the JSON leaves out the countryCode key.
        string json = getJsonFromPhoneData(string.Empty, ddd, phone, carrierId);

        Debug.Log("SubscribeSubmit | JSON: " + json);

        if (_plugin != null)
        {
            _plugin.Call("subscribe", json, sku, tryInterceptSms);
        }
    }

    public static void SubscribeInOneClick(string sku)
    {

        if (Application.platform != RuntimePlatform.Android)
        {
            Debug.Log("Flow available only to Android devices.");
            return;
        }
        if (_plugin != null)
        {
            _plugin.Call("subscribeInOneClick", sku);
        }
    }

    public static void SendPincode(string ddd, string phone, string carrierId, string sku)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        Debug.Log("SendPincode | DDD: " + ddd + ", PHONE: " + phone + 
		          ", CARRIER_ID: " + carrierId + ", SKU: " + sku);
        PlayerPrefs.SetString(DDD_PLAYER_PREFS_KEY, ddd);
        PlayerPrefs.SetString(PHONE_PLAYER_PREFS_KEY, phone);
        PlayerPrefs.SetString(CARRIER_PLAYER_PREFS_KEY, carrierId);
        PlayerPrefs.Save();

        string json = getJsonFromPhoneData(string.Empty, ddd, phone, carrierId);

        if (_plugin != null)
        {
            _plugin.Call("sendPincode", json, sku);
        }
    }

    public static void Cancel()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // GetString returns an empty string for a key never set; with no saved phone,
        // getJsonFromPhoneData returns empty and the plugin receives "" as its json.
        string ddd = PlayerPrefs.GetString(DDD_PLAYER_PREFS_KEY);
        string phone = PlayerPrefs.GetString(PHONE_PLAYER_PREFS_KEY);
        string carrierId = PlayerPrefs.GetString(CARRIER_PLAYER_PREFS_KEY);
        string json = getJsonFromPhoneData(string.Empty, ddd, phone, carrierId);

        if (_plugin != null)
        {
            _plugin.Call("cancel", json);
        }
    }

    public static void RestoreSubscriptionSubmit(string ddd, string phone, string carrierId, string sku, bool tryInterceptSms)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        Debug.Log("RestoreSubscriptionSubmit | DDD: " + ddd + ", PHONE: " + phone + 
                  ", CARRIER_ID: " + carrierId + ", SKU: " + sku + 
                  ", TRY_INTERCEPT_SMS: " + tryInterceptSms);

        PlayerPrefs.SetString(DDD_PLAYER_PREFS_KEY, ddd);
        PlayerPrefs.SetString(PHONE_PLAYER_PREFS_KEY, phone);
        PlayerPrefs.SetString(CARRIER_PLAYER_PREFS_KEY, carrierId);
        PlayerPrefs.Save();

        string json = getJsonFromPhoneData(string.Empty, ddd, phone, carrierId);

        Debug.Log("RestoreSubscriptionSubmit | JSON: " + json);

        if (_plugin != null)
        {
            _plugin.Call("restoreSubscription", json, sku, tryInterceptSms);
        }
    }

    /// <summary>
    /// Unlike the other submit paths, this one does not save the phone data, so a later Cancel
    /// still uses whatever the last SubscribeSubmit, SendPincode or RestoreSubscriptionSubmit
    /// stored.
    /// </summary>
    public static void PartnerRestoreSubscription(string countryCode, string ddd, string phone, string carrierId, string sku)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        Debug.Log("PartnerRestoreSubscription | DDD: " + ddd + ", PHONE: " + phone +
                  ", CARRIER_ID: " + carrierId + ", SKU: " + sku);

        // The country code is passed through and appears in the JSON only when it is non-empty.
        string json = getJsonFromPhoneData(countryCode, ddd, phone, carrierId);

        Debug.Log("PartnerRestoreSubscription | JSON: " + json);

        if (_plugin != null)
        {
            _plugin.Call("partnerRestoreSubscription", json, sku);
        }
    }

    public static void SubscribeSubmitPinCode(string pinCode)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if (_plugin != null)
        {
            _plugin.Call("subscribeSubmitPinCode", pinCode);
        }
    }

    public static void RestoreSubmitPinCode(string pinCode)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if (_plugin != null)
        {
            _plugin.Call("restoreSubmitPinCode", pinCode);
        }
    }

    /// <summary>
    /// Example: ("", "11", "912345678", "7") gives an object with ddd "11", number "912345678" and
    /// carrierId "7" and no countryCode; a null ddd or carrierId is serialized as null.
    /// </summary>
    private static string getJsonFromPhoneData(string countryCode, string ddd, string phone, string carrierId)
    {
        // An empty or null phone yields an empty string rather than JSON with blank fields.
        if (string.IsNullOrEmpty(phone))
        {
            return string.Empty;
        }

        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (!string.IsNullOrEmpty(countryCode))
        {
            dict["countryCode"] = countryCode;
        }

        dict["ddd"] = ddd;
        dict["number"] = phone;
        dict["carrierId"] = carrierId;

        String returnStr = MiniJSON.Json.Serialize(dict);

        return returnStr;

    }


    public static void SendSMS(string sku)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if(_plugin != null)
        {
            _plugin.Call("sendSMS", sku);
        }
    }

    public static void GetCarrierId(string msisdn)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if (_plugin != null)
        {
            _plugin.Call("getAsyncCarrierId", msisdn);
        }
    }

    public static void SetLocationCode()
    {
        // There is no platform check here; off Android _plugin is null, so the call is skipped.
        if (_plugin != null)
        {
            // Sends the location code of the current content location held by LocationProvider.
            _plugin.Call("setLocationCode", LocationProvider.Instance.CurrentContentLocation.LocationCode);
        }
    }
}
