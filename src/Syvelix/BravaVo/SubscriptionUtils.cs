/*
 * Keeps one static record of where a subscription flow started, with optional extra text, and
 * renders it as a label string. All callers share this state.
 */
using System;

namespace Syvelix.BravaVo
{
    public class SubscriptionUtils
    {
        // Enum de Origins de Assinatura
        public enum OriginType
        {
            Settings,
            Wagon,
            Puzzles,
            ShopCart,
            Unknown,
            BR3
        }

        /// <summary>
        /// Until SetOrigin or ResetOrigin runs, this holds the enum default, Settings, not Unknown.
        /// </summary>
        public static OriginType Origin { get; private set; }

        public static string OriginAditionalParams { get; private set; }

        // Constructor
        private SubscriptionUtils()
        { }

        public static void SetOrigin(OriginType originType, String aditionalParams = "")
        {
            Origin = originType;
            // A null argument is stored as is; the concatenation in GetStringOrigin treats it as
            // empty.
            OriginAditionalParams = aditionalParams;
        }

        public static void ResetOrigin()
        {
            Origin = OriginType.Unknown;
            OriginAditionalParams = String.Empty;
        }

        public static String GetStringOrigin()
        {
            String origin = String.Empty;

            switch (SubscriptionUtils.Origin)
            {
                case SubscriptionUtils.OriginType.Settings:
                    origin = "Configurações";
                    break;
                case SubscriptionUtils.OriginType.Wagon:
                    origin = "Wagon - ";
                    break;
                case SubscriptionUtils.OriginType.Puzzles:
                    origin = "Puzzles";
                    break;
                case SubscriptionUtils.OriginType.Unknown:
                    origin = "Desconhecido";
                    break;
            }

            // Example: SetOrigin(Wagon, "3") gives "Wagon - 3". ShopCart and BR3 have no case, so
            // they yield only the extra params.
            origin += OriginAditionalParams;

            return origin;
        }
    }
}
