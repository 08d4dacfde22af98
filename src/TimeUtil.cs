using System;

// Times of the map database: timestamps and days.
public class TimeUtil
{
    // Seconds since 1970-01-01 UTC
    public static int getTimeStamp()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    // The UTC day of a timestamp as yyyymmdd
    public static int getYearMonthDay(int timestamp)
    {
        DateTime day = DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        return day.Year * 10000 + day.Month * 100 + day.Day;
    }
}
