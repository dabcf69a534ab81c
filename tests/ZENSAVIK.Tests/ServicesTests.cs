using System;
using System.Linq;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using TaskSchedulerStandIn;
using Xunit;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.AsyncProxies;
using ZENSAVIK.Common.Services.Implementations;

namespace ZENSAVIK.Tests
{
    public sealed class ServicesTests
    {
        private const string PolicyKey = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate\AU";
        private readonly InMemoryTaskScheduler _scheduler = new InMemoryTaskScheduler();

        public ServicesTests()
        {
            TestEnvironment.Use();
            Registry.LocalMachine.DeleteSubKeyTree(PolicyKey, false);
        }

        [Fact]
        public void WeekIsSavedAndReadBackAsNotifierTasks()
        {
            var service = new EnergySaverService(_scheduler);
            var week = service.GetWeeklySchedule();
            EnergySaverSchedule friday = week.Single(x => x.DayOfWeek == DaysOfTheWeek.Friday);
            friday.WakeUpEnabled = true;
            friday.WakeUpTime = DateTime.Today.AddHours(7);
            friday.ShutDownEnabled = true;
            friday.ShutDownTime = DateTime.Today.AddHours(23.5);

            service.SaveWeeklySchedule(new[] { friday });

            var read = service.GetWeeklySchedule();
            Assert.Equal(7, read.Count);
            EnergySaverSchedule readFriday = read.Single(x => x.DayOfWeek == DaysOfTheWeek.Friday);
            Assert.True(readFriday.WakeUpEnabled && readFriday.ShutDownEnabled);
            Assert.Equal(new TimeSpan(7, 0, 0), readFriday.WakeUpTime.TimeOfDay);
            Assert.Equal(new TimeSpan(23, 30, 0), readFriday.ShutDownTime.TimeOfDay);
            Assert.False(read.Single(x => x.DayOfWeek == DaysOfTheWeek.Monday).WakeUpEnabled);

            var wakeUp = _scheduler.GetTask("LANLETRA Energy Saver wake up Friday");
            var sleep = _scheduler.GetTask("LANLETRA Energy Saver sleep Friday");
            Assert.EndsWith("ZENSAVIK.Notifier.exe", wakeUp.Program);
            Assert.Equal("-wakeup", wakeUp.Arguments);
            Assert.True(wakeUp.WakeToRun);
            Assert.Equal(DaysOfTheWeek.Friday, wakeUp.Days);
            Assert.Equal("-sleep", sleep.Arguments);
            Assert.False(sleep.WakeToRun);
        }

        [Fact]
        public void DefaultsAreRestored()
        {
            var service = new EnergySaverService(_scheduler);
            var week = service.GetWeeklySchedule();
            foreach (var day in week)
            {
                day.WakeUpEnabled = day.ShutDownEnabled = true;
                day.WakeUpTime = DateTime.Today.AddHours(6);
            }
            service.SaveWeeklySchedule(week);

            service.RestoreDefaults();

            Assert.All(service.GetWeeklySchedule(), day =>
            {
                Assert.False(day.WakeUpEnabled || day.ShutDownEnabled);
                Assert.Equal(new TimeSpan(8, 50, 0), day.WakeUpTime.TimeOfDay);
                Assert.Equal(new TimeSpan(18, 0, 0), day.ShutDownTime.TimeOfDay);
            });
        }

        [Fact]
        public void HealthTasksAreSavedAndReadBackWithTheirCommands()
        {
            var service = new PcHealthCenterService(_scheduler, new WindowsUpdateService());
            var tasks = service.GetTasks();
            Assert.Equal(
                Enum.GetValues(typeof(PcHealthSchedulerType)).Cast<PcHealthSchedulerType>().ToList(),
                tasks.Select(x => x.Type).ToList());

            var cookies = tasks.Single(x => x.Type == PcHealthSchedulerType.DeleteBrowserCoockies);
            cookies.IsEnabled = true;
            cookies.DayOfWeek = DaysOfTheWeek.Tuesday | DaysOfTheWeek.Thursday;
            cookies.TimeOfDay = DateTime.Today.AddHours(13.25);
            service.SaveTask(cookies);
            var temps = tasks.Single(x => x.Type == PcHealthSchedulerType.DeleteTempFilesAndRecycleBin);
            service.SaveTask(temps);

            var read = service.GetTasks().Single(x => x.Type == PcHealthSchedulerType.DeleteBrowserCoockies);
            Assert.True(read.IsEnabled);
            Assert.Equal(DaysOfTheWeek.Tuesday | DaysOfTheWeek.Thursday, read.DayOfWeek);
            Assert.Equal(new TimeSpan(13, 15, 0), read.TimeOfDay.TimeOfDay);

            var cookieTask = _scheduler.GetTask("LANLETRA PC Health Center DeleteBrowserCoockies");
            Assert.EndsWith("ZENSAVIK.CleanupSchedulerTool.exe", cookieTask.Program);
            Assert.Equal("cookie", cookieTask.Arguments);
            Assert.Equal("tmp", _scheduler.GetTask("LANLETRA PC Health Center DeleteTempFilesAndRecycleBin").Arguments);
        }

        [Fact]
        public void WriteThroughProxyIsSeenByTheNextRead()
        {
            var proxy = new EnergySaverAsyncProxy(new EnergySaverService(_scheduler), new AsyncWorker());
            var monday = proxy.GetWeeklySchedule().Single(x => x.DayOfWeek == DaysOfTheWeek.Monday);
            monday.ShutDownEnabled = true;

            proxy.SaveWeeklySchedule(new[] { monday });
            monday.ShutDownEnabled = false;

            Assert.True(proxy.GetWeeklySchedule().Single(x => x.DayOfWeek == DaysOfTheWeek.Monday).ShutDownEnabled);
        }

        [Fact]
        public void UsbLockAndReadOnlyAreWrittenAndReadBack()
        {
            var service = new UsbBlockerService();

            service.TurnLock(true);
            service.MakeReadOnly(true);
            Assert.True(service.IsUsbBlocked);
            Assert.True(service.IsReadOnly);
            Assert.Equal(4, Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\USBSTOR").GetValue("Start"));

            service.TurnLock(false);
            service.MakeReadOnly(false);
            Assert.False(service.IsUsbBlocked);
            Assert.False(service.IsReadOnly);
        }

        [Fact]
        public void UpdateScheduleIsWrittenAndReadBackAndPolicyForbidsIt()
        {
            var service = new WindowsUpdateService();
            var task = service.GetUpdateTask();
            task.IsEnabled = true;
            task.DayOfWeek = DaysOfTheWeek.Wednesday;
            task.TimeOfDay = DateTime.Today.AddHours(5);
            service.SaveUpdateTask(task);

            var read = service.GetUpdateTask();
            Assert.True(read.IsEnabled);
            Assert.True(read.Allowed);
            Assert.Equal(DaysOfTheWeek.Wednesday, read.DayOfWeek);
            Assert.Equal(5, read.TimeOfDay.Hour);

            task.IsEnabled = false;
            task.DayOfWeek = DaysOfTheWeek.AllDays;
            service.SaveUpdateTask(task);
            Registry.LocalMachine.CreateSubKey(PolicyKey).Close();

            read = service.GetUpdateTask();
            Assert.False(read.IsEnabled);
            Assert.Equal(DaysOfTheWeek.AllDays, read.DayOfWeek);
            Assert.False(read.Allowed);
        }

        [Fact]
        public void BackupIsConfiguredWhenWindowsBackupsTaskExists()
        {
            var service = new WindowsBackupService(_scheduler);
            Assert.False(service.IsConfigured);
            Assert.Null(service.NextBackup);

            _scheduler.Now = () => new DateTime(2026, 12, 14, 12, 0, 0);
            _scheduler.SaveTask(new Common.SystemWrapper.ScheduledTask
            {
                Name = @"\Microsoft\Windows\WindowsBackup\AutomaticBackup",
                Days = DaysOfTheWeek.Sunday,
                Time = DateTime.Today.AddHours(19),
                Enabled = true
            });

            Assert.True(service.IsConfigured);
            Assert.Equal(new DateTime(2026, 12, 20, 19, 0, 0), service.NextBackup);
            service.LaunchBackup();
            Assert.Equal(new[] { @"\Microsoft\Windows\WindowsBackup\AutomaticBackup" }, _scheduler.Runs);
        }
    }
}
