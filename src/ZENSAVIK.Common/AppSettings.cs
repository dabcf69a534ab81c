/*
 * Holds the application's configuration values as one shared settings object whose values are read
 * and stored through SharedAppSettingsProvider. Default hands out a single synchronized instance,
 * and each property reads or writes one named entry through the base indexer. The
 * application-scoped poll interval is read-only, while the user-scoped values can be set at run
 * time.
 */
namespace ZENSAVIK.Common {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0" +
        ".0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(SharedAppSettingsProvider))]
    public sealed class AppSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the instance so that access from several
        /// threads is serialized, and Default returns this one wrapper to every caller.
        /// </summary>
        private static AppSettings defaultInstance = ((AppSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings())));
        
        public AppSettings() {
        }
        
        /// <summary>
        /// Callers should use this instance and not construct new ones, so that every part of the
        /// program reads and writes the same values.
        /// </summary>
        public static AppSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        /// <summary>
        /// An application-scoped value gets no setter. "00:00:01" parses as hours:minutes:seconds,
        /// which gives a default of one second.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:00:01")]
        public global::System.TimeSpan BackupServicePollInterval {
            get {
                // The indexer returns object, so if the stored value has a different type, this
                // cast throws InvalidCastException.
                return ((global::System.TimeSpan)(this["BackupServicePollInterval"]));
            }
        }
        
        /// <summary>
        /// Values of user-scoped settings can be changed per user through their setters.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool HideWhenMinimized {
            get {
                return ((bool)(this["HideWhenMinimized"]));
            }
            set {
                this["HideWhenMinimized"] = value;
            }
        }
        
        /// <summary>
        /// Until a value is assigned, the getter returns the literal default string "N/A".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("N/A")]
        public string CurrentLanguage {
            get {
                return ((string)(this["CurrentLanguage"]));
            }
            set {
                this["CurrentLanguage"] = value;
            }
        }
        
        /// <summary>
        /// The byte type limits stored values to 0–255. The default is 30.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public byte PcHeathTaskReservedTime {
            get {
                return ((byte)(this["PcHeathTaskReservedTime"]));
            }
            set {
                this["PcHeathTaskReservedTime"] = value;
            }
        }
        
        /// <summary>
        /// Until a value is assigned, the getter returns the default string "Win 7".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Win 7")]
        public string WindowsBehavior {
            get {
                return ((string)(this["WindowsBehavior"]));
            }
            set {
                this["WindowsBehavior"] = value;
            }
        }
    }
}
