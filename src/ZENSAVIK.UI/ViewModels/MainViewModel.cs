/*
 * Hosts the application's screens as a conductor with one active item, filling its item list as
 * Ninject injects each screen view model through property setters. Each setter passes its screen
 * to AddScreen. AddScreen keeps a screen only if the Windows-specific behavior allows showing it
 * and it is not already listed. The home screen is also activated when it is injected. A screen
 * name given as the first command line argument picks the screen to open when it is added. All tab
 * navigation goes through GoTo, which lets an active editable screen refuse to be left.
 */
using System;
using System.Linq;
using ZENSAVIK.UI.ViewModels.Behaviors;
using Caliburn.Micro;
using Ninject;
using NLog;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// ViewModel for <see cref="ZENSAVIK.UI.Views.MainView"/>
    /// </summary>
    public sealed class MainViewModel : Conductor<Screen>.Collection.OneActive
    {
        private DataBackupViewModel _dataBackupViewModel;
        private EnergySaverViewModel _energySaverViewModel;
        private HomeViewModel _homeViewModel;
        private PcHealthCenterViewModel _pcHealthCenterViewModel;
        private UsbBlockerViewModel _usbBlockerViewModel;

        /// <summary>
        /// Unlike the other screens, home is activated as soon as it is injected, in addition to
        /// being added.
        /// </summary>
        [Inject]
        public HomeViewModel HomeViewModel
        {
            get { return _homeViewModel; }
            set
            {
                _homeViewModel = value;
                AddScreen(value);
                ActivateItem(value);
            }
        }

        [Inject]
        public DataBackupViewModel DataBackupViewModel
        {
            get { return _dataBackupViewModel; }
            set
            {
                _dataBackupViewModel = value;
                AddScreen(value);
            }
        }

        [Inject]
        public EnergySaverViewModel EnergySaverViewModel
        {
            get { return _energySaverViewModel; }
            set
            {
                _energySaverViewModel = value;
                AddScreen(value);
            }
        }

        [Inject]
        public PcHealthCenterViewModel PcHealthCenterViewModel
        {
            get { return _pcHealthCenterViewModel; }
            set
            {
                _pcHealthCenterViewModel = value;
                AddScreen(value);
            }
        }

        [Inject]
        public UsbBlockerViewModel UsbBlockerViewModel
        {
            get { return _usbBlockerViewModel; }
            set
            {
                _usbBlockerViewModel = value;
                AddScreen(value);
            }
        }

        /// <summary>
        /// About and Settings are injected but not added to Items, so GoTo finds no match for them.
        /// </summary>
        [Inject]
        public AboutViewModel About { get; set; }

        [Inject]
        public SettingsViewModel Settings { get; set; }

        /// <summary>
        /// Type name of the screen to open, compared case-insensitively with each added screen's
        /// class name.
        /// </summary>
        public string StartWithScreen { get; set; }

        /// <summary>
        /// Uses the process arguments; index 0 of that array is the executable path.
        /// </summary>
        public MainViewModel()
            : this(Environment.GetCommandLineArgs())
        {
        }

        public MainViewModel(string[] args)
        {
            // Length must exceed 1 because the first entry is the program itself and the screen
            // name comes second.
            if (args != null && args.Length > 1)
            {
                Logger.Trace("The following arguments specified: [{0}]", String.Join("|", args));
                StartWithScreen = args[1];
                if (!String.IsNullOrEmpty(StartWithScreen))
                {
                    // For example, the argument "EnergySaver" becomes "EnergySaverViewModel",
                    // which matches EnergySaverViewModel when that screen is added.
                    StartWithScreen += "ViewModel";
                }
            }
            else
            {
                Logger.Trace("No arguments specified.");    
            }
        }

        protected override void OnInitialize()
        {
            // Falls back to a fixed title when ProductInfo has no product name.
            DisplayName = ProductInfo.ProductName ?? "LANLETRA Pro Control Center";
            base.OnInitialize();
        }

        private void AddScreen(Screen screen)
        {
            var windowsSpecific = IoC.Get<WindowsSpecificBehavior>();

            // Null screens, screens this Windows version may not display, and repeat injections of
            // the same instance are skipped.
            if (screen != null && windowsSpecific.CanDisplay(screen) && !Items.Contains(screen))
            {
                Items.Add(screen);
                // Matching happens at add time, so the start screen opens only if its view model
                // is injected after StartWithScreen is set.
                if (!String.IsNullOrEmpty(StartWithScreen) && screen.GetType().Name.Equals(StartWithScreen, StringComparison.InvariantCultureIgnoreCase))
                {
                    GoTo(screen);
                }
            }
        }

        #region Navigation

        /// <summary>
        /// Activates HomeView screen.
        /// </summary>
        public void GoToHomeView()
        {
            GoTo(HomeViewModel);
        }

        /// <summary>
        /// Activates EnergySaverView screen.
        /// </summary>
        public void GoToEnergySaver()
        {
            GoTo(EnergySaverViewModel);
        }

        /// <summary>
        /// Activates UsbBlockerView screen.
        /// </summary>
        public void GoToUsbBlocker()
        {
            GoTo(UsbBlockerViewModel);
        }

        /// <summary>
        /// Activates PcHealthCenterView screen.
        /// </summary>
        public void GoToPcHealthCenter()
        {
            GoTo(PcHealthCenterViewModel);
        }

        /// <summary>
        /// Activates DataBackupView screen.
        /// </summary>
        public void GoToDataBackup()
        {
            GoTo(DataBackupViewModel);
        }

        /// <summary>
        /// Activates a specified screen.
        /// </summary>
        /// <param name="dataContext">
        /// This param is used to specify screen; this param is being used in order to reduce dependencies between UI and Core. 
        /// </param>
        public void GoTo(object dataContext)
        {
            if (dataContext != null)
            {
                // Matching by reference means only instances already in Items can be activated;
                // other objects are ignored silently.
                Screen item = Items.FirstOrDefault(x => ReferenceEquals(x, dataContext));
                if (item != null)
                {
                    Logger.Trace("Presssed tab " + item.GetType().Name + ".");
                    // An active editable screen returning false from PreDeactivate cancels the
                    // switch, and the current tab stays active.
                    if (ActiveItem is EditableScreen && !(ActiveItem as EditableScreen).PreDeactivate())
                    {
                        return;
                    }
                    ActivateItem(item);
                }
            }
        }

        #endregion

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
