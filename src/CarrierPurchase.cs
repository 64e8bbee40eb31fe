/*
 * Builds a read-only record of one carrier subscription purchase from a dictionary of parsed JSON
 * values, copying only the keys that are present; fromList maps a list of such dictionaries. A
 * missing key leaves its property at the default: null for strings, 0 for price, and Active for
 * purchaseState because it is the first enum value.
 */
using System.Collections.Generic;

public class CarrierPurchase
{
    public enum CarrierPurchaseState
    {
        Active
        ,WaitingRenew
    }

	public CarrierPurchase (Dictionary<string,object> dict)
	{
		if(dict.ContainsKey("activedDate"))
		{
			// Calling ToString on the value means a key present with a null value throws
			// NullReferenceException.
			this.activedDate = dict["activedDate"].ToString();
		}

		if(dict.ContainsKey("expirationDate"))
		{
			this.expirationDate = dict["expirationDate"].ToString();
		}

		if(dict.ContainsKey("externalProductId"))
		{
			this.externalProductId = dict["externalProductId"].ToString();
		}

		if(dict.ContainsKey("externalTransactionId"))
		{
			this.externalTransactionId = dict["externalTransactionId"].ToString();
		}

        if (dict.ContainsKey("currency"))
        {
            // Uses "as string" rather than ToString, so a non-string value leaves currency null
            // instead of being converted.
            this.currency = dict["currency"] as string;
        }
		
        if (dict.ContainsKey("price"))
        {
            // Goes through text: a value of 1990 parses to 1990, but a fractional value such as
            // 19.9 becomes "19.9" and throws FormatException.
            this.price = int.Parse(dict["price"].ToString());
        }

        if(dict.ContainsKey("subscriptionStatus")) 
        {
            string subscriptionStatus = dict["subscriptionStatus"].ToString();
            
            // The comparison is exact and case-sensitive, so "active" or any other status maps to
            // WaitingRenew.
            if(subscriptionStatus == "ACTIVE")
            {
                this.purchaseState = CarrierPurchaseState.Active;
            }
            else 
            {
                this.purchaseState = CarrierPurchaseState.WaitingRenew;
            }
        }
	}

    public string activedDate { get; private set; }
    public string expirationDate { get; private set; }
    public string externalProductId { get; private set; }
    public string externalTransactionId { get; private set; }
    public string currency { get; private set; }
    public int price { get; private set; }
    public CarrierPurchaseState purchaseState { get; private set; }

    public static List<CarrierPurchase> fromList(List<object> items)
    {
        List<CarrierPurchase> carrierPurchases = new List<CarrierPurchase>();
        
        // Each item is cast to a string-to-object dictionary; any other item type throws
        // InvalidCastException, and a null item throws in the constructor.
        foreach (Dictionary<string, object> dict in items)
        {
            CarrierPurchase carrierPurchase = new CarrierPurchase(dict);
            carrierPurchases.Add(carrierPurchase);
        }
        
        return carrierPurchases;
    }

	public override string ToString ()
	{
		return string.Format ("<CarrierPurchase> activedDate: {0}, expirationDate: {1}, " +
                              "externalProductId: {2}, externalTransactionId: {3}, purchaseState: {4}, " +
                              "price: {5}, currency: {6}", activedDate,
                              expirationDate,
				              externalProductId,
				              externalTransactionId,
                              purchaseState,
                              price,
                              currency
                              );
	}
	
}
