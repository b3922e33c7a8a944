/*
 * Maps timestamps to the start of their graph interval and formats them for display, so values in
 * the same minute, hour, day, week, month or year share one key; week starts follow the current
 * culture.
 */
using System;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Utility class that has methods used in processing data using interval.
    /// </summary>
    public static class GraphIntervalUtils
    {
        public static DateTime DateTimeToIntervalDateTime(DateTime dateTime, API.Entity.GraphInterval interval)
        {
            // Each case zeroes every field finer than the interval, so 14:37:52 becomes 14:37:00
            // for MINUTE and 14:00:00 for HOUR; any other value falls back to the start of the
            // year.
            return interval switch
            {
                API.Entity.GraphInterval.MINUTE => new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                    dateTime.Hour, dateTime.Minute, 0),
                API.Entity.GraphInterval.HOUR => new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                    dateTime.Hour, 0, 0),
                API.Entity.GraphInterval.DAY => new DateTime(dateTime.Year, dateTime.Month, dateTime.Day),
                API.Entity.GraphInterval.WEEK => GetFirstDayOfWeekDate(dateTime),
                API.Entity.GraphInterval.MONTH => new DateTime(dateTime.Year, dateTime.Month, 1),
                API.Entity.GraphInterval.YEAR => new DateTime(dateTime.Year, 1, 1),
                _ => new DateTime(dateTime.Year, 1, 1),
            };
        }

        public static string DateTimeToString(DateTime dateTime, API.Entity.GraphInterval interval)
        {
            return interval switch
            {
                API.Entity.GraphInterval.MINUTE => dateTime.ToString("g"),
                API.Entity.GraphInterval.HOUR => dateTime.ToString("g"),
                API.Entity.GraphInterval.DAY => dateTime.ToString("d"),
                API.Entity.GraphInterval.WEEK => dateTime.ToString("d"),
                API.Entity.GraphInterval.MONTH => dateTime.ToString("Y"),
                API.Entity.GraphInterval.YEAR => dateTime.ToString("yyy"),
                _ => dateTime.ToString("g"),
            };
        }

        private static DateTime GetFirstDayOfWeekDate(DateTime date)
        {
            int f = (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            date = date.Date;
            // Counts the days back to the culture's first weekday; adding 7 keeps the operand
            // non-negative, since the C# remainder takes the dividend's sign. With Monday (1)
            // first and a Sunday (0) date, k = (7 - 1) % 7 = 6.
            int k = (7 + ((int)date.DayOfWeek - f)) % 7;
            return date.AddDays(-1 * k);
        }
    }
}
