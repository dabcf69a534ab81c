using System;
using System.Threading;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Sentinel date meaning that no value has been set yet.
        /// </summary>
        public static readonly DateTime NotInitialized = new DateTime(1971, 01, 1);

        /// <summary>
        /// Gets the first week day following by culture info.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>First week day.</returns>
        public static DateTime FirstDateOfWeek(this DateTime dateTime)
        {
            DayOfWeek firstDay = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            return StartOfWeek(dateTime, firstDay);
        }

        /// <summary>
        /// Calculating the start of the week of given date.
        /// </summary>
        /// <param name="dt">DateTime to evaluate.</param>
        /// <param name="startOfWeek">The day of week we like to designate as first day of the week.</param>
        /// <returns>First date of the week.</returns>
        private static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // DayOfWeek values run from Sunday 0 to Saturday 6, so the difference lies between -6
            // and 6. Adding 7 to a negative difference gives the days since the week start. With a
            // Monday start, a Sunday gives 0 - 1 = -1, then 6 days back.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }

            // .Date drops the time, so the result is always midnight.
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Get the date corresponding to the given week day.
        /// </summary>
        /// <param name="startOfWeek">Date of the start of the week.</param>
        /// <param name="dayOfWeek">Day of week.</param>
        /// <returns>Date of the specified day corresponding to the starting week.</returns>
        public static DateTime GetWeekDate(this DateTime startOfWeek, DayOfWeek dayOfWeek)
        {
            // The offset counts the days from startOfWeek's own weekday, so with a Monday start
            // Monday gives 0 and Sunday gives 6.
            int diff = dayOfWeek - startOfWeek.DayOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }

            return startOfWeek.AddDays(diff);
        }

        /// <summary>
        /// Change only the date of the given DateTime.
        /// </summary>
        /// <param name="this">DateTime time to change.</param>
        /// <param name="date">New date to set.</param>
        /// <returns>Updated datetime object.</returns>
        public static DateTime ChangeDate(this DateTime @this, DateTime date)
        {
            // Milliseconds are not carried over, and the result has DateTimeKind.Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, @this.Hour, @this.Minute, @this.Second);
        }

        /// <summary>
        /// Change only the time of the given DateTime.
        /// </summary>
        /// <param name="this">DateTime time to change.</param>
        /// <param name="time">New time to set.</param>
        /// <returns>Updated datetime object.</returns>
        public static DateTime ChangeTime(this DateTime @this, DateTime time)
        {
            return ChangeTime(@this, time.Hour, time.Minute, time.Second);
        }

        /// <summary>
        /// Change only the time of the given DateTime.
        /// </summary>
        /// <param name="this">DateTime time to change.</param>
        /// <param name="hour">New hour to set.</param>
        /// <param name="minute">New minute to set.</param>
        /// <param name="second">New second to set.</param>
        /// <returns>Updated datetime object.</returns>
        public static DateTime ChangeTime(this DateTime @this, int hour, int minute, int second)
        {
            // An out-of-range hour, minute or second throws ArgumentOutOfRangeException.
            return new DateTime(@this.Year, @this.Month, @this.Day, hour, minute, second);
        }

        /// <summary>
        /// Change only the time of the given DateTime.
        /// </summary>
        /// <param name="this">DateTime time to change.</param>
        /// <param name="hour">New hour to set.</param>
        /// <param name="minute">New minute to set.</param>
        /// <returns>Updated datetime object.</returns>
        public static DateTime ChangeTime(this DateTime @this, int hour, int minute)
        {
            return ChangeTime(@this, hour, minute, 0);
        }

        /// <summary>
        /// Convert current day to DaysOfTheWeek.
        /// </summary>
        /// <param name="day">Day of week.</param>
        /// <returns>Microsoft TaskScheduler DaysOfTheWeek enum.</returns>
        public static DaysOfTheWeek ToDaysOfTheWeek(this DateTime day)
        {
            return ToDaysOfTheWeek(day.DayOfWeek);
        }

        /// <summary>
        /// Convert DayOfWeek to DaysOfTheWeek.
        /// </summary>
        /// <param name="day">Day of week.</param>
        /// <returns>Microsoft TaskScheduler DaysOfTheWeek enum.</returns>
        public static DaysOfTheWeek ToDaysOfTheWeek(DayOfWeek day)
        {
            // One bit per day, starting at Sunday: Sunday 0 gives 1, Wednesday 3 gives 8, Saturday
            // 6 gives 64.
            return (DaysOfTheWeek)(1 << (int)day);
        }

        /// <summary>
        /// Round the time to quarters of an hour.
        /// </summary>
        /// <param name="this">DateTime to round.</param>
        /// <returns>The same date and hour but rounded minutes to quarters.</returns>
        public static DateTime ToQuarterMinutes(this DateTime @this)
        {
            // Integer division truncates, so minutes always round down: 44 becomes 30 and 59
            // becomes 45. Seconds are kept.
            int quarter = @this.Minute / 15;

            return ChangeTime(@this, @this.Hour, quarter * 15, @this.Second);
        }
    }
}
