// Replacement for the Prime31 Android billing plugin's C# helpers: GooglePurchase (read from the
// plugin's JSON), null-safe ActionExtensions.fire, JsonExtensions (via MiniJSON), Utils.logObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		// Google Play's purchase states.
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public GooglePurchaseState purchaseState;

		public GooglePurchase(Dictionary<string, object> dict)
		{
			object state;
			if (dict != null && dict.TryGetValue("purchaseState", out state) && state != null)
				purchaseState = (GooglePurchaseState)Convert.ToInt32(state);
		}

		public static List<GooglePurchase> fromList(List<object> items)
		{
			List<GooglePurchase> purchases = new List<GooglePurchase>();
			if (items != null)
				foreach (object item in items) purchases.Add(new GooglePurchase(item as Dictionary<string, object>));
			return purchases;
		}

		public override string ToString()
		{
			return "GooglePurchase(purchaseState: " + purchaseState + ")";
		}
	}

	public static class ActionExtensions
	{
		public static void fire(this Action action)
		{
			if (action != null) action();
		}

		public static void fire<T>(this Action<T> action, T arg)
		{
			if (action != null) action(arg);
		}
	}

	public static class JsonExtensions
	{
		// Null when the text is not a JSON object.
		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			return MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(MiniJSON.Json.Serialize(obj));
		}
	}
}
