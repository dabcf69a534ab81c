/*
 * Edits three application settings: language, start with Windows and hide when minimized. On
 * activation the values are read from AppSettings and the Task Scheduler and then marked
 * unchanged, because each property setter flags a pending change. Saving writes or removes the
 * autorun task, stores the other two values in AppSettings, and switches the UI culture to the
 * chosen language. Starting with Windows is not kept in settings. It is represented only by
 * whether a scheduled task with a fixed name exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.WPF.Localization;
using Caliburn.Micro;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// Represents current state a "Settings" panel.
    /// </summary>
    public sealed class SettingsViewModel : EditableScreen
    {
        #region Constants

        /// <summary>
        /// The same name is used to detect, register and delete the autorun task, so changing it
        /// would leave tasks created under the old name in place.
        /// </summary>
        private const string AutoRunTaskName = @"LANLETRA Pro Control Center autorun";
        
        #endregion

        private bool _hideWhenMinimized;
        private bool _startWithWindows;

        #region Dependency properties

        #region Localization

        /// <summary>
        /// Keys are culture names passed to CultureInfo.CreateSpecificCulture, and values are the
        /// display names shown to the user. A new dictionary is built on every read.
        /// </summary>
        public  Dictionary<string, string> SupportedLanguages
        {
            get
            {
                return new Dictionary<string, string>
                {
                    {"cs", "Čeština"},
                    {"da", "Dansk"},
                    {"de", "Deutsch"},
                    {"el", "Ελληνικά"},
                    {"en", "English"},
                    {"es", "Español"},
                    {"fi", "Suomi"},
                    {"fr", "Français"},
                    {"hu", "Magyar"},
                    {"it", "Italiano"},
                    {"ja", "日本語"},
                    {"ko", "한국어"},
                    {"nl", "Nederlands"},
                    {"no", "Norge"},
                    {"pl", "Polski"},
                    {"pt-BR", "Português"},
                    {"ru", "Русский"},
                    {"sv", "Svenska"},
                    {"th", "ไทย"},
                    {"tr", "Türkçe"},
                    {"zh-CN", "中文(简体)"},
                    {"zh-TW", "中文(繁體)"}
                };
            }
        }

        protected override string LocalizableName
        {
            get { return Text.SettingsLabel; }
        }

        /// <summary>
        /// Setting a new language marks the screen as changed. The culture itself switches only
        /// when the changes are saved.
        /// </summary>
        public String CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                if (value == _currentLanguage) return;
                _currentLanguage = value;
                NotifyChanges();
                NotifyOfPropertyChange(()=> CurrentLanguage);
            }
        }

        #endregion

        public bool StartWithWindows
        {
            get { return _startWithWindows; }
            set
            {
                if (value.Equals(_startWithWindows)) return;
                _startWithWindows = value;
                NotifyChanges();
                NotifyOfPropertyChange(() => StartWithWindows);
            }
        }

        public bool HideWhenMinimized
        {
            get { return _hideWhenMinimized; }
            set
            {
                if (value.Equals(_hideWhenMinimized)) return;
                _hideWhenMinimized = value;
                NotifyChanges();
                NotifyOfPropertyChange(() => HideWhenMinimized);
            }
        }

        #endregion

        /// <summary>
        /// Constructor for DI.
        /// </summary>
        public SettingsViewModel(IWindowManager windowManager) : base(windowManager)
        {
        }
        
        /// <summary>
        /// Holds a key from SupportedLanguages, or null when the stored language matches none of
        /// them.
        /// </summary>
        private string _currentLanguage;

        [Ninject.Inject]
        public ZENSAVIK.Common.Services.IEnergySaverService EnergySaverFeature
        {
            get;
            set;
        }

        #region Logic

        protected override void OnSaveChanges()
        {
            // The autorun task is written first. If this throws, the AppSettings writes below are
            // skipped as well.
            ApplyStartWithWindowsValue();
            AppSettings.Default.HideWhenMinimized = HideWhenMinimized;
            AppSettings.Default.CurrentLanguage = CurrentLanguage;
            AppSettings.Default.Save();
            // Changes are marked as saved only once they are applied, so a failure in the steps
            // above keeps them pending.
            SetNoChanges();

            // The culture is taken from the value just saved and then pushed to the localized
            // resources, which makes other screens rebuild their text.
            CultureInfo cultureFromString = CultureUtils.SetCulture(AppSettings.Default.CurrentLanguage);
            CultureResources.ChangeCulture(cultureFromString);
        }

        protected override void OnActivate()
        {
            // Settings are reloaded on every activation, so unsaved edits from an earlier visit
            // are discarded.
            Initialize();
            base.OnActivate();
        }

        #endregion
        
        private void Initialize()
        {
            // These assignments go through the property setters and flag changes, which is why
            // SetNoChanges runs at the end.
            HideWhenMinimized = AppSettings.Default.HideWhenMinimized;
            SetCurrentLanguage();
            using (TaskService ts = new TaskService())
            {
                Task task = ts.GetTask(AutoRunTaskName);
                // The checkbox reflects only whether the named task exists, not how it is
                // configured.
                StartWithWindows = task != null;
            }
            SetNoChanges();
        }

        /// <summary>
        /// Turns the stored language into a supported key. For example, a stored "de" and the key
        /// "de" both become the specific culture de-DE, so "de" is selected. If no key matches,
        /// CurrentLanguage becomes null.
        /// </summary>
        private void SetCurrentLanguage()
        {
            string currentLanguageName = AppSettings.Default.CurrentLanguage;
            CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;

            // A null or unknown stored name makes culture creation throw, and the current thread's
            // UI culture is kept instead.
            try
            {
                currentCulture = CultureInfo.CreateSpecificCulture(currentLanguageName);
            }
            catch
            {
                //continue with currentCulture = Thread.CurrentThread.CurrentUICulture
            }
            string presentationLanguage = null;
            foreach (KeyValuePair<string, string> language in SupportedLanguages)
            {
                // Keys are compared as specific cultures, so a neutral key such as "fr" matches
                // the regional culture it expands to.
                if (CultureInfo.CreateSpecificCulture(language.Key).Equals(currentCulture))
                {
                    presentationLanguage = language.Key;
                    break;
                }
            }
            CurrentLanguage = presentationLanguage;
        }

        private void ApplyStartWithWindowsValue()
        {
            using (TaskService ts = new TaskService())
            {
                if (StartWithWindows)
                {
                    TaskDefinition autoRunTask = ts.NewTask();
                    autoRunTask.RegistrationInfo.Description = "Run " + ProductInfo.ProductName + " at start up.";

                    var user = WindowsIdentity.GetCurrent();

                    if (user != null)
                    {
                        // The logon trigger is limited to the current user; without an identity
                        // the task is registered without a trigger.
                        autoRunTask.Triggers.Add(new LogonTrigger { UserId = user.Name });
                    }
#pragma warning disable 612,618

                    // Runs the current executable with no arguments, using the application's base
                    // directory as its working directory.
                    autoRunTask.Actions.Add(new ExecAction(Application.ExecutablePath, null, AppDomain.CurrentDomain.BaseDirectory));
#pragma warning restore 612,618
                    // The UI needs administrator rights, so it starts elevated at logon.
                    autoRunTask.Principal.RunLevel = TaskRunLevel.Highest;
                    ts.RootFolder.RegisterTaskDefinition(AutoRunTaskName, autoRunTask);
                }
                else
                {
                    // The false argument lets a task that does not exist be skipped without an
                    // exception.
                    ts.RootFolder.DeleteTask(AutoRunTaskName, false);
                }
            }
        }
    }
}
