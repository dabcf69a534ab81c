using System;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using TaskSchedulerStandIn;
using Xunit;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Services.AsyncProxies;
using ZENSAVIK.Common.Services.Implementations;

namespace ZENSAVIK.Tests
{
    public sealed class ServicesTests
    {
        private readonly InMemoryTaskScheduler _scheduler = new InMemoryTaskScheduler();

        public ServicesTests()
        {
            TestEnvironment.Use();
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
    }
}
