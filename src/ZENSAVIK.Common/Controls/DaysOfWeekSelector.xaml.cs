/*
 * Renders one "All" toggle button and seven weekday buttons, and keeps the Days flag value in step
 * with their checked state. Each button's Tag holds its DaysOfTheWeek flags. A click adds or
 * removes those flags, "All" and the single days exclude each other, and ChangedState then reports
 * whether any day remains. Setting Days from outside only re-checks the buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32.TaskScheduler;
using ZENSAVIK.Common.Extensions;
using System.Threading;
using ZENSAVIK.Common.Resources.Strings;

namespace ZENSAVIK.Common.Controls
{
	public sealed partial class DaysOfWeekSelector : UserControl
	{
        /// <summary>
        /// OnButtonClicked invokes this delegate without a null check, so it must be assigned
        /// before the user clicks a button.
        /// </summary>
        public Action<bool> ChangedState;

        public DaysOfWeekSelector()
		{
			InitializeComponent();
		}

        public static readonly DependencyProperty DaysProperty = DependencyProperty.Register(
            "Days",
            typeof(DaysOfTheWeek),
            typeof(DaysOfWeekSelector),
            new FrameworkPropertyMetadata(default(DaysOfTheWeek), DaysChanged)
            {
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

        public DaysOfTheWeek Days
        {
            get { return (DaysOfTheWeek)GetValue(DaysProperty); }
            set { SetValue(DaysProperty, value); }
        }

        private static void DaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var daysOfWeekSelector = d as DaysOfWeekSelector;
            if (daysOfWeekSelector != null)
            {
                var newValue = (DaysOfTheWeek)e.NewValue;
                daysOfWeekSelector.ShowDays(newValue);
            }
        }

        /// <summary>
        /// A value of exactly AllDays checks only the All button. Any other value checks each
        /// button whose flags are all contained in it. For example, Monday|Wednesday checks those
        /// two buttons, and All stays unchecked because its AllDays flags are not all present. A
        /// value of 0 unchecks every button.
        /// </summary>
        private void ShowDays(DaysOfTheWeek days)
        {
            ForAllButtons(
                toggleButton =>
                {
                    var buttonDay = (DaysOfTheWeek)toggleButton.Tag;

                    if (days == DaysOfTheWeek.AllDays)
                    {
                        toggleButton.IsChecked = buttonDay == DaysOfTheWeek.AllDays;
                    }
                    else
                    {
                        toggleButton.IsChecked = (days & buttonDay) == buttonDay;
                    }
                });
        }

        private void ForAllButtons(Action<ToggleButton> action)
        {
            // Children that are not ToggleButtons are skipped.
            foreach (var child in DaysGrid.Children)
            {
                var toggleButton = child as ToggleButton;
                if (toggleButton != null)
                {
                    action(toggleButton);
                }
            }
        }

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }
            toggleButton.Focus();

            // A null IsChecked is treated as unchecked.
            bool isDaySelected = toggleButton.IsChecked.GetValueOrDefault();
            var dayChecked = (DaysOfTheWeek)toggleButton.Tag;

            if (isDaySelected)
            {
                // Choosing All unchecks every day button. OR-ing in AllDays makes Days equal to
                // AllDays.
                if (ReferenceEquals(All, toggleButton))
                {
                    ForAllButtons(x => { x.IsChecked = ReferenceEquals(x, All); });
                    Days = Days | dayChecked;
                }
                else
                {
                    // When the selection switches away from All, Days is cleared first. For
                    // example, All followed by Tuesday gives Tuesday alone instead of staying at
                    // AllDays.
                    if (All.IsChecked != null && (bool)All.IsChecked)
                    {
                        Days = Days & ~DaysOfTheWeek.AllDays;
                    }
                    All.IsChecked = false;
                    Days = Days | dayChecked;
                }
            }
            else
            {
                if (ReferenceEquals(All, sender))
                {
                    All.IsChecked = false;
                }
                // This clears only the clicked button's flags. Unchecking All clears every flag,
                // which leaves 0.
                Days = Days & ~dayChecked;
            }
            // The value is true when at least one flag remains set.
            ChangedState(Days != 0);
        }

        private void DaysOfWeekSelector_OnLoaded(object sender, RoutedEventArgs e)
        {
            All.Content = Text.AllDaysShort;
            All.Tag = DaysOfTheWeek.AllDays;

            // Remove existing days
            for (int i = DaysGrid.Children.Count - 1; i > 0; i--)
            {
                DaysGrid.Children.RemoveAt(i);
            }

            DateTime startWeek = DateTime.Now.FirstDateOfWeek();

            // Seven consecutive dates cover each weekday once, in order from startWeek.
            for (int i = 0; i < 7; i++)
            {
                ToggleButton day = CreateDayButton(startWeek);
                DaysGrid.Children.Add(day);

                startWeek = startWeek.AddDays(1);
            }
            All.Tag = DaysOfTheWeek.AllDays;
        }

        private ToggleButton CreateDayButton(DateTime date)
        {
            // Labels follow the current thread's culture. AbbreviatedDayNames is indexed by
            // DayOfWeek with Sunday as 0, so a Monday date takes the name at index 1.
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var newToggleButton = new ToggleButton
            {
                Content = cultureInfo.DateTimeFormat.AbbreviatedDayNames[(int)date.DayOfWeek],
                Tag = date.ToDaysOfTheWeek(),
                Name = date.DayOfWeek.ToString(),
                Margin = All.Margin,
            };
            newToggleButton.Click += OnButtonClicked;
            newToggleButton.HorizontalAlignment = All.HorizontalAlignment;
            newToggleButton.VerticalAlignment = All.VerticalAlignment;
            newToggleButton.Style = All.Style;

            return newToggleButton;
        }
	}
}
