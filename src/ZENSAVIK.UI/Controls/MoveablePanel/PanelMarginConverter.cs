/*
 * Turns a double into a margin with only a negative right side, and refuses any other input and
 * any conversion back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZENSAVIK.UI.Controls.MoveablePanel
{
	public sealed class PanelMarginConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double)
			{
				var val = (double)value;
				// For example, 200.0 becomes a margin of (0, 0, -200, 0).
				return new Thickness(0.0, 0.0, val * -1.0, 0.0);
			}
			throw new NotSupportedException();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
