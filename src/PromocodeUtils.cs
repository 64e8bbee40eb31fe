/*
 * Accepts a promo code with nine characters once hyphens are removed, e.g. "ABC-DEF-GHI". Valid
 * codes go to KiwiManager with their hyphens kept; others are only logged.
 */
using System;

public class PromocodeUtils
{
    // Constructor
    public PromocodeUtils()
    { }

    public static bool IsValid(string code)
    {
        return !String.IsNullOrEmpty(code) && code.Replace("-", String.Empty).Length == 9;
    }

    public static void RedeemCode(string code)
    {
        if (PromocodeUtils.IsValid(code))
        {
            KiwiManager.Instance.ValidatePromocode(code);
        }
        else
        {
            UnityEngine.Debug.Log("Promocode: wrong code.");
        }
    }
}
