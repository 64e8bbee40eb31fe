/*
 * Builds subscription-banner event parameters: the template name lowercased, with "blue" renamed
 * "native", plus a purchase type taken from AnalyticsManager's flow flags.
 */
using System;
using System.Collections.Generic;

public class KiwiAnalyticsTool
{
    public static Dictionary<string, string> BuildShowSubscriptionBannerEvent(string colorTemplate, bool isOnlineChar = false)
    {
		// Carrier flow without opt-in gives "carrier", carrier flow with opt-in gives "optin", and
		// any other flow gives "google".
		var purchaseType = AnalyticsManager.Instance.IsCarrierFlow ? (!AnalyticsManager.Instance.HasOptin ? "carrier" : "optin") : "google";

        var bannerParameters = new Dictionary<string, string>();

		colorTemplate = colorTemplate.ToLower();

        if (colorTemplate.Equals("blue"))
        {
            colorTemplate = "native";
        }

        bannerParameters.Add("popup_template", colorTemplate);

		bannerParameters.Add("purchase_type", purchaseType);

        return bannerParameters;
    }

}
