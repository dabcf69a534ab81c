/*
 * Bindable state for a warning dialog: caption, message, button texts, whether the cancel button
 * shows, and a DialogResult slot. The constructor fills in localized defaults for the caption and
 * both buttons and shows the cancel button. Callers then only set Message and override what
 * differs, as RestoreDefaultsViewModel does with its Yes and No texts.
 */
using ZENSAVIK.Common.Resources.Strings;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class WarningViewModel : PropertyChangedBase
    {
        private string _cancelButtonText;
        private string _caption;
        private string _message;
        private string _okButtonText;
        private bool _showCancelButton;

        public WarningViewModel()
        {
            // Defaults go through the property setters, so each one raises a change notification
            // during construction.
            OkButtonText = Text.OkButtonText;
            CancelButtonText = Text.CancelButtonText;
            ShowCancelButton = true;
            Caption = Text.WarningMessageBoxCaption;
        }

        public bool ShowCancelButton
        {
            get { return _showCancelButton; }
            set
            {
                // Each setter skips notification when the value is unchanged; strings are compared
                // by value.
                if (value.Equals(_showCancelButton)) return;
                _showCancelButton = value;
                NotifyOfPropertyChange(() => ShowCancelButton);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (value == _message) return;
                _message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }

        public string OkButtonText
        {
            get { return _okButtonText; }
            set
            {
                if (value == _okButtonText) return;
                _okButtonText = value;
                NotifyOfPropertyChange(() => OkButtonText);
            }
        }

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set
            {
                if (value == _cancelButtonText) return;
                _cancelButtonText = value;
                NotifyOfPropertyChange(() => CancelButtonText);
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                if (value == _caption) return;
                _caption = value;
                NotifyOfPropertyChange(() => Caption);
            }
        }

        /// <summary>
        /// A plain auto-property, so setting DialogResult raises no change notification.
        /// </summary>
        public bool? DialogResult { get; set; }
    }
}
