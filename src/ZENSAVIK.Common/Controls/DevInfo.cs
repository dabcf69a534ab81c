/*
 * Developer panel that shows the executing assembly version, key/value lines and a count of logged
 * errors. Clicking the error button opens the newest file in the logs folder. The last control
 * built is kept in a static field, and the static calls do nothing until one exists.
 */
namespace ZENSAVIK.Common.Controls
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;

	public sealed partial class DevInfo : UserControl
	{
		private static DevInfo _instance;

		private int _errorsCount;

		public DevInfo()
		{
			InitializeComponent();

			Version.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			// A later instance replaces an earlier one as the target of the static calls.
			_instance = this;
		}

		public static void AddInfo(string key, string value)
		{
			if (_instance != null)
			{
				_instance.Info.Children.Add(
					new TextBlock
						{
							Text = string.Format("{0} : {1}", key, value)
						});
			}
		}

		public static void OnErrorMessage()
		{
			if (_instance == null)
			{
				return;
			}

			// Errors are logged on any thread; the control is changed on its own dispatcher.
			DevInfo instance = _instance;
			instance.Dispatcher.BeginInvoke(new Action(() =>
			{
				instance._errorsCount++;
				instance.ShowError.Content = "Error(s): " + instance._errorsCount;
				instance.ShowError.Visibility = Visibility.Visible;
			}));
		}

		private void ErrorClick(object sender, RoutedEventArgs e)
		{
			// The path is relative to the current directory, and a missing folder or an empty one
			// does nothing.
			if (Directory.Exists("logs"))
			{
				var fileInfo =
					Directory
						.GetFiles(@"logs")
						.Select(x => new FileInfo(x))
						.OrderByDescending(x => x.LastWriteTime)
						.FirstOrDefault();

				if (fileInfo != null)
				{
					Process.Start(fileInfo.FullName);
				}
			}
		}
	}
}
