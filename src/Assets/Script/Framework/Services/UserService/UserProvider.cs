/*
 * Gives the player a lasting user ID and an advertising ID. Start reads the ID from the locator's
 * DB and builds and saves a new one only when nothing was stored, so later runs reuse it.
 * GetUserID returns null until Start has run. GetIDFA always takes the Android path.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Assets.Script.Framework.Services.UserService
{
    public class UserProvider : Provider, User
    {
        private const string USERSERVICE_USERID_KEY = "userService_UserId";

        private string userId;

        public UserProvider()
        {
        }

        public void Start()
        {
            userId = Locator.GetDB().GetString(USERSERVICE_USERID_KEY, string.Empty);

            // An empty string is the default passed to GetString, so it doubles as the marker for
            // no stored ID.
            if (userId == string.Empty)
            {
                userId = GenerateUserId();
                Locator.GetDB().SetString(USERSERVICE_USERID_KEY, userId);
            }
        }

        public void Destroy()
        {
        }

        public string GetUserID()
        {
            return userId;
        }

        public string GetIDFA()
        {
            return GetAndroidIDFA();
        }

        private String GetiOSIDFA()
        {
            return String.Empty;
        }

        private String GetAndroidIDFA()
        {
            try
            {
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                String advertisingId = adInfo.Call<String>("getId").ToString();
                bool isLimitAddTrackingEnabled = adInfo.Call<bool>("isLimitAdTrackingEnabled");
                // The ID is returned only when the user has not limited ad tracking. Otherwise,
                // and when any of the Java calls throws, the result is an empty string.
                if (!isLimitAddTrackingEnabled)
                {
                    return advertisingId;
                }
            }
            catch (Exception)
            {
                return String.Empty;
            }

            return String.Empty;
        }

        private String GenerateUserId()
        {
            var uniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
            if (uniqueIdentifier == null || uniqueIdentifier == String.Empty)
            {
                // A fresh GUID stands in when the device reports no identifier, so a new ID can
                // still be built, but it is not tied to the device.
                uniqueIdentifier = Guid.NewGuid().ToString();
            }

            return MD5Tool.CalculateMD5Hash(uniqueIdentifier);
        }
    }
}
