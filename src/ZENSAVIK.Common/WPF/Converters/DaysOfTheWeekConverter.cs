using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32.TaskScheduler;
using ZENSAVIK.Common.Resources.Strings;

namespace ZENSAVIK.Common.WPF.Converters
{
    public static class DaysOfTheWeekConverter
    {
        /// <summary>
        /// The AllDays text for AllDays, else the abbreviated names of the days, in the culture's
        /// week order: Monday|Sunday gives "Mon, Sun" where weeks start on Monday.
        /// </summary>
        public static string Convert(DaysOfTheWeek days)
        {
            if (days == DaysOfTheWeek.AllDays)
            {
                return Text.AllDays;
            }

            var format = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
            var names = new List<string>();
            for (int i = 0; i < 7; i++)
            {
                int day = ((int)format.FirstDayOfWeek + i) % 7;
                if (((int)days & (1 << day)) != 0)
                {
                    names.Add(format.AbbreviatedDayNames[day]);
                }
            }

            return string.Join(", ", names);
        }
    }
}
