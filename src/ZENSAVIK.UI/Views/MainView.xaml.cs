/*
 * Runs the main window: its caption buttons, a tray icon used when the window is hidden on
 * minimize, the sliding help panel, the About and Settings overlays, tab selection routed through
 * the view model, and a prompt on close when there are unsaved edits. The tray icon lives in
 * _notifyIcon. ShowNotifyIcon creates it, HideNotifyIcon disposes it, and ShowMainWindow pairs
 * Show with HideNotifyIcon, so the icon exists only while the window is hidden. Expanded holds the
 * help panel state and decides which storyboard runs. A WM_SHOWME message caught by the window
 * hook brings the window forward.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Controls;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.Common.Win32;
using ZENSAVIK.Common.WPF.Localization;
using ZENSAVIK.UI.ViewModels;
using ZENSAVIK.UI.ViewModels.Behaviors;
using Caliburn.Micro;
using NLog;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace ZENSAVIK.UI.Views
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public sealed partial class MainView
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Content of the Restore button while the window is normal; MinimizeSymbol is shown in
		/// every other state, as set in OnStateChanged.
		/// </summary>
		private const string MaximizeSymbol = "1";
		private const string MinimizeSymbol = "2";

		/// <summary>
		/// Defaults to false, meaning the help panel is closed; ToggleHelpPanel reads it to choose
		/// the open or close storyboard and then flips it.
		/// </summary>
		public static readonly DependencyProperty ExpandedProperty = DependencyProperty.Register("Expanded",
			typeof(bool),
			typeof(MainView),
			new PropertyMetadata(false));

		/// <summary>
		/// Null whenever the window is not hidden to the tray; ShowNotifyIcon replaces it, and
		/// HideNotifyIcon disposes and clears it.
		/// </summary>
		private NotifyIcon _notifyIcon;

		/// <summary>
		/// InitializeComponent
		/// </summary>
		public MainView()
		{
			InitializeComponent();

			LANLETRAMessageBox.SetMainWindow(this);

			// The Restore tooltip is refreshed whenever the provider's data changes; without a
			// provider no handler is attached.
			if (CultureResources.ResourceProvider != null)
			{
				CultureResources.ResourceProvider.DataChanged += ResourceProviderOnDataChanged;
			}

			// Records the behavior type name with the word Behavior removed, e.g. a type named
			// Win10Behavior is recorded as Win10.
			DevInfo.AddInfo("Win Behavior", IoC.Get<WindowsSpecificBehavior>().GetType().Name.Replace("Behavior", string.Empty));

		}

		/// <summary>
		/// Null when the hosted content is not an AboutView; SettingsView below follows the same
		/// rule.
		/// </summary>
		private AboutView AboutView
		{
			get { return About.Content as AboutView; }
		}

		private SettingsView SettingsView
		{
			get { return Settings.Content as SettingsView; }
		}

		public bool Expanded
		{
			get { return (bool) GetValue(ExpandedProperty); }
			set { SetValue(ExpandedProperty, value); }
		}


		private void ResourceProviderOnDataChanged(object sender, EventArgs e)
		{
			UpdateRestoreButtonTooltip();
		}

		/// <summary>
		/// The items are rebuilt on every Opening, so their text follows the current resource
		/// strings, and click handlers are attached to the new items each time.
		/// </summary>
		private ContextMenuStrip CreateNotifyIconContextMenu()
		{
			var menu = new ContextMenuStrip();
			menu.Opening += (o, e) =>
			{
				menu.Items.Clear();
				menu.Items.Add(ZENSAVIK.Common.Resources.Strings.Text.NotifyMenuStripOpen);
				menu.Items.Add(ZENSAVIK.Common.Resources.Strings.Text.NotifyMenuStripExit);
				menu.Items[0].Click += OpenAppOnClick;
				menu.Items[1].Click += ExitAppOnClick;
			};

			return menu;
		}

		private void OpenAppOnClick(object sender, EventArgs eventArgs)
		{
			ShowMainWindow();
		}

		/// <summary>
		/// Brings the window back from the tray and removes the icon before asking the window to
		/// close.
		/// </summary>
		private void ExitAppOnClick(object sender, EventArgs e)
		{
			ShowMainWindow();
			this.Close();
		}

		private void NotifyIconOnDoubleClick(object sender, EventArgs eventArgs)
		{
			ShowMainWindow();
		}

		private void Exit_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Minimize_Click(object sender, RoutedEventArgs e)
		{
			// With this setting on, the window leaves the taskbar for a tray icon instead of
			// minimizing, and WindowState stays unchanged.
			if (AppSettings.Default.HideWhenMinimized)
			{
				ShowNotifyIcon();
				Hide();
			}
			else
			{
				WindowState = WindowState.Minimized;
			}
		}

		private void ShowNotifyIcon()
		{
			// Any earlier icon is disposed first, so repeated minimizes never leave two tray
			// icons.
			HideNotifyIcon();

			_notifyIcon = new NotifyIcon();
			_notifyIcon.DoubleClick += NotifyIconOnDoubleClick;

			_notifyIcon.ContextMenuStrip = CreateNotifyIconContextMenu();

			_notifyIcon.BalloonTipTitle = ProductInfo.ProductName;
			_notifyIcon.BalloonTipText = ZENSAVIK.Common.Resources.Strings.Text.TrayBaloonTooltipText;

			// If the resource lookup returns null, an error is logged and the tray icon is still
			// shown, with no image.
			var iconResource = Application.GetResourceStream(new Uri("pack://application:,,,/ZENSAVIK.UI;component/LANLETRA Control Center Pro.ico"));
			if (iconResource != null)
			{
				// The icon keeps its own copy of the data, so the stream is closed at once.
				using (var stream = iconResource.Stream)
				{
					_notifyIcon.Icon = new Icon(stream);
				}
			}
			else
			{
				Logger.Error("Application icon file is not found. Cannot put it into tray.");
			}

			int displayTime;
			// The balloon display time comes from a localized string; a value that cannot be
			// parsed falls back to 500 milliseconds and is logged.
			if (!Int32.TryParse(ZENSAVIK.Common.Resources.Strings.Text.TrayBaloonToolTipDisplayTime, out displayTime))
			{
				displayTime = 500;
				Logger.Error(string.Format("Text.TrayBaloonToolTipDisplayTime is not a valid number. Value '{0}'.", ZENSAVIK.Common.Resources.Strings.Text.TrayBaloonToolTipDisplayTime));
			}

			_notifyIcon.Visible = true;
			_notifyIcon.ShowBalloonTip(displayTime);
		}

		private void Restore_Click(object sender, RoutedEventArgs e)
		{
			// Normal becomes maximized, and any other state, minimized included, becomes normal.
			WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
		}

		protected override void OnStateChanged(EventArgs e)
		{
			// Restore is null until InitializeComponent has connected the named elements; the base
			// call runs in either case.
			if (Restore != null)
			{
				Restore.Content = WindowState == WindowState.Normal ? MaximizeSymbol : MinimizeSymbol;	
				UpdateRestoreButtonTooltip();
			}
			base.OnStateChanged(e);
		}

		private void UpdateRestoreButtonTooltip()
		{
			// Offers maximize in the normal state and restore-down in every other state, matching
			// the symbols set in OnStateChanged.
			Restore.ToolTip = WindowState == WindowState.Normal ? ZENSAVIK.Common.Resources.Strings.Text.WinButton_ToolTip_Maximize : ZENSAVIK.Common.Resources.Strings.Text.WinButton_ToolTip_RestoreDown;
		}

		private void ShowMainWindow()
		{
			Show();
			HideNotifyIcon();
		}

		private void HideNotifyIcon()
		{
			// The icon is hidden, and its image is detached and disposed before the NotifyIcon
			// itself; the field is then cleared, so a second call does nothing.
			if (_notifyIcon != null)
			{
				_notifyIcon.Visible = false;
				Icon icon = _notifyIcon.Icon;
				_notifyIcon.Icon = null;
				if (icon != null)
				{
					icon.Dispose();
				}
				_notifyIcon.Dispose();
				_notifyIcon = null;
			}
		}

		private void HelpButtonClicked(object sender, EventArgs e)
		{
			// Focus moves to the help panel's OK button before the toggle.
			HelpOkButton.Focus();
			ToggleHelpPanel();
		}

		private void ToggleHelpPanel()
		{
			if (Expanded == false)
			{
				sidePanel.BeginStoryboard((Storyboard) FindResource("OpenHelpPanel"));
			}
			else
			{
				CollapseHelpPanel();
			}

			// Expanded flips after the storyboard starts, in either direction.
			Expanded = !Expanded;
		}

		private void CollapseHelpPanel()
		{
			sidePanel.BeginStoryboard((Storyboard)FindResource("CloseHelpPanel"));
		}

		private void HelpOKButton_Click(object sender, RoutedEventArgs e)
		{
			// Sets Expanded to false instead of toggling, so the panel ends closed even if it was
			// already closed; focus then returns to the window.
			Expanded = false;
			CollapseHelpPanel();

			Focus();
		}

		private void InfoClick(object sender, RoutedEventArgs e)
		{
			// The overlays exclude each other: About closes Settings first and then toggles
			// itself.
			if (SettingsView.Visibility == Visibility.Visible)
			{
				SettingsView.Close();
			}

			AboutView.Visibility = (AboutView.Visibility == Visibility.Visible
				? Visibility.Collapsed
				: Visibility.Visible);
		}

		private void Settings_OnClick(object sender, RoutedEventArgs e)
		{
			// Settings also toggles, but About is always collapsed first, and an open Settings is
			// closed through SettingsView.Close rather than collapsed.
			AboutView.Visibility = Visibility.Collapsed;
			if (SettingsView.Visibility == Visibility.Visible)
			{
				SettingsView.Close();
				return;
			}

			SettingsView.Visibility = Visibility.Visible;
		}

		private void MainView_OnLoaded(object sender, RoutedEventArgs e)
		{
			// Both overlays start collapsed, whatever the XAML sets.
			AboutView.Visibility = Visibility.Collapsed;
			SettingsView.Visibility = Visibility.Collapsed;

			// Unlike the record made in the constructor, this shows the full type name.
			WindowsBehavior.Text = IoC.Get<WindowsSpecificBehavior>().GetType().Name;
		}

		private void MainView_OnKeyUp(object sender, KeyEventArgs e)
		{
			// F1 toggles the help panel without moving focus to its OK button, unlike the help
			// button.
			if (e.Key == Key.F1)
			{
				ToggleHelpPanel();
			}
		}

		private void ApplyChanges_OnClick(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button != null)
			{
				// The cast throws if the button's DataContext is not a MainViewModel; only an
				// active EditableScreen is saved, and other screens are ignored.
				var viewModel = (MainViewModel) button.DataContext;
				var editableScreen = viewModel.ActiveItem as EditableScreen;
				if (editableScreen != null)
				{
					editableScreen.SaveChanges();
				}
			}
		}


		private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Any open Settings overlay closes on every tab change.
			SettingsView.Close();

			// A chosen tab goes through GoTo, which asks an edited screen first; when the screen
			// stays, the selection goes back to it.
			var viewModel = DataContext as MainViewModel;
			if (viewModel != null && Items.SelectedItem != null && !ReferenceEquals(Items.SelectedItem, viewModel.ActiveItem))
			{
				viewModel.GoTo(Items.SelectedItem);
				// SetCurrentValue moves the selection to whatever GoTo left active and keeps any
				// binding on SelectedItem; the second SelectionChanged this raises finds the
				// selection equal to ActiveItem and stops.
				Items.SetCurrentValue(Selector.SelectedItemProperty, viewModel.ActiveItem);
			}
		}

		private void MainView_OnClosing(object sender, CancelEventArgs e)
		{
			MainViewModel viewModel = this.DataContext as MainViewModel;
			if (viewModel != null)
			{
				EditableScreen editableScreen = viewModel.ActiveItem as EditableScreen;
				// Only an active editable screen with unsaved changes brings up the prompt.
				if (editableScreen != null && editableScreen.HasChanges)
				{
					WarningViewModel warningViewModel = new WarningViewModel();
					warningViewModel.Message = ZENSAVIK.Common.Resources.Strings.Text.ApplicationHasChangesDoYouWantClose;
					warningViewModel.ShowCancelButton = true;
					warningViewModel.OkButtonText = ZENSAVIK.Common.Resources.Strings.Text.YesButtonText;
					warningViewModel.CancelButtonText = ZENSAVIK.Common.Resources.Strings.Text.NoButtonText;
					IoC.Get<IWindowManager>().ShowDialog(warningViewModel);
					// True (Yes) saves and then lets the window close, false (No) closes without
					// saving, and null cancels the close.
					bool? doSaveChanges = warningViewModel.DialogResult;
					if (doSaveChanges == true)
					{
						editableScreen.SaveChanges();
					}
					else if (doSaveChanges == null)
					{
						e.Cancel = true;
					}
				}
			}

			// The tray icon is removed only when the close goes ahead.
			if (!e.Cancel) // Closing event: clearing resources after closing the Window.  
			{	
				HideNotifyIcon();
			}
		}

		private void ScrollViewer_OnLoaded(object sender, RoutedEventArgs e)
		{
			// The scroll bar is found by its template part name; TabsBorder takes its height,
			// collapses when the bar becomes visible and shows again when the bar hides.
			var scrollbar = ScrollViewer.Template.FindName("PART_HorizontalScrollBar", ScrollViewer) as ScrollBar;

			if (scrollbar != null)
			{
				TabsBorder.Height = scrollbar.Height;
				scrollbar.IsVisibleChanged += (o, arg) => { TabsBorder.Visibility = scrollbar.IsVisible ? Visibility.Collapsed : Visibility.Visible; };
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			// The hook needs the window's HwndSource, which exists from OnSourceInitialized on;
			// without it WM_SHOWME is never seen.
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			if (source != null)
			{
				source.AddHook(WndProc);
			}
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == NativeMethods.WM_SHOWME)
			{
				BringToFront();
			}

			// handled stays false and zero is returned, so every message, WM_SHOWME included,
			// still goes on to normal processing.
			return IntPtr.Zero;
		}

		private void BringToFront()
		{
			// A window hidden to the tray is shown again, and its tray icon goes.
			ShowMainWindow();

			if (WindowState == WindowState.Minimized)
			{
				WindowState = WindowState.Normal;
			}

			// Setting Topmost to true and back raises the window above others and leaves its
			// earlier Topmost value in place.
			bool oldTopMost = this.Topmost;
			this.Topmost = true;
			this.Topmost = oldTopMost;
		}
	}
}
