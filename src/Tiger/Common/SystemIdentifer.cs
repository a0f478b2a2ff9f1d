/*
 * Fills three static strings through Android Java calls and Unity's advertising-ID request: the
 * Android ID from secure settings, the advertising ID and the default locale's country code. The
 * Android ID is read at once. The coroutine then waits for the advertising-ID callback before it
 * reads the country. Callers must run the coroutine to completion before reading the fields.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.Common
{
    public class SystemIdentifer
    {
        public static string ANDROID_ID;
        public static string ADID;
        public static string COUNTRY_CODE;
        public static IEnumerator GetIdentifer()
        {
            AndroidJavaClass clsUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = clsUnity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass clsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
            ANDROID_ID = clsSecure.CallStatic<string>("getString", objResolver, "android_id");
            
            bool end = false;
            // RequestAdvertisingIdentifierAsync returns false where the request is not supported.
            // end is then set here so the wait below finishes.
            if (!Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
            {
                Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                
                ADID = advertisingId;
                end = true;
            }))
            {
                end = true;
            }

            // The country code is read only after the advertising ID callback, or at once where the
            // request is not supported, in which case ADID is left unset (null).
            yield return new WaitUntil(() => end);

            AndroidJavaClass classLocale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject objLocale = classLocale.CallStatic<AndroidJavaObject>("getDefault");
            COUNTRY_CODE = objLocale.Call<string>("getCountry");
        }
    }
}
