/*
 * Caliburn Screen base that tracks an unsaved-changes flag and offers a save prompt before
 * leaving. Derived screens call NotifyChanges when edited. SaveChanges raises OnSave, runs the
 * OnSaveChanges hook, then clears the flag. PreDeactivate, when the flag is set, shows a Yes/No
 * warning through the window manager, captioned with LocalizableName. Yes saves, No discards, and
 * any other outcome keeps the screen open. Activation and deactivation are logged at trace level.
 */
using System;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using Caliburn.Micro;
using NLog;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// A page which is editable. Checks if it has unsaved changes before deactivating.
    /// </summary>
    public abstract class EditableScreen : Screen
    {
        #region Data members

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Backs HasChanges; it is only changed through NotifyChanges, SetNoChanges, SaveChanges
        /// and PreDeactivate.
        /// </summary>
        private bool _hasChanges;

        #endregion Data members

        #region Events

        /// <summary>
        /// Raised by SaveChanges before the OnSaveChanges hook, while HasChanges is still true.
        /// </summary>
        public event EventHandler OnSave;

        #endregion Events

        #region Constructors

        protected EditableScreen(IWindowManager windowManager)
        {
            Validator.NotNull(windowManager, "windowManager");

            _windowManager = windowManager;
        }

        #endregion Constructors

        #region Public Methods

        public void NotifyChanges()
        {
            HasChanges = true;
            // The hook runs on every call, even when HasChanges was already true.
            OnNotifyChanges();
        }

        public void SetNoChanges()
        {
            HasChanges = false;
        }

        protected virtual void OnNotifyChanges()
        {
        }

        #endregion Public Methods

        #region Protected Methods

        protected abstract string LocalizableName { get; }

        protected virtual void OnSaveChanges()
        {
        }

        #endregion Protected Methods

        #region Public Properties

        public bool HasChanges
        {
            get { return _hasChanges; }
            private set
            {
                // Skipping equal values means repeated NotifyChanges calls raise PropertyChanged
                // only on the first one.
                if (value.Equals(_hasChanges))
                {
                    return;
                }

                _hasChanges = value;
                NotifyOfPropertyChange(() => HasChanges);
            }
        }

        public IWindowManager WindowManager
        {
            get { return _windowManager; }
        }

        public void SaveChanges()
        {
            // The order is event, then hook, then flag clear; if a handler or the hook throws,
            // HasChanges stays true.
            RaiseOnSaveEvent();

            OnSaveChanges();
            HasChanges = false;
        }

        #endregion Public Methods

        #region Private Methods

        private void RaiseOnSaveEvent()
        {
            // Copying the delegate to a local keeps an unsubscribe between the check and the call
            // from causing a null invocation.
            var saveEvent = OnSave;
            if (saveEvent != null)
            {
                saveEvent(this, EventArgs.Empty);
            }
        }

        #endregion Private Methods

        #region Public Events

        /// <inheritdoc/>
        protected override void OnActivate()
        {
            //Log this navigation.
            Logger.Trace("Activated page '{0}'.", GetType().FullName);
            base.OnActivate();
        }

        /// <inheritdoc/>
        protected override void OnDeactivate(bool close)
        {
            //Log this navigation.
            Logger.Trace("Deactivated page '{0}'.", GetType().FullName);

            base.OnDeactivate(close);
        }

        #endregion Public Events

        public virtual bool PreDeactivate()
        {
            // With no pending changes, leaving is allowed without any dialog.
            if (HasChanges)
            {
                // Display warning
                var warning = new WarningViewModel();
                warning.CancelButtonText = Text.NoButtonText;
                warning.OkButtonText = Text.YesButtonText;
                warning.ShowCancelButton = true;
                warning.Message = Text.DoYouWantToSaveUnsavedChanges;
                warning.Caption = LocalizableName;

                WindowManager.ShowDialog(warning);

                // Example: Yes gives true, so SaveChanges runs, the flag is cleared and true is
                // returned. No gives false, so the changes are discarded and true is returned. A
                // null result returns false and blocks deactivation.
                if (warning.DialogResult != null)
                {
                    // If the user clicked OK, save...
                    if (warning.DialogResult == true)
                    {
                        SaveChanges();
                    }

                    // Mark the changes as done, allowing leaving.
                    SetNoChanges();
                }
                else
                {
                    // Otherwise don't allow it.
                    return false;
                }
            }
            return true;
        }
    }
}
