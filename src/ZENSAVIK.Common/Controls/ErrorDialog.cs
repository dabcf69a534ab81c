/*
 * Shows a message in a fixed-size window under the warning caption. The window fits its content
 * and opens centred over its owner. Its one button is both default and cancel, so Enter, Escape
 * and a click all close it.
 */
using System.Windows;
using System.Windows.Controls;
using ZENSAVIK.Common.Resources.Strings;

namespace ZENSAVIK.Common.Controls
{
    /// <summary>
    /// The error message box: the message and an OK button that closes it.
    /// </summary>
    public sealed class ErrorDialog : Window
    {
        /// <summary>
        /// With wrapping and a MaxWidth of 400, a long message makes the window taller, not wider.
        /// </summary>
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(10) };

        public ErrorDialog()
        {
            Title = Text.WarningMessageBoxCaption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var ok = new Button
            {
                Content = Text.OkButtonText,
                MinWidth = 80,
                Margin = new Thickness(10),
                HorizontalAlignment = HorizontalAlignment.Center,
                IsDefault = true,
                IsCancel = true
            };
            ok.Click += (sender, e) => Close();

            var panel = new StackPanel();
            panel.Children.Add(_message);
            panel.Children.Add(ok);
            Content = panel;
        }

        public string Message
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }
    }
}
