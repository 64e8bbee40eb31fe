/*
 * Static queries answered by calling Java methods of the same names on the current Android
 * activity. Each method fetches UnityPlayer's currentActivity through JNI, makes one call with the
 * expected return type and disposes both Java references when its block ends. They work only where
 * the running activity defines the named methods, and every result comes from that Java side.
 */
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class PlatformUtils
    {
        // Constructor
        private PlatformUtils()
        {
        }

        /// <summary>
        /// Each call crosses into Java afresh; nothing is cached, so repeated calls repeat the JNI
        /// lookups.
        /// </summary>
        public static bool IsConnected()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // A using declaration releases the activity reference when the enclosing block
                // ends, before the class reference is released.
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return currentActivityObject.Call<bool>("isConnected");
            }
        }

        public static bool IsConnectedViaWifi()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return currentActivityObject.Call<bool>("isConnectedViaWifi");
            }
        }

        public static bool IsConnectedVia3G()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return currentActivityObject.Call<bool>("isConnectedVia3G");
            }
        }

        public static bool HasSufficientMemory(int percent, int megabytes)
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                // Both ints are passed to Java unchanged as the call's arguments, and the answer
                // is decided on the Java side.
                return currentActivityObject.Call<bool>("hasSufficientMemory", percent, megabytes);
            }
        }

        public static float GetFreeMBSpace()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                long freeSpace = currentActivityObject.Call<long>("getFreeSpace");
                const float kilo = 1024;
                const float mega = kilo * kilo;
                // Divides by 1024 × 1024: 524288000 gives 500.0, and any value below 1048576 gives
                // a fraction under 1.
                float mbsize = freeSpace / mega;
                return mbsize;
            }
        }

        public static string GetMsisdn()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                // Returns whatever string the activity gives, with no checks here.
                return currentActivityObject.Call<string>("getMsisdn");
            }
        }

        public static bool ShowPopupOnNextOpen()
        {
            return false;
        }

        public static bool HasSimcard()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return currentActivityObject.Call<bool>("hasSimcard");
            }
        }

        public static int GetVersionCode()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return currentActivityObject.Call<int>("getVersionCode");
            }
        }

        public static bool HasSNISupport()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return currentActivityObject.Call<bool>("hasSNISupport");
            }
        }
    }
}
