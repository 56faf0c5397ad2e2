using System;
using System.Threading.Tasks;
using Android.Provider;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Microsoft.Maui.Storage;

namespace LordaVel
{
    /// <summary>
    /// Returns a device identifier, trying in order the Android ID, IMEI, MEID and hardware serial,
    /// then a GUID kept in SecureStorage.
    /// </summary>
    public class DeviceService
    {
        public async Task<string> GetDeviceIdAsync()
        {
            try
            {
                // Use the same method as DeviceInstallationService for consistency
                var androidId = Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
                if (!string.IsNullOrEmpty(androidId))
                {
                    return androidId;
                }

                // Next try the IMEI
                try
                {
                    var telephonyManager = (TelephonyManager)Android.App.Application.Context.GetSystemService(Context.TelephonyService);
                    if (telephonyManager != null)
                    {
                        // Reading this can throw when the app lacks phone-state permission or the
                        // release forbids it; the empty catch moves on to the next source.
                        var imei = telephonyManager.Imei;
                        if (!string.IsNullOrEmpty(imei))
                        {
                            return imei;
                        }
                    }
                }
                catch
                {
                }

                // Then the MEID
                try
                {
                    var telephonyManager = (TelephonyManager)Android.App.Application.Context.GetSystemService(Context.TelephonyService);
                    if (telephonyManager != null)
                    {
                        var meid = telephonyManager.Meid;
                        if (!string.IsNullOrEmpty(meid))
                        {
                            return meid;
                        }
                    }
                }
                catch
                {
                }

                // Then the hardware serial number
                try
                {
                    var serial = Build.Serial;
                    // "unknown" is what Build.Serial reports when the serial is unavailable, so it
                    // is skipped.
                    if (!string.IsNullOrEmpty(serial) && serial != "unknown")
                    {
                        return serial;
                    }
                }
                catch
                {
                }

                // Finally fall back to an identifier kept in secure storage
                return await GetOrCreatePersistentDeviceId();
            }
            catch (Exception)
            {
                // A GUID made here is new on every call, so it does not identify the device across
                // calls.
                return System.Guid.NewGuid().ToString();
            }
        }

        private async Task<string> GetOrCreatePersistentDeviceId()
        {
            try
            {
                var storedId = await SecureStorage.GetAsync("device_id");
                if (!string.IsNullOrEmpty(storedId))
                {
                    return storedId;
                }

                var newId = System.Guid.NewGuid().ToString();
                // Saved so later calls return the same value; if storage throws, the catch returns
                // an unsaved GUID that changes each time.
                await SecureStorage.SetAsync("device_id", newId);
                return newId;
            }
            catch
            {
                return System.Guid.NewGuid().ToString();
            }
        }
    }
}
