/*
 * Lets the user pick a time of day through a popup with hour, minute and, in 12-hour cultures,
 * AM/PM inputs, and writes the choice back into the two-way bound Time property. The
 * culture-specific value lists are cached in static fields shared by all instances.
 * InitializeControl clears those lists, refills the inputs and sets the hour limits, and it runs
 * again whenever the localization resource provider raises DataChanged. Opening the popup copies
 * Time into the inputs and subscribes to their Changed events, so the first edit enables the
 * accept button; closing the popup drops those subscriptions. Return or the accept button parses
 * the inputs back into Time, and Escape closes without applying anything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ZENSAVIK.Common.Extensions;

namespace ZENSAVIK.Common.Controls
{
    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
        "SA1404:CodeAnalysisSuppressionMustHaveJustification",
        Justification = "It is easier to track")]
    public sealed partial class TimePicker : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first because InitializeControl reads the named inputs that
        /// it creates. The culture subscription is made only when a resource provider exists.
        /// </summary>
        public TimePicker()
        {
            this.InitializeComponent();
            this.InitializeControl();
            this.Unloaded += this.OnUnloaded;

            if (WPF.Localization.CultureResources.ResourceProvider != null)
            {
                WPF.Localization.CultureResources.ResourceProvider.DataChanged += this.ResourceProviderOnDataChanged;
            }
        }

        public bool MinutesEnabled
        {
            get { return this.MinuteInput.IsEnabled; }
            set { this.MinuteInput.IsEnabled = value; }
        }

        public DateTime Time
        {
            get { return (DateTime)this.GetValue(TimeProperty); }
            set { this.SetValue(TimeProperty, value); }
        }

        private const string TimeFormat = "hh:mm tt";

        private static List<string> _hours;

        /// <summary>
        /// Built once and shared by all pickers until InitializeControl clears it. The 24-hour form
        /// gives "00" to "23", 24 items, and the 12-hour form gives "01" to "12", so the last entry
        /// is the hour maximum that TimePicker_OnLoaded reads.
        /// </summary>
        public List<string> Hours
        {
            get
            {
                if (_hours == null)
                {
                    _hours = new List<string>();

                    int max = Is24Hour ? 23 : 12;
                    int min = Is24Hour ? 0 : 1;

                    for (int i = min; i <= max; i++)
                    {
                        _hours.Add(FormatNumber(i));
                    }
                }

                return _hours;
            }
        }

        private static List<string> _minutes;

        /// <summary>
        /// Offers quarter-hour steps only: "00", "15", "30" and "45". InitializeControl never
        /// clears this list, since nothing in it depends on culture.
        /// </summary>
        public List<string> Minutes
        {
            get
            {
                if (_minutes == null)
                {
                    _minutes = new List<string>();
                    for (int i = 0; i < 60; i += 15)
                    {
                        _minutes.Add(FormatNumber(i));
                    }
                }

                return _minutes;
            }
        }

        private static List<string> _amPm;

        /// <summary>
        /// Holds the UI culture's designators in AM, PM order, fixed at the moment the list is
        /// first built.
        /// </summary>
        public List<string> AmPm
        {
            get
            {
                if (_amPm == null)
                {
                    _amPm = new List<string>();
                    var format = GetDateTimeFormatInfo();
                    _amPm.Add(format.AMDesignator);
                    _amPm.Add(format.PMDesignator);
                }

                return _amPm;
            }
        }

        /// <summary>
        /// Read again on each use, so a culture change shows up in the next call to
        /// InitializeControl, UpdatePopupValues or ApplyValuesAndClose.
        /// </summary>
        private static bool Is24Hour
        {
            get { return CultureUtils.Is24Hour(Thread.CurrentThread.CurrentUICulture); }
        }

        public double PopupHorizontalOffset
        {
            get { return this.InputPopup.HorizontalOffset; }
            set { this.InputPopup.HorizontalOffset = value; }
        }

        public double PopupVerticalOffset
        {
            get { return this.InputPopup.VerticalOffset; }
            set { this.InputPopup.VerticalOffset = value; }
        }

        /// <summary>
        /// Pushes each change to the source at once. TimeChanged repaints the text block. The
        /// default DateTime also serves as "no time set", which InitializeControl leaves showing
        /// the placeholder.
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register(
                "Time",
                typeof(DateTime),
                typeof(TimePicker),
                new FrameworkPropertyMetadata(default(DateTime), TimeChanged)
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        /// <summary>
        /// The caches are static, so clearing them here lets this picker get fresh lists at once.
        /// Other pickers keep the lists they already hold until their own InitializeControl runs.
        /// </summary>
        private void InitializeControl()
        {
            //reset values of culture specific lists
            _amPm = null;
            _hours = null;

            this.AmPmInput.Values = AmPm;
            this.HourInput.Values = Hours;
            this.MinuteInput.Values = Minutes;

            if (Is24Hour)
            {
                this.AmPmInput.Visibility = Visibility.Hidden;
                this.TimeTextBlock.Text = "-- : --";

                //set min/max values for 24h format
                var hourRules = (TimeNumbersDomainRules)this.HourInput.Rules;
                hourRules.MinValue = "0";
                hourRules.MaxValue = "23";
            }
            else
            {
                this.AmPmInput.Visibility = Visibility.Visible;
                this.TimeTextBlock.Text = "-- : --  --";

                //set min/max values for 12h format
                var hourRules = (TimeNumbersDomainRules)this.HourInput.Rules;
                hourRules.MinValue = "1";
                hourRules.MaxValue = "12";
            }

            //refresh the time texts; with no time set the placeholder stays
            if (this.Time != default(DateTime))
            {
                this.ShowTime(this.Time);
            }
        }

        #region Events

        /// <summary>
        /// Drops both subscriptions so the resource provider's event no longer references this
        /// control. TimePicker_OnLoaded adds them back on the next load.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.Unloaded -= this.OnUnloaded;

            if (WPF.Localization.CultureResources.ResourceProvider != null)
            {
                WPF.Localization.CultureResources.ResourceProvider.DataChanged -= this.ResourceProviderOnDataChanged;
            }
        }

        /// <summary>
        /// Raised on a culture change; rebuilds the lists, the hour limits and the shown text.
        /// </summary>
        private void ResourceProviderOnDataChanged(object sender, EventArgs eventArgs)
        {
            this.InitializeControl();
        }

        private static DateTimeFormatInfo GetDateTimeFormatInfo()
        {
            return Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
        }

        /// <summary>
        /// Runs for every Time change, whether it comes from a binding or from ApplyValuesAndClose.
        /// </summary>
        private static void TimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timePicker = d as TimePicker;
            if (timePicker != null)
            {
                var value = (DateTime)e.NewValue;
                timePicker.ShowTime(value);
            }
        }

        private void UpdatePopupValues()
        {
            var currentTime = this.Time;
            if (Is24Hour)
            {
                // 24-hour values are not padded, so 09:05 fills the inputs with "9" and "5".
                this.HourInput.Value = currentTime.Hour.ToString();
                this.MinuteInput.Value = currentTime.Minute.ToString();
            }
            else
            {
                // For example, 14:05 gives "02:05 PM", which splits into "02", "05" and "PM". The
                // UI culture's designators are used, as in AmPm and ApplyValuesAndClose.
                string time = currentTime.ToString(TimeFormat, GetDateTimeFormatInfo());
                var parts = time.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                this.HourInput.Value = parts[0];
                this.MinuteInput.Value = parts[1];
                this.AmPmInput.Value = parts[2];

                // The input must leave the panel before Insert or Add, because an element can have
                // only one parent. This also lets every popup opening place it again.
                this.TimeContainer.Children.Remove(this.AmPmInput);

                //if time pattern starts with AM/PM move it to front, otherwise to back
                var timePattern = Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern;
                if (timePattern.StartsWith("tt"))
                {
                    this.TimeContainer.Children.Insert(0, this.AmPmInput);
                }
                else
                {
                    this.TimeContainer.Children.Add(this.AmPmInput);
                }
            }
        }

        /// <summary>
        /// ToShortTimeString formats with the thread's current culture, not with the fixed
        /// TimeFormat that the popup uses.
        /// </summary>
        private void ShowTime(DateTime time)
        {
            this.TimeTextBlock.Text = time.ToShortTimeString();
        }

        private static string FormatNumber(int number)
        {
            return number.ToString("D2");
        }

        private void EditTimeButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.ShowPopUp();
            e.Handled = true;
        }

        private void ShowPopUp()
        {
            this.InputPopup.IsOpen = true;
        }

        /// <summary>
        /// Return applies the values and marks the key handled. Escape closes without touching Time
        /// and leaves the event unhandled.
        /// </summary>
        private void InputPopup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.ApplyValuesAndClose();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                this.CloseAndRestoreFocus();
            }
        }

        private void ButtonAccept_OnClick(object sender, RoutedEventArgs e)
        {
            this.ApplyValuesAndClose();
            e.Handled = true;
        }

        private void ApplyValuesAndClose()
        {
            // Both inputs must hold integer text, because int.Parse throws on anything else.
            var hour = int.Parse(this.HourInput.Value);
            var minute = int.Parse(this.MinuteInput.Value);


            if (!Is24Hour)
            {
                // For example, 2, 30 and "PM" give "02:30 PM", which is 14:30. Only its hour and
                // minute are taken, so Time keeps its date, as in the 24-hour branch.
                var stringValue = string.Format("{0:D2}:{1:D2} {2}", hour, minute, this.AmPmInput.Value);
                var time = DateTime.ParseExact(stringValue, TimeFormat, GetDateTimeFormatInfo());
                this.Time = this.Time.ChangeTime(time.Hour, time.Minute);
            }
            else
            {
                Time = Time.ChangeTime(hour, minute);
            }
            this.CloseAndRestoreFocus();
        }

        /// <summary>
        /// Shared by the apply path and the Escape path; both leave focus on EditTimeButton.
        /// </summary>
        private void CloseAndRestoreFocus()
        {
            this.InputPopup.IsOpen = false;
            this.EditTimeButton.Focus();
        }

        /// <summary>
        /// The handlers are attached only after UpdatePopupValues fills the inputs. Any Changed
        /// event raised while filling them therefore doesn't enable ButtonAccept; only a later edit
        /// does.
        /// </summary>
        private void InputPopup_OnOpened(object sender, EventArgs e)
        {
            this.UpdatePopupValues();
            this.HourInput.Focus();
            this.ButtonAccept.IsEnabled = false;

            this.HourInput.Changed += this.InputChanged;
            this.MinuteInput.Changed += this.InputChanged;
            this.AmPmInput.Changed += this.InputChanged;
        }

        private void InputChanged(object sender, TextChangedEventArgs e)
        {
            this.ButtonAccept.IsEnabled = true;
        }

        /// <summary>
        /// Sets the hour maximum to the last entry in Hours: "23" for 24-hour, "12" for 12-hour.
        /// A load after an unload also follows the culture again, since OnUnloaded dropped both
        /// subscriptions; removing first keeps a single one.
        /// </summary>
        private void TimePicker_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= this.OnUnloaded;
            this.Unloaded += this.OnUnloaded;
            if (WPF.Localization.CultureResources.ResourceProvider != null)
            {
                WPF.Localization.CultureResources.ResourceProvider.DataChanged -= this.ResourceProviderOnDataChanged;
                WPF.Localization.CultureResources.ResourceProvider.DataChanged += this.ResourceProviderOnDataChanged;
            }

            //max value for hour input is last item in values list which can time zone size,
            //in this time we have list values ready, so set max from last value
            var hourRule = this.HourInput.Rules as TimeNumbersDomainRules;
            if (hourRule != null)
            {
                hourRule.MaxValue = this.HourInput.Values.Last();
            }
        }

        /// <summary>
        /// Mirrors the subscriptions made in InputPopup_OnOpened, so reopening the popup does not
        /// add a second handler.
        /// </summary>
        private void InputPopup_OnClosed(object sender, EventArgs e)
        {
            this.HourInput.Changed -= this.InputChanged;
            this.MinuteInput.Changed -= this.InputChanged;
            this.AmPmInput.Changed -= this.InputChanged;
        }

        /// <summary>
        /// Marking the click handled stops it from bubbling past this element.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //prevent closing popup by underlying windows
            e.Handled = true;
        }
        #endregion
    }
}
