using System;
using System.Windows.Media;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources;
using ZENSAVIK.Common.WPF.Localization;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// A screen, viewmodel, by some definition. Single / multi-tabbed, descriptive or not, localizable. 
    /// Provides a base for most screens in the application.
    /// </summary>
    public abstract class ScreenBaseViewModel : EditableScreen
    {
        protected ScreenBaseViewModel(IWindowManager windowManager)
            : base(windowManager)
        {
            if (CultureResources.IsAvailable)
            {
                FollowCultureChanges();
            }
        }

        /// <summary>
        /// Kept out of the constructor because it names WPF types, which only WPF can load.
        /// </summary>
        private void FollowCultureChanges()
        {
            // The handler is attached only if a provider already exists at construction; a
            // provider created later does not trigger culture refreshes for this screen.
            if (CultureResources.ResourceProvider != null)
            {
                CultureResources.ResourceProvider.DataChanged += ResourceProviderOnDataChanged;
            }
        }

        /// <summary>
        /// A closed screen stops following the culture, so the provider no longer holds it.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close && CultureResources.IsAvailable)
            {
                StopFollowingCultureChanges();
            }
            base.OnDeactivate(close);
        }

        private void StopFollowingCultureChanges()
        {
            CultureResources.ResourceProvider.DataChanged -= ResourceProviderOnDataChanged;
        }

        protected override string LocalizableName
        {
            get { return DisplayNameText; }
        }

        private void ResourceProviderOnDataChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(() => DisplayNameText);
            NotifyOfPropertyChange(() => Description);
            OnCultureChanged();
        }

        protected virtual void OnCultureChanged()
        {
        }

        protected override void OnInitialize()
        {
            // DisplayName is copied once here, and the culture-change handler does not reassign
            // it, so it keeps the text of the language active at initialization.
            DisplayName = DisplayNameText;
            base.OnInitialize();
        }

        public virtual string Description { get { return null; } }

        /// <summary>
        ///     Whether or not to show the tab/multi-tabbed screen. Defaults to true.
        /// </summary>
        /// <remarks>
        ///     For some pages, it won't look good if the same tab is displayed
        /// </remarks>
        public virtual bool DisplayTabs { get { return true; } }

        public virtual bool DisplayBottomPanel { get { return true; } }

        public virtual string DisplayNameText { get { return null; } }
        /// <summary>
        ///     Hardcoded resource name for the .ico file.
        /// </summary>
        protected virtual string TabImageName { get { return null; } }

        /// <summary>
        ///     Image to display next to the tab.
        /// </summary>
        public ImageSource TabImage { get { return ZENSAVIK.Common.WPF.Utils.CreateBitmap(String.Format("Resources/Images/{0}", TabImageName)); } }
    }

    public abstract class AutoUpdateScreenViewModelBase : ScreenBaseViewModel
    {
        private System.Windows.Threading.DispatcherTimer _timer;

        protected AutoUpdateScreenViewModelBase(IWindowManager windowManager)
            : base(windowManager)
        {
        }

        /// <summary>
        /// Create dispatcher timer
        /// </summary>
        private void CreateTimer()
        {
            // The timer is created once and reused on every later activation.
            if (_timer == null)
            {
                // The timer belongs to the dispatcher of the activating thread, so ticks and
                // Update run on that thread.
                _timer = new System.Windows.Threading.DispatcherTimer(AppSettings.Default.BackupServicePollInterval,
                    System.Windows.Threading.DispatcherPriority.Normal, OnUpdate,
                    System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
        }

        /// <summary>
        /// Perform an update on each timer tick
        /// </summary>
        private void OnUpdate(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Perform initial update and Enable updates
        /// </summary>
        protected override void OnActivate()
        {
            // Refreshes immediately on activation so the page does not wait a full poll interval
            // for its first data.
            Update();
            CreateTimer();
            if (_timer != null)
            {
                _timer.Start();
            }
            base.OnActivate();
        }

        /// <summary>
        /// Stop updates
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            // Stopping on deactivation means hidden pages do not keep polling; activation starts
            // the same timer again.
            if (_timer != null)
            {
                _timer.Stop();
            }
            base.OnDeactivate(close);
        }

        public abstract void Update();
    }
}
