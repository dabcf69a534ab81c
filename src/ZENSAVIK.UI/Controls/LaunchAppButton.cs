/*
 * A WPF button that hands its work to an IExternalAppLauncher set through a dependency property.
 * When initialized outside the designer, it hides itself unless a launcher is set and reports
 * CanDisplay. Each click calls the launcher's Launch before the normal Button click handling runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ZENSAVIK.Common.ExternalLaunch;
using ZENSAVIK.Common.WPF.Localization;

namespace ZENSAVIK.UI.Controls
{
    public sealed class LaunchAppButton : Button
    {
        #region Dependency Properties

        public static readonly DependencyProperty AppLauncherProperty =
                DependencyProperty.Register(
                        "AppLauncher",
                        typeof(IExternalAppLauncher),
                        typeof(LaunchAppButton),
                        new PropertyMetadata(default(IExternalAppLauncher)));

        #endregion Dependency Properties

        #region Public Properties

        public IExternalAppLauncher AppLauncher
        {
            get { return (IExternalAppLauncher)GetValue(AppLauncherProperty); }
            set { SetValue(AppLauncherProperty, value); }
        }

        #endregion Public Properties

        #region Overridden Methods

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // In the designer the visibility is left untouched, so the button still shows on the
            // design surface.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Visibility is decided only here, once, so a launcher assigned or changed after
                // initialization does not alter it.
                Visibility = Visibility.Collapsed;
                if (AppLauncher != null && AppLauncher.CanDisplay)
                {
                    Visibility = Visibility.Visible;
                }
            }
        }

        protected override void OnClick()
        {
            if (AppLauncher != null)
            {
                // Launch runs before base.OnClick, so Click handlers and any bound Command run
                // after the external app has been launched.
                AppLauncher.Launch();
            }

            base.OnClick();
        }

        #endregion Overridden Methods
    }
}
