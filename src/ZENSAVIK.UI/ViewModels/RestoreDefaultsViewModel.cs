/*
 * Asks the user to confirm restoring defaults through a warning dialog with Yes and No texts shown
 * by the injected window manager. It reports true only when the dialog result is true.
 */
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public class RestoreDefaultsViewModel
    {
        private readonly IWindowManager _windowManager;

        public RestoreDefaultsViewModel(IWindowManager windowManager)
        {
            Validator.NotNull(windowManager, "windowManager");
            _windowManager = windowManager;
        }

        public IWindowManager WindowManager
        {
            get { return _windowManager; }
        }

        public bool ShowDialog()
        {
            // The warning keeps its default caption and its visible cancel button, which is
            // relabelled No.
            bool? result = WindowManager.ShowDialog(new WarningViewModel
                                                        {
                                                            Message = Text.RestoreDefaultsWarning,
                                                            CancelButtonText = Text.NoButtonText,
                                                            OkButtonText = Text.YesButtonText
                                                        });
            // Null, as when the dialog closes without a result, and false both yield false.
            return result.GetValueOrDefault() && result.HasValue;
        }
    }
}
