/*
 * Code-behind for a settings panel whose visibility drives the Caliburn.Micro lifecycle of its
 * DataContext. Becoming visible activates the view model. Close asks a Screen view model whether
 * it may close, deactivates it in the callback, and collapses the panel. The Apply button
 * collapses the panel directly without OnClosing, so no CanClose check or deactivation runs on
 * that path.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public sealed partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClosing()
        {
            if (DataContext is Screen screen)
            {
                // Deactivation happens only inside the CanClose callback. The callback discards
                // its bool argument, so it deactivates whatever result is passed.
                screen.CanClose(_ =>
                                {
                                    if (DataContext is IDeactivate deactivate)
                                    {
                                        // Passing false deactivates without closing, so the view
                                        // model can be activated again the next time the panel is
                                        // shown.
                                        deactivate.Deactivate(false);
                                    }
                                });
            }
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Close()
        {
            OnClosing();
            // The panel is collapsed regardless of the CanClose outcome.
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fires on both show and hide, and when an ancestor's visibility changes. Only becoming
        /// visible activates the screen.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (DataContext is IActivate activate)
                {
                    activate.Activate();
                }
            }
        }

        private void ApplyButtonClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
