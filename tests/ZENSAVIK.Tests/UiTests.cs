using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Ninject;
using TaskSchedulerStandIn;
using Xunit;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.AsyncProxies;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.Common.SystemWrapper;
using ZENSAVIK.UI.ViewModels;
using ZENSAVIK.UI.ViewModels.Behaviors;
using ZENSAVIK.UI.ViewModels.Validation;

namespace ZENSAVIK.Tests
{
    /// <summary>
    /// Answers dialogs as a user would: each dialog shown is kept, and Answer decides its result.
    /// </summary>
    internal sealed class DialogAnswers : IWindowManager
    {
        public readonly List<object> Shown = new List<object>();
        public Func<object, bool?> Answer = model => null;

        public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Shown.Add(rootModel);
            bool? result = Answer(rootModel);
            var warning = rootModel as WarningViewModel;
            if (warning != null)
            {
                warning.DialogResult = result;
            }
            return result;
        }
    }

    public sealed class UiTests
    {
        private const string BackupTask = @"\Microsoft\Windows\WindowsBackup\AutomaticBackup";
        private const string PolicyKey = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate\AU";
        private readonly InMemoryTaskScheduler _scheduler = new InMemoryTaskScheduler();
        private readonly DialogAnswers _dialogs = new DialogAnswers();
        private readonly IKernel _kernel;
        private MainViewModel _main;

        public UiTests()
        {
            TestEnvironment.Use();
            Registry.LocalMachine.DeleteSubKeyTree(PolicyKey, false);
            AppSettings.Default.PcHeathTaskReservedTime = 30;
            _kernel = CreateKernel(new Windows7Behavior());
        }

        /// <summary>
        /// The bindings of AppBootstrapper.Configure, with the Task Scheduler stand-in and the
        /// test's answers to dialogs.
        /// </summary>
        private IKernel CreateKernel(WindowsSpecificBehavior behavior)
        {
            var kernel = new StandardKernel();
            kernel.Bind<ITaskSchedulerWrapper>().ToConstant(_scheduler);
            kernel.Bind<AsyncWorker>().ToSelf().InSingletonScope();
            kernel.Bind<IUsbBlockerService>().To<UsbBlockerService>().InSingletonScope();
            kernel.Bind<IWindowsUpdateService>().To<WindowsUpdateService>();
            kernel.Bind<IBackupRecoverService>().To<WindowsBackupService>();
            kernel.Bind<IPCHealthCenterService>().ToMethod(c => new PCHealthCenterAsyncProxy(
                new PcHealthCenterService(c.Kernel.Get<ITaskSchedulerWrapper>(), c.Kernel.Get<IWindowsUpdateService>()),
                c.Kernel.Get<AsyncWorker>())).InSingletonScope();
            kernel.Bind<IEnergySaverService>().ToMethod(c => new EnergySaverAsyncProxy(
                new EnergySaverService(c.Kernel.Get<ITaskSchedulerWrapper>()), c.Kernel.Get<AsyncWorker>())).InSingletonScope();
            kernel.Bind<MainViewModel>().ToSelf().InSingletonScope();
            kernel.Bind<IWindowManager>().ToConstant(_dialogs);
            kernel.Bind<WindowsSpecificBehavior>().ToConstant(behavior);
            IoC.GetInstance = (service, key) => kernel.TryGet(service);
            return kernel;
        }

        /// <summary>
        /// Builds a view model as Ninject does in the program: constructor arguments and [Inject]
        /// properties resolved. Ninject itself can't reflect on the screens here, whose TabImage
        /// is a WPF type.
        /// </summary>
        private object Create(Type type)
        {
            if (type == typeof(MainViewModel))
            {
                return _main;
            }
            if (!typeof(Screen).IsAssignableFrom(type) && type != typeof(AboutViewModel))
            {
                return _kernel.Get(type);
            }

            ConstructorInfo constructor = type.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
            return Inject(constructor.Invoke(constructor.GetParameters().Select(x => Create(x.ParameterType)).ToArray()));
        }

        private object Inject(object instance)
        {
            foreach (PropertyInfo property in instance.GetType().GetProperties().Where(x => x.IsDefined(typeof(InjectAttribute), true)))
            {
                property.SetValue(instance, Create(property.PropertyType));
            }
            return instance;
        }

        private T Active<T>() where T : IActivate
        {
            var screen = (T)Create(typeof(T));
            screen.Activate();
            return screen;
        }

        private void ScheduleBackup()
        {
            _scheduler.SaveTask(new ScheduledTask { Name = BackupTask, Days = DaysOfTheWeek.AllDays, Time = DateTime.Today.AddHours(19), Enabled = true });
        }

        private IList<EnergySaverSchedule> SavedWeek()
        {
            return _kernel.Get<IEnergySaverService>().GetWeeklySchedule();
        }

        [Fact]
        public void MainViewStartsOnTheScreenNamedAndAsksBeforeLeavingChanges()
        {
            var main = _main = new MainViewModel(new[] { "ZENSAVIK.UI.exe", "energySaver" });
            Inject(main);
            ((IActivate)main).Activate();

            var energySaver = Assert.IsType<EnergySaverViewModel>(main.ActiveItem);
            Assert.True(energySaver.IsActive);
            Assert.Equal(5, main.Items.Count);

            energySaver.WeeklySchedule[0].WakeUpEnabled = true;
            main.GoToHomeView();
            Assert.Same(energySaver, main.ActiveItem);
            Assert.IsType<WarningViewModel>(_dialogs.Shown.Single());

            // No: the edit is dropped and nothing is saved.
            _dialogs.Answer = model => false;
            main.GoToHomeView();
            Assert.IsType<HomeViewModel>(main.ActiveItem);
            main.GoToEnergySaver();
            Assert.False(energySaver.WeeklySchedule[0].WakeUpEnabled);
            Assert.False(SavedWeek().Single(x => x.DayOfWeek == energySaver.WeeklySchedule[0].DayOfWeek).WakeUpEnabled);

            energySaver.WeeklySchedule[0].WakeUpEnabled = true;
            _dialogs.Answer = model => true;
            main.GoToHomeView();
            Assert.IsType<HomeViewModel>(main.ActiveItem);
            Assert.False(energySaver.IsActive);
            Assert.True(SavedWeek().Single(x => x.DayOfWeek == energySaver.WeeklySchedule[0].DayOfWeek).WakeUpEnabled);
        }

        [Fact]
        public void EnergySaverShowsTheWeekAndAppliesEdits()
        {
            var screen = Active<EnergySaverViewModel>();

            Assert.Equal(7, screen.WeeklySchedule.Count);
            Assert.Equal(ZENSAVIK.Common.Extensions.DateTimeExtensions.FirstDateOfWeek(DateTime.Now), screen.WeeklySchedule[0].Date);
            Assert.Equal(7, screen.WeeklySchedule.Select(x => x.Date.DayOfWeek).Distinct().Count());

            var day = screen.WeeklySchedule[3];
            day.ShutDownEnabled = true;
            day.ShutDownTime = DateTime.Today.AddHours(21);
            day.WakeUpEnabled = true;
            screen.SaveChanges();
            _kernel.Get<AsyncWorker>().WaitForCompletion();

            var sleep = _scheduler.GetTask("LANLETRA Energy Saver sleep " + day.DayOfWeek);
            Assert.True(sleep.Enabled);
            Assert.Equal(new TimeSpan(21, 0, 0), sleep.Time.TimeOfDay);
            Assert.Equal("-sleep", sleep.Arguments);
            Assert.False(sleep.WakeToRun);
            var wakeUp = _scheduler.GetTask("LANLETRA Energy Saver wake up " + day.DayOfWeek);
            Assert.EndsWith("ZENSAVIK.Notifier.exe", wakeUp.Program);
            Assert.Equal("-wakeup", wakeUp.Arguments);
            Assert.True(wakeUp.WakeToRun);
            Assert.Null(_scheduler.GetTask("LANLETRA Energy Saver sleep " + screen.WeeklySchedule[4].DayOfWeek));
        }

        [Fact]
        public void QuickSchedulingForTheWeekendChangesSaturdayAndSundayOnly()
        {
            var screen = Active<EnergySaverViewModel>();
            _dialogs.Answer = model =>
            {
                var quick = (QuickSchedulingViewModel)model;
                quick.ScheduleDays = QuickScheduleDays.OnWeekend;
                quick.Time.WakeUpEnabled = true;
                quick.Time.WakeUpTime = DateTime.Today.AddHours(6.5);
                quick.Apply();
                return null;
            };

            screen.QuickSchedule();

            foreach (var day in screen.WeeklySchedule)
            {
                bool weekend = day.DayOfWeek == DaysOfTheWeek.Saturday || day.DayOfWeek == DaysOfTheWeek.Sunday;
                Assert.Equal(weekend, day.WakeUpEnabled);
                Assert.Equal(weekend ? new TimeSpan(6, 30, 0) : new TimeSpan(8, 50, 0), day.WakeUpTime.TimeOfDay);
            }
            Assert.True(screen.HasChanges);
        }

        [Fact]
        public void HealthTaskInSleepTimeIsNamedInErrors()
        {
            var health = _kernel.Get<IPCHealthCenterService>();
            var cookies = health.GetTasks().Single(x => x.Type == PcHealthSchedulerType.DeleteBrowserCoockies);
            cookies.IsEnabled = true;
            cookies.DayOfWeek = DaysOfTheWeek.AllDays;
            cookies.TimeOfDay = DateTime.Today.AddHours(23);
            health.SaveTask(cookies);

            var screen = Active<EnergySaverViewModel>();
            Assert.False(screen.HasErrors);

            var friday = screen.WeeklySchedule.Single(x => x.DayOfWeek == DaysOfTheWeek.Friday);
            friday.ShutDownTime = DateTime.Today.AddHours(22);
            Assert.False(screen.HasErrors);

            friday.ShutDownEnabled = true;
            Assert.Contains(Text.TaskDeleteCoockies, screen.Errors);
        }

        [Fact]
        public void EnergySaverRestoresDefaultsOnYes()
        {
            var screen = Active<EnergySaverViewModel>();
            screen.WeeklySchedule[0].WakeUpEnabled = screen.WeeklySchedule[0].ShutDownEnabled = true;
            screen.WeeklySchedule[0].WakeUpTime = DateTime.Today.AddHours(6);
            screen.SaveChanges();

            screen.RestoreDefaults();
            Assert.True(screen.WeeklySchedule[0].WakeUpEnabled);

            _dialogs.Answer = model => true;
            screen.RestoreDefaults();
            Assert.False(screen.WeeklySchedule[0].WakeUpEnabled);
            Assert.All(SavedWeek(), day =>
            {
                Assert.False(day.WakeUpEnabled || day.ShutDownEnabled);
                Assert.Equal(new TimeSpan(8, 50, 0), day.WakeUpTime.TimeOfDay);
                Assert.Equal(new TimeSpan(18, 0, 0), day.ShutDownTime.TimeOfDay);
            });
        }

        [Fact]
        public void HealthCenterRowsFollowTheWindowsBehavior()
        {
            var rows = Active<PcHealthCenterViewModel>().Tasks;
            Assert.Equal(4, rows.Count);
            Assert.IsType<WindowsUpdateTaskViewModel>(rows.Last());

            ScheduleBackup();
            rows = Active<PcHealthCenterViewModel>().Tasks;
            Assert.Equal(5, rows.Count);
            Assert.Equal(typeof(PcHealthCenterTaskViewModel), rows.Single(x => x.Type == PcHealthSchedulerType.DataBackupRestore).GetType());

            _kernel.Rebind<WindowsSpecificBehavior>().ToConstant(new Windows81Behavior());
            _scheduler.SaveTask(new ScheduledTask { Name = BackupTask, Enabled = false });
            var screen = Active<PcHealthCenterViewModel>();
            Assert.IsType<Windows81BackupTaskViewModel>(screen.Tasks.Single(x => x.Type == PcHealthSchedulerType.DataBackupRestore));
        }

        [Fact]
        public void HealthCenterNamesReservedTimeAndSleepTime()
        {
            var week = SavedWeek();
            var monday = week.Single(x => x.DayOfWeek == DaysOfTheWeek.Monday);
            monday.ShutDownEnabled = monday.WakeUpEnabled = true;
            monday.ShutDownTime = DateTime.Today.AddHours(22);
            _kernel.Get<IEnergySaverService>().SaveWeeklySchedule(new[] { monday });

            var screen = Active<PcHealthCenterViewModel>();
            var row = screen.Tasks.First();
            row.DayOfWeek = DaysOfTheWeek.Monday;
            row.IsEnabled = true;

            row.TimeOfDay = DateTime.Today.AddHours(21.75);
            Assert.Equal(string.Format(Text.PcHealthCenterViewModel_Validate_Computer_scheduled_to_turn_off_in_less_than__0__minutes_, 30), row.Errors);
            row.TimeOfDay = DateTime.Today.AddHours(23);
            Assert.Equal(Text.PcHealthCenterViewModel_Validate_Computer_scheduled_to_sleep_at_this_time, row.Errors);
            row.TimeOfDay = DateTime.Today.AddHours(20);
            Assert.Null(screen.Validate(row));
        }

        [Fact]
        public void HealthCenterSavesOnlyEditedTasks()
        {
            var screen = Active<PcHealthCenterViewModel>();
            var defrag = screen.Tasks.Single(x => x.Type == PcHealthSchedulerType.DiskDefragmentation);
            defrag.IsEnabled = true;

            screen.SaveChanges();
            _kernel.Get<IPCHealthCenterService>().GetTasks();

            Assert.True(_scheduler.GetTask("LANLETRA PC Health Center DiskDefragmentation").Enabled);
            Assert.Null(_scheduler.GetTask("LANLETRA PC Health Center DeleteBrowserCoockies"));
        }

        [Fact]
        public void HealthCenterWritesTheUpdateRowToTheRegistryAndRestoresDefaults()
        {
            Func<WindowsUpdateTaskViewModel> updateRow = () => (WindowsUpdateTaskViewModel)Active<PcHealthCenterViewModel>().Tasks.Last();
            var screen = Active<PcHealthCenterViewModel>();
            var update = (WindowsUpdateTaskViewModel)screen.Tasks.Last();
            update.IsEnabled = true;
            update.DayOfWeek = DaysOfTheWeek.Wednesday;
            update.TimeOfDay = DateTime.Today.AddHours(5);
            screen.Tasks.First().IsEnabled = true;
            screen.SaveChanges();
            _kernel.Get<AsyncWorker>().WaitForCompletion();

            RegistryKey autoUpdate = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update");
            Assert.Equal(new object[] { 4, 4, 5 }, new[] { "AUOptions", "ScheduledInstallDay", "ScheduledInstallTime" }.Select(x => autoUpdate.GetValue(x)));
            update = updateRow();
            Assert.True(update.IsEnabled && update.Allowed);
            Assert.Equal(DaysOfTheWeek.Wednesday, update.DayOfWeek);
            Assert.Equal(5, update.TimeOfDay.Hour);

            update.IsEnabled = false;
            update.Owner.SaveChanges();
            Assert.False(updateRow().IsEnabled);

            // Yes: every task is off on Sunday at 12:00, and updates install every day at 03:00.
            _dialogs.Answer = model => true;
            screen.RestoreDefaults();
            Assert.All(screen.Tasks.Take(3), row => Assert.False(row.IsEnabled));
            Assert.Equal(DaysOfTheWeek.Sunday, screen.Tasks.First().DayOfWeek);
            update = updateRow();
            Assert.True(update.IsEnabled);
            Assert.Equal(DaysOfTheWeek.AllDays, update.DayOfWeek);
            Assert.Equal(3, update.TimeOfDay.Hour);

            Registry.LocalMachine.CreateSubKey(PolicyKey).Close();
            Assert.False(updateRow().Allowed);
        }

        [Fact]
        public void UsbBlockerReadsTheRegistryAndApplyWritesIt()
        {
            var service = _kernel.Get<IUsbBlockerService>();
            service.TurnLock(false);
            service.MakeReadOnly(true);

            var screen = Active<UsbBlockerViewModel>();
            Assert.False(screen.IsLocked);
            Assert.True(screen.IsReadOnly);
            Assert.False(screen.HasChanges);

            screen.LockUsb();
            screen.MakeReadOnly();
            screen.SaveChanges();

            Assert.True(service.IsUsbBlocked);
            Assert.Equal(4, Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\USBSTOR").GetValue("Start"));
            Assert.False(service.IsReadOnly);
            var information = Assert.IsType<UsbBlockerInformationViewModel>(_dialogs.Shown.Single());

            // The safe-removal dialog can't start here, as when the user declines its elevation.
            information.EjectUsb();
        }

        [Fact]
        public void DataBackupShowsTheNextBackupAndLaunchesOne()
        {
            var screen = Active<DataBackupViewModel>();
            Assert.Equal(Text.BackupNotScheduled, screen.NextBackup);

            _scheduler.Now = () => new DateTime(2026, 12, 14, 20, 0, 0);
            ScheduleBackup();
            screen.Update();
            Assert.Equal(new DateTime(2026, 12, 15, 19, 0, 0).ToString("g"), screen.NextBackup);

            screen.LaunchNewBackup();
            Assert.Equal(new[] { BackupTask }, _scheduler.Runs);
        }

        private static EnergySaverSchedule Day(DaysOfTheWeek day, double wakeUp, double shutDown)
        {
            return new EnergySaverSchedule
            {
                DayOfWeek = day,
                WakeUpEnabled = true,
                ShutDownEnabled = true,
                WakeUpTime = DateTime.Today.AddHours(wakeUp),
                ShutDownTime = DateTime.Today.AddHours(shutDown)
            };
        }

        [Fact]
        public void SleepTimeRunsAcrossMidnightAndTheEndOfTheWeek()
        {
            var validator = new EnergySaverValidator();
            validator.BuildTimeline(new[]
            {
                Day(DaysOfTheWeek.Sunday, 9, 20),
                Day(DaysOfTheWeek.Monday, 7, 22),
                Day(DaysOfTheWeek.Saturday, 10, 23)
            });

            Assert.True(validator.IsSleepTime(DateTime.Today.AddHours(2), DaysOfTheWeek.Tuesday));
            Assert.False(validator.IsSleepTime(DateTime.Today.AddHours(12), DaysOfTheWeek.Monday));
            Assert.True(validator.IsSleepTime(DateTime.Today.AddHours(3), DaysOfTheWeek.Sunday));
            Assert.True(validator.IsSleepTime(DateTime.Today.AddHours(12), DaysOfTheWeek.Monday | DaysOfTheWeek.Tuesday));
        }

        [Fact]
        public void ReservedMinutesBeforeShutdown()
        {
            var validator = new EnergySaverValidator();
            validator.BuildTimeline(new[] { Day(DaysOfTheWeek.Sunday, 0.5, 20), Day(DaysOfTheWeek.Monday, 7, 22) });

            Assert.False(validator.HasEnoughTime(DateTime.Today.AddHours(21.75), DaysOfTheWeek.Monday, 30));
            Assert.True(validator.HasEnoughTime(DateTime.Today.AddHours(21.25), DaysOfTheWeek.Monday, 30));

            // The week wraps: a task late on Saturday meets the sleep early on Sunday.
            validator.BuildTimeline(new[] { Day(DaysOfTheWeek.Sunday, 7, 0.25), Day(DaysOfTheWeek.Saturday, 7, 20) });
            Assert.False(validator.HasEnoughTime(DateTime.Today.AddHours(23.75), DaysOfTheWeek.Saturday, 30));
            Assert.True(validator.HasEnoughTime(DateTime.Today.AddHours(12), DaysOfTheWeek.Sunday | DaysOfTheWeek.Saturday, 30));
        }
    }
}
