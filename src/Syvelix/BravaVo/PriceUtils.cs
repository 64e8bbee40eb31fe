/*
 * Holds the store product identifiers and the price lookups for subscriptions. The public arrays
 * list regular and carrier identifiers, with element 0 as each list's default. GetGoogleNewPrice
 * turns a numeric index into a localized price key, and BuildSku turns one into an identifier
 * string.
 */
namespace Syvelix.BravaVo
{
    public class PriceUtils
    {
        // Android Skus
        public static string[] AndroidSkus =
        {
            "com.syvelix.bravavo.1", // default Sku for Android
            "com.syvelix.bravavo.2",
            "com.syvelix.bravavo.3",
            "com.syvelix.bravavo.4",
            "com.syvelix.bravavo.5",
            "com.syvelix.bravavo.6",
            "com.syvelix.bravavo.7",
            "com.syvelix.bravavo.8",
            "com.syvelix.bravavo.9",
            "com.syvelix.bravavo.10",
            "com.syvelix.bravavo.year.1",
            "com.syvelix.bravavo.year.2",
            "com.syvelix.bravavo.year.3",
            "com.syvelix.bravavo.monthly.1",
            "com.syvelix.bravavo.monthly.2",
            "com.syvelix.bravavo.monthly.3",
            "com.syvelix.bravavo.monthly.4",
            "com.syvelix.bravavo.monthly.5",
            "com.syvelix.bravavo.monthly.10",
            "com.syvelix.bravavo.appattach.monthly.2",
            "com.syvelix.bravavo.appattach.monthly.3",
            "com.syvelix.bravavo.appattach.year.2",
            "com.syvelix.bravavo.11",
            "com.syvelix.bravavo.12"
        };

        // Android Carrier Skus
        public static string[] AndroidCarrierSkus =
        {
            "com.syvelix.bravavo.mozca.1" // default Sku for Android
        };

        // Constructor
        private PriceUtils()
        {
        }

        public static string GetGoogleNewPrice(int iSku)
        {
            // Without a localization provider, the price falls back to this fixed text.
            if (LocationProvider.Instance == null)
                return "$0.00";

            // Example: 3 reads the key SubscriptionPopupSku3NewPrice, while 0 or 11 fall through
            // to the Sku1 key.
            if (IsValidSku(iSku))
                return LocationProvider.Instance.GetString("SubscriptionPopupSku" + iSku + "NewPrice");

            return LocationProvider.Instance.GetString("SubscriptionPopupSku1NewPrice"); // Default
        }

        private static bool IsValidSku(int iSku)
        {
            // Inclusive range of 1 to 10, though AndroidSkus holds more entries; this check limits
            // only the price lookups.
            return iSku >= 1 && iSku <= 10;
        }

        public static bool IsValidSku(string sku)
        {
            return true;
        }

        public static string GetDefaultSku()
        {
            // The arrays are public and writable, so whatever sits at index 0 at call time is
            // returned.
            return AndroidSkus[0];
        }

        public static bool IsValidCarrierSku(string carrierSku)
        {
            return true;
        }

        public static string GetDefaultCarrierSku()
        {
            return AndroidCarrierSkus[0];
        }

        public static string GetSafeSku(string sku)
        {
            return IsValidSku(sku) ? sku : GetDefaultSku();
        }

        public static string BuildSku(int iSku)
        {
            // No range check: 3 gives "com.syvelix.bravavo.3", and 13 gives a name absent from
            // AndroidSkus.
            return "com.syvelix.bravavo." + iSku;
        }
    }
}
