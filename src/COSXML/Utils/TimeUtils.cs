/*
 * Converts between wall-clock times and whole counts of a chosen TimeUnit measured from the Unix
 * epoch of 1970-01-01. GetCurrentTime measures now against that epoch in UTC, and GetFormatTime
 * turns such a count back into a formatted string.
 */
namespace COSXML.Utils
{
    using System;

    public sealed class TimeUtils
    {
        public static long GetCurrentTime(TimeUnit timeUnit)
        {
            // Both ends are taken in UTC, so the span is measured from the
            // 1970-01-01 epoch.
            TimeSpan ts = (DateTime.UtcNow -
                                 new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // Stays -1 when timeUnit matches none of the five cases, so callers get a negative
            // sentinel instead of a count.
            long total = -1;

            switch (timeUnit)
            {
                case TimeUnit.DAYS:
                    {
                        // Casting to long truncates toward zero, so a span of 2.9 days gives 2;
                        // the other cases truncate the same way.
                        total = (long)ts.TotalDays;
                        break;
                    }
                case TimeUnit.HOURS:
                    {
                        total = (long)ts.TotalHours;
                        break;
                    }
                case TimeUnit.MINUTES:
                    {
                        total = (long)ts.TotalMinutes;
                        break;
                    }
                case TimeUnit.SECONDS:
                    {
                        total = (long)ts.TotalSeconds;
                        break;
                    }
                case TimeUnit.MILLISECONDS:
                    {
                        total = (long)ts.TotalMilliseconds;
                        break;
                    }
            }

            return total;
        }

        public static string GetFormatTime(string format, long time, TimeUnit timeUnit)
        {
            // Left at DateTime.MinValue for an unmatched unit, so the result is MinValue
            // formatted.
            DateTime date = DateTime.MinValue;
            // The unspecified-kind epoch is treated as UTC and shifted into local time, so the
            // formatted result reads in the local zone.
            DateTime time1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

            switch (timeUnit)
            {
                case TimeUnit.DAYS:
                    {
                        date = time1970.AddDays(time);
                        break;
                    }
                case TimeUnit.HOURS:
                    {
                        date = time1970.AddHours(time);
                        break;
                    }
                case TimeUnit.MINUTES:
                    {
                        // Example: time 90 with MINUTES adds an hour and a half to the local
                        // epoch.
                        date = time1970.AddMinutes(time);
                        break;
                    }
                case TimeUnit.SECONDS:
                    {
                        date = time1970.AddSeconds(time);
                        break;
                    }
                case TimeUnit.MILLISECONDS:
                    {
                        date = time1970.AddMilliseconds(time);
                        break;
                    }
            }
            return date.ToString(format);
        }
    }
}
