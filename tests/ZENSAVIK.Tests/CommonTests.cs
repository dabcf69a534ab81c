using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32.TaskScheduler;
using Xunit;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.WPF.Converters;

namespace ZENSAVIK.Tests
{
    public sealed class CommonTests : CultureRestoringTests
    {
        [Fact]
        public void DaysAreAbbreviatedInTheCulturesWeekOrder()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            Assert.Equal("Mon, Sun", DaysOfTheWeekConverter.Convert(DaysOfTheWeek.Sunday | DaysOfTheWeek.Monday));

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal("Sun, Mon", DaysOfTheWeekConverter.Convert(DaysOfTheWeek.Sunday | DaysOfTheWeek.Monday));
            Assert.Equal("All days", DaysOfTheWeekConverter.Convert(DaysOfTheWeek.AllDays));
        }

        [Fact]
        public void SavingOneSettingKeepsTheDefaultOfAnotherNeverSet()
        {
            new AppSettings { HideWhenMinimized = true }.Save();

            var fresh = new AppSettings();
            Assert.True(fresh.HideWhenMinimized);
            Assert.Equal("Win 7", fresh.WindowsBehavior);
        }

        [Fact]
        public void WeekStartsOnTheCulturesFirstDay()
        {
            var sunday = new DateTime(2026, 12, 13, 15, 30, 0);

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            Assert.Equal(new DateTime(2026, 12, 7), sunday.FirstDateOfWeek());
            Assert.Equal(new DateTime(2026, 12, 7), sunday.FirstDateOfWeek().GetWeekDate(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2026, 12, 13), sunday.FirstDateOfWeek().GetWeekDate(DayOfWeek.Sunday));

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal(new DateTime(2026, 12, 13), sunday.FirstDateOfWeek());
        }

        [Fact]
        public void DayAndTimeConversions()
        {
            var time = new DateTime(2026, 12, 9, 9, 44, 20);

            Assert.Equal(DaysOfTheWeek.Wednesday, time.ToDaysOfTheWeek());
            Assert.Equal(DaysOfTheWeek.Saturday, DateTimeExtensions.ToDaysOfTheWeek(DayOfWeek.Saturday));
            Assert.Equal(new DateTime(2026, 12, 9, 9, 30, 20), time.ToQuarterMinutes());
            Assert.Equal(new DateTime(2026, 1, 2, 9, 44, 20), time.ChangeDate(new DateTime(2026, 1, 2, 23, 0, 0)));
            Assert.Equal(new DateTime(2026, 12, 9, 18, 5, 0), time.ChangeTime(18, 5));
        }

        [Fact]
        public void CultureRules()
        {
            Assert.False(new CultureInfo("en-US").Is24Hour());
            Assert.True(new CultureInfo("de-DE").Is24Hour());

            Assert.Equal("de-DE", CultureUtils.SetCulture("de").Name);
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal(CultureInfo.InstalledUICulture, CultureUtils.SetCulture("N/A"));

            Assert.Equal("Monday", "monday".Capitalize());
        }
    }
}
