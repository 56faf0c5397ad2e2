/*
 * Reports the device's time zone, clearing TimeZoneInfo's cache first so that zone changes are
 * seen; the offset includes daylight saving at the current instant.
 */
using System;

namespace LordaVel.Services
{
    public class TimeZoneService
    {
        public TimeSpan GetCurrentTimeZoneOffset() => GetCurrentTimeZoneInfo().GetUtcOffset(DateTimeOffset.UtcNow);

        public TimeZoneInfo GetCurrentTimeZoneInfo()
        {
            ClearTimeZoneCache();
            return TimeZoneInfo.Local;
        }

        public string GetCurrentTimeZoneDisplayName() => GetCurrentTimeZoneInfo().DisplayName;

        public void ClearTimeZoneCache()
        {
            TimeZoneInfo.ClearCachedData();
        }
    }
}
