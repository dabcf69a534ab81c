/*
 * Shows a button that opens a popup anchored to it. Whenever Message changes, its text is copied
 * into the Description text block, while TextVisibility shows or hides the separate Text element.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENSAVIK.Common.Controls
{
    /// <summary>
    /// Interaction logic for WarningInfo.xaml
    /// </summary>
    public sealed partial class WarningInfo : UserControl
    {
        public WarningInfo()
        {
            this.InitializeComponent();
            // Set in code so the popup opens relative to btn.
            this.Popup.PlacementTarget = this.btn;
        }

        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        public Visibility TextVisibility
        {
            get
            {
                return this.Text.Visibility;
            }
            set
            {
                this.Text.Visibility = value;
            }
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(WarningInfo), new UIPropertyMetadata(null, PropertyChangedCallback));

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Popup.IsOpen = true;
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var warningInfo = dependencyObject as WarningInfo;
            if (warningInfo != null)
            {
                // A null Message clears the text, and any other value passes through ToString.
                warningInfo.Description.Text = e.NewValue != null ? e.NewValue.ToString() : null;
            }
        }
    }
}
