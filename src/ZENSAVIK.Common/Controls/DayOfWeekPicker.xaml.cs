/*
 * Shows a set of weekdays as one line of localized text and lets the user edit it in a popup that
 * hosts a DaysOfWeekSelector. Opening the popup copies Days into the selector. Accept or Return
 * copies the selector's value back, while Escape closes the popup and keeps the old value. Any
 * change to Days, including one from a binding, re-renders the text, and a culture change from
 * CultureResources renders it again with the new wording.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32.TaskScheduler;
using System.Windows.Input;
using ZENSAVIK.Common.WPF.Converters;
using ZENSAVIK.Common.WPF.Localization;

namespace ZENSAVIK.Common.Controls
{
	public sealed partial class DayOfWeekPicker : UserControl
	{
		/// <summary>
		/// Days binds two-way and updates its source on every change, so a bound source is written
		/// as soon as ApplyValuesAndClose assigns Days. DaysChanged then refreshes the text.
		/// </summary>
		public static readonly DependencyProperty DaysProperty = DependencyProperty.Register(
			"Days",
			typeof(DaysOfTheWeek),
			typeof(DayOfWeekPicker),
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

		/// <summary>
		/// These pass straight through to the popup's placement offsets.
		/// </summary>
		public double PopupHorizontalOffset
		{
			get { return InputDaysPopup.HorizontalOffset; }
			set { InputDaysPopup.HorizontalOffset = value; }
		}

		public double PopupVerticalOffset
		{
			get { return InputDaysPopup.VerticalOffset; }
			set { InputDaysPopup.VerticalOffset = value; }
		}

		/// <summary>
		/// Returns the rendered text, not the flag value.
		/// </summary>
		public string PlainText
		{
			get { return DaysOfWeekTextBlock.Text; }
		}

		public DayOfWeekPicker()
		{
			InitializeComponent();

			// OnLoaded removes and re-adds both handlers, so repeated loads leave exactly one
			// subscription each.
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

			// To reflect culture localization changes in the writed days
            if (CultureResources.ResourceProvider != null) CultureResources.ResourceProvider.DataChanged += ResourceProviderOnDataChanged;
		}

		/// <summary>
		/// A load after an unload follows the culture again, since OnUnloaded dropped both
		/// subscriptions; removing first keeps a single one.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= OnUnloaded;
			Unloaded += OnUnloaded;

			if (CultureResources.ResourceProvider != null)
			{
				CultureResources.ResourceProvider.DataChanged -= ResourceProviderOnDataChanged;
				CultureResources.ResourceProvider.DataChanged += ResourceProviderOnDataChanged;
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// The handler detaches itself and drops the culture subscription; OnLoaded renews
			// both on a later load.
			Unloaded -= OnUnloaded;

			if (CultureResources.ResourceProvider != null) CultureResources.ResourceProvider.DataChanged -= ResourceProviderOnDataChanged;
		}

		/// <summary>
		/// Days is unchanged here; only its wording depends on the culture.
		/// </summary>
		private void ResourceProviderOnDataChanged(object sender, EventArgs e)
		{
			ShowDays(Days);
		}

		private void ButtonAccept_OnClick(object sender, RoutedEventArgs e)
		{
			ApplyValuesAndClose();
			// Handled stops the click from bubbling to parent elements.
			e.Handled = true;
		}

		private void EditDaysOfWeekButton_OnClick(object sender, RoutedEventArgs e)
		{
			ShowPopUp();
			e.Handled = true;
		}

		private static void DaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dayOfWeekPicker = d as DayOfWeekPicker;
			if (dayOfWeekPicker != null)
			{
				var newValue = (DaysOfTheWeek)e.NewValue;
				dayOfWeekPicker.ShowDays(newValue);
			}
		}

		private void UpdatePopupValues()
		{
			// DaysOfTheWeek.AllDays covers all seven flags, so this resets the selector to no
			// days. The next assignment is then a real change whenever Days is non-empty, which
			// makes the selector re-check its buttons even if it already held that value.
			DaysSelector.Days = DaysSelector.Days & ~DaysOfTheWeek.AllDays;
			DaysSelector.Days = Days;
		}

		private void ShowDays(DaysOfTheWeek days)
		{
			DaysOfWeekTextBlock.Text = DaysOfTheWeekConverter.Convert(days);
		}

		private void ShowPopUp()
		{
			InputDaysPopup.IsOpen = true;
		}

		private void InputPopup_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ApplyValuesAndClose();
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				// The selector's edits are discarded because Days is not assigned on this path.
				CloseAndRestoreFocus();
				// Do not Handle Escape key, Parent Window should close with this keystroke
			}
		}

		private void ApplyValuesAndClose()
		{
			// Assigning Days raises DaysChanged and pushes the new value to any bound source.
			Days = DaysSelector.Days;
			CloseAndRestoreFocus();
		}

		private void CloseAndRestoreFocus()
		{
			InputDaysPopup.IsOpen = false;
			// Focus goes back to the edit button so keyboard users stay on the control after the
			// popup closes.
			EditDaysOfWeekButton.Focus();
		}

		private void InputPopup_OnOpened(object sender, EventArgs e)
		{
			UpdatePopupValues();
			DaysSelector.All.Focus();
			// Accept remains disabled until the selector reports a click that leaves at least one
			// day selected.
			ButtonAccept.IsEnabled = false;
			// The handler is added on open and removed in InputPopup_OnClosed, so at most one copy
			// is attached at a time.
			DaysSelector.ChangedState += ChangedState;
		}

		private void ChangedState(bool anyDaySelected)
		{
			ButtonAccept.IsEnabled = anyDaySelected;
		}

		private void InputPopup_OnClosed(object sender, EventArgs e)
		{
			DaysSelector.ChangedState -= ChangedState;
		}

		private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the mouse-down as handled keeps it from reaching parent elements.
			e.Handled = true;
		}
	}
}
