/*
 * KiwiSubscription is a subscription record built from a dictionary of parsed JSON. Its setters
 * are private, so the fields are fixed once the constructor has read them through DictionaryUtils.
 * fromList turns a list of such dictionaries into records, and ToString formats every field on one
 * line for logs.
 */
using System.Collections.Generic;

public class KiwiSubscription
{
	public long id { get; private set; }
	public string sku { get; private set; }
	public string externalTransactionId { get; private set; }
	public int price { get; private set; }
	public string currencyCode { get; private set; }
	public bool createdAsTrial { get; private set; }
	public int trialDurationInDays { get; private set; }
	public long activatedAt { get; private set; }
	public long expiresAt { get; private set; }
	
	public KiwiSubscription(Dictionary<string, object> dict)
	{
		id = DictionaryUtils.GetLong(dict, "id");
		sku = DictionaryUtils.GetString(dict, "sku");
		externalTransactionId = DictionaryUtils.GetString(dict, "externalTransactionId");
		// The price is read as a long and cast to int. In C#'s default unchecked context, a value
		// above int.MaxValue wraps around instead of throwing.
		price = (int)DictionaryUtils.GetLong(dict, "price");
		currencyCode = DictionaryUtils.GetString(dict, "currencyCode");
		// Only this getter is given an explicit default, false when the key is absent.
		createdAsTrial = DictionaryUtils.GetBool(dict, "createdAsTrial", false);
		trialDurationInDays = (int)DictionaryUtils.GetLong(dict, "trialDurationInDays");
		activatedAt = DictionaryUtils.GetLong(dict, "activatedAt");
		expiresAt = DictionaryUtils.GetLong(dict, "expiresAt");
	}

	public static List<KiwiSubscription> fromList( List<object> items )
	{
		List<KiwiSubscription> result = new List<KiwiSubscription>();
		// The typed foreach casts each element, so an element that is not a Dictionary<string,
		// object> throws InvalidCastException.
		foreach( Dictionary<string,object> item in items ) 
		{
			result.Add( new KiwiSubscription( item ) );
		}
		return result;
	}
	
	public override string ToString ()
	{
		return string.Format ("id: {0}, sku: {1}, externalTransactionId: {2}, price: {3}, currencyCode: {4}, createdAsTrial: {5}, trialDurationInDays: {6}, activatedAt: {7}, expiresAt: {8}",
		                      id, sku, externalTransactionId, price, currencyCode, createdAsTrial, trialDurationInDays, activatedAt, expiresAt);
	}
}
