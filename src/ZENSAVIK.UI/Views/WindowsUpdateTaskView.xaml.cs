/*
 * Scrolls a text panel down by one unit every 100 ms while the pointer rests over the control, and
 * puts it back at the top on each entry. The timer, the entry counter and the inside flag are
 * shared between the mouse handlers and a delayed thread-pool callback. Schedule editing is
 * disabled when the Windows Update task cannot be scheduled.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.UI.ViewModels.Behaviors;
using Caliburn.Micro;

namespace ZENSAVIK.UI.Views {
    /// <summary>
    /// Interaction logic for WindowsUpdateTaskView.xaml
    /// </summary>
    public sealed partial class WindowsUpdateTaskView : UserControl
    {
        private readonly DispatcherTimer _timer;
        private bool _mouseInside;
        private int _mouseEnterCount;

        public WindowsUpdateTaskView()
        {
            InitializeComponent();

            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(100d), DispatcherPriority.Normal, ScrollText, Dispatcher.CurrentDispatcher);

            Delay = TimeSpan.FromMilliseconds(500d);

            if (!IoC.Get<WindowsSpecificBehavior>().CanScheduleTask(PcHealthSchedulerType.WindowsUpdate))
            {
                EditScheduleSection.IsEnabled = false;
            }
            
        }

        public TimeSpan Delay { get; set; }

        private double _prevScrollOffset = -1d;

        private void ScrollText(object sender, EventArgs e)
        {
            // Each tick compares the offset with the one the last tick left; when a scroll did not
            // move it, the end has been reached and the timer stops, and the starting value of -1
            // makes the first tick always scroll.
            if (Math.Abs(_prevScrollOffset - TextScroller.VerticalOffset) > 0.0001)
            {
                TextScroller.ScrollToVerticalOffset(TextScroller.VerticalOffset + 1);

                _prevScrollOffset = TextScroller.VerticalOffset;
            }
            else
            {
                _timer.Stop();
            }
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            _mouseInside = false;
            _timer.Stop();
            // Resetting to -1 makes the next start scroll at least once, even from offset 0.
            _prevScrollOffset = -1;
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            TextScroller.ScrollToTop();
            _mouseInside = true;
            int mouseEnter = ++_mouseEnterCount;



            // Scrolling starts only if the pointer is still inside after Delay, 500 ms by default;
            // a quick pass over the text does not start it. The check runs on the UI thread, and
            // only for the latest entry.
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                // The sleep blocks a pool thread and not the UI thread; Delay is read when the
                // work item runs.
                System.Threading.Thread.Sleep(Delay);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_mouseInside && mouseEnter == _mouseEnterCount)
                    {
                        _timer.Start();
                    }
                }));
            });
        }
    }
}
