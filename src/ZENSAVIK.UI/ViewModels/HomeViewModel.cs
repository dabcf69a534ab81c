/*
 * The home screen's navigation buttons log the press and hand navigation to the injected main view
 * model, which switches to the matching screen. The data backup button is enabled only when that
 * screen is among the main view model's items. The tab and panel overrides make this screen show
 * the bottom panel and no tabs.
 */
using System.Linq;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using Caliburn.Micro;
using NLog;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// The only ViewModel in MainView visualization.
    /// Performs navigation between screens.
    /// </summary>
    public sealed class HomeViewModel : ScreenBaseViewModel
    {
        /// <summary>
        /// Every navigation method calls into this without its own null check, so the constructor
        /// validates it before storing it.
        /// </summary>
        private readonly MainViewModel _viewModel;

        public bool CanGoToDataBackup
        {
            get
            {
                // The data backup screen may be excluded from the main view's items on some
                // Windows versions, so its button is enabled only when that screen is present.
                return _viewModel != null && _viewModel.Items.Any(x => x is DataBackupViewModel);
            }
        }

        /// <summary>
        /// Dependency Injection ctor.
        /// </summary>
        public HomeViewModel(MainViewModel viewModel, IWindowManager windowManager)
            : base(windowManager)
        {
            Validator.NotNull(viewModel, "viewModel");

            _viewModel = viewModel;
        }

        #region Navigation

        public void GoToEnergySaver()
        {
            Logger.Trace("GoToEnergySaver button pressed");
            // The main view model's GoTo ignores screens missing from its items and returns early
            // when the active editable screen refuses to be left, so a press can leave the current
            // screen unchanged.
            _viewModel.GoToEnergySaver();
        }

        public void GoToUsbBlocker()
        {
            Logger.Trace("GoToUsbBlocker button pressed");
            _viewModel.GoToUsbBlocker();
        }

        public void GoToDataBackup()
        {
            Logger.Trace("GoToDataBackup button pressed");
            // When the data backup screen was not added to the main view model, this call
            // activates nothing; CanGoToDataBackup keeps the button disabled in that case.
            _viewModel.GoToDataBackup();
        }

        public void GoToPcHealthCenter()
        {
            Logger.Trace("GoToPcHealthCenter button pressed");
            _viewModel.GoToPcHealthCenter();
        }

        public void LaunchWiFiDisplay()
        {
            Logger.Trace("LaunchWiFiDisplay button pressed");
            System.Windows.MessageBox.Show("Not implemented!");
        }

        public void LaunchQuickStream()
        {
            Logger.Trace("LaunchQuickStream button pressed");
            System.Windows.MessageBox.Show("Not implemented!");
        }

        public void LaunchRaidXpert2()
        {
            Logger.Trace("LaunchRaidXpert2 button pressed");
            System.Windows.MessageBox.Show("Not implemented!");
        }

        #endregion

        #region Implementation of PropertyChangedBase

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region ScreenBaseViewModel

        /// <summary>
        /// This is the reverse of the energy saver screen, which shows tabs and hides the bottom
        /// panel.
        /// </summary>
        public override bool DisplayTabs
        {
            get { return false; }
        }

        public override bool DisplayBottomPanel
        {
            get { return true; }
        }

        public override string Description
        {
            get { return Text.TabHomeDescription; }
        }

        public override string DisplayNameText
        {
            get { return Text.TabHomeName; }
        }

        protected override string TabImageName
        {
            get { return "tab_home.png"; }
        }

        #endregion
    }
}
