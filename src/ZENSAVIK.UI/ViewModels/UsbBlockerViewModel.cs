/*
 * Backs a tab that toggles USB blocking and read-only mode. On activation it copies both flags
 * from the service into backing fields. The toggle methods change only this view model;
 * OnSaveChanges then applies read-only mode first and the lock second. Saving with the lock on
 * opens an information dialog. Saving with the lock off runs the service's Reconnect on a
 * thread-pool thread and keeps IsBusy true until that call returns.
 */
using System;
using System.ComponentModel;
using System.Threading;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.UI.ViewModels.Behaviors;
using Caliburn.Micro;
using System.Windows.Threading;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class UsbBlockerViewModel : ScreenBaseViewModel
    {
        #region Members

        private readonly IUsbBlockerService _usbBlockerService;
        /// <summary>
        /// These fields mirror the service state; the service is written only in OnSaveChanges.
        /// </summary>
        private bool _isLocked;
        private bool _isReadOnly;
        private bool _isBusy;

        #endregion

        #region Properties

        /// <summary>
        /// Assigning the current value does nothing. A real change calls NotifyChanges and raises
        /// notifications for both IsLocked and IsUnlocked. RefreshValues writes the field directly,
        /// which skips NotifyChanges.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                if (value.Equals(_isLocked))
                {
                    return;
                }

                _isLocked = value;
                NotifyChanges();
                NotifyIsLockedAssociatedProperties();
            }
        }

        public bool IsUnlocked
        {
            get
            {
                return !IsLocked;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                if (value.Equals(_isReadOnly))
                {
                    return;
                }

                _isReadOnly = value;
                NotifyChanges();
                NotifyIsReadOnlyAssociatedProperties();
            }
        }

        /// <summary>
        /// The setter goes through IsReadOnly. For example, setting IsReadWrite to true while
        /// IsReadOnly is true sets IsReadOnly to false, calls NotifyChanges and raises both
        /// notifications.
        /// </summary>
        public bool IsReadWrite
        {
            get
            {
                return !IsReadOnly;
            }
            set
            {
                IsReadOnly = !value;
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises only its own notification and does not call
        /// NotifyChanges.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (value.Equals(_isBusy))
                {
                    return;
                }

                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        #endregion

        #region Constructors

        public UsbBlockerViewModel(IUsbBlockerService usbBlockerService, IWindowManager windowManager)
            : base(windowManager)
        {
            Validator.NotNull(usbBlockerService, "usbBlockerService");

            _usbBlockerService = usbBlockerService;
        }

        private void NotifyIsReadOnlyAssociatedProperties()
        {
            NotifyOfPropertyChange(() => IsReadOnly);
            NotifyOfPropertyChange(() => IsReadWrite);
        }

        private void NotifyIsLockedAssociatedProperties()
        {
            NotifyOfPropertyChange(() => IsLocked);
            NotifyOfPropertyChange(() => IsUnlocked);
        }

        #endregion

        #region Base Overrides

        protected override void OnActivate()
        {
            RefreshValues();

            base.OnActivate();
        }

        /// <summary>
        /// Loading bypasses the setters, so values read from the service raise property
        /// notifications but never NotifyChanges. Only a flag that differs from the current field
        /// is written and notified.
        /// </summary>
        private void RefreshValues()
        {
            bool locked = _usbBlockerService.IsUsbBlocked;

            if (locked != IsLocked)
            {
                _isLocked = locked;
                NotifyIsLockedAssociatedProperties();
            }

            bool readOnly = _usbBlockerService.IsReadOnly;

            if (IsReadOnly != readOnly)
            {
                _isReadOnly = readOnly;
                NotifyIsReadOnlyAssociatedProperties();
            }
        }

        /// <summary>
        /// Each call flips the flag, for example from false to true. The service does not change
        /// until OnSaveChanges runs.
        /// </summary>
        public void LockUsb()
        {
            IsLocked = !IsLocked;
        }

        public void MakeReadOnly()
        {
            IsReadOnly = !IsReadOnly;
        }

        /// <summary>
        /// Read-only mode is applied before the lock. When locked, the modal dialog blocks until it
        /// is closed, and only then does the base class run. When unlocked, the base class runs at
        /// once without waiting for Reconnect to finish.
        /// </summary>
        protected override void OnSaveChanges()
        {
            _usbBlockerService.MakeReadOnly(IsReadOnly);

            _usbBlockerService.TurnLock(IsLocked);

            if (IsLocked)
            {
                IWindowManager windowManager = IoC.Get<IWindowManager>();
                windowManager.ShowDialog(IoC.Get<UsbBlockerInformationViewModel>(), null, null);
            }
            else
            {
                IsBusy = true;
                // Taken here on the UI thread, so that IsBusy is reset there.
                Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

                ThreadPool.QueueUserWorkItem(_ =>
                    {
                        _usbBlockerService.Reconnect();

                        // Invoke blocks the worker thread until the UI thread has cleared IsBusy.
                        dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => 
                        { 
                            IsBusy = false;
                        }));
                    });
            }

            base.OnSaveChanges();
        }

        public override bool DisplayTabs
        {
            get
            {
                return true;
            }
        }

        public override bool DisplayBottomPanel
        {
            get
            {
                return false;
            }
        }

        public override string Description
        {
            get
            {
                // Resolves the Windows-specific behavior from IoC on every read instead of caching
                // it.
                return IoC.Get<WindowsSpecificBehavior>().UsbBlockerTabDescription;
            }
        }

        public override string DisplayNameText
        {
            get
            {
                return Text.TabUsbBlockerName;
            }
        }

        protected override string TabImageName
        {
            get
            {
                return "tab_USB-Blocker.png";
            }
        }

        #endregion
    }
}
