using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Caliburn.Micro;
using TaskSchedulerStandIn;
using Xunit;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.Notifier.ViewModels;

namespace ZENSAVIK.Tests
{
    public sealed class NotifierTests : CultureRestoringTests
    {
        [Fact]
        public void CountdownSpeaksTheLanguageSavedInSettingsAndEndsWhenClosed()
        {
            // What the UI's Settings screen saves, the Notifier reads from the shared file.
            new AppSettings { CurrentLanguage = "de" }.Save();

            var viewModel = new NotificationViewModel(new EnergySaverService(new InMemoryTaskScheduler()));

            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal(
                new[] { TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30), TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(4) },
                viewModel.Intervals.Values.ToArray());

            // The countdown's timer, which the view's loading starts, stops when the window closes.
            var timer = new DispatcherTimer();
            timer.Start();
            typeof(NotificationViewModel).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, timer);
            ((IDeactivate)viewModel).Deactivate(true);
            Assert.False(timer.IsEnabled);
        }
    }
}
