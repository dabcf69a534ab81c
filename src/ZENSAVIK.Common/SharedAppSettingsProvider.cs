/*
 * Settings are stored as name/value pairs in a single XML file under the machine-wide application
 * data folder. GetPropertyValues reads the whole file and fills in only the properties it finds
 * there. SetPropertyValues reloads the file, merges non-empty values over it, and rewrites the
 * whole file. One static lock covers both reading and writing the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZENSAVIK.Common
{
    /// <summary>
    /// Keeps AppSettings in one XML file under the common application data folder, so that the UI
    /// and the Notifier read and write the same values.
    /// </summary>
    public sealed class SharedAppSettingsProvider : SettingsProvider
    {
        /// <summary>
        /// This is a machine-wide folder, so every user of the computer shares the same file.
        /// </summary>
        private static readonly string SettingsFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "LANLETRA",
            "ZENSAVIK",
            "Settings.xml");

        /// <summary>
        /// The lock is static, so all provider instances in this process share it. It is reentrant,
        /// so Load can take it again while SetPropertyValues already holds it.
        /// </summary>
        private static readonly object FileLock = new object();

        public override string ApplicationName
        {
            get { return "ZENSAVIK"; }
            // The setter is ignored, so the name stays fixed.
            set { }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // The base Initialize rejects an empty name, so the class name is used instead.
            base.Initialize(string.IsNullOrEmpty(name) ? typeof(SharedAppSettingsProvider).Name : name, config);
        }

        /// <summary>
        /// A setting missing from the file keeps its default value.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            Dictionary<string, string> stored = Load();
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                string text;
                if (stored.TryGetValue(property.Name, out text))
                {
                    value.SerializedValue = text;
                }
                // Freshly loaded values are marked clean, so they are not counted as changes.
                value.IsDirty = false;
                values.Add(value);
            }

            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            lock (FileLock)
            {
                // The file is reloaded under the lock, so stored settings that are not in this
                // collection survive the rewrite.
                Dictionary<string, string> stored = Load();
                foreach (SettingsPropertyValue value in collection)
                {
                    // A setting never set has no serialized value (null, or empty under Mono): it
                    // stays out of the file and keeps its default.
                    string text = value.SerializedValue as string;
                    if (!string.IsNullOrEmpty(text))
                    {
                        stored[value.Name] = text;
                    }
                }

                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath));
                // The file is written as <settings><setting name="X">value</setting>…</settings>.
                new XDocument(
                    new XElement("settings",
                        stored.Select(x => new XElement("setting", new XAttribute("name", x.Key), x.Value))))
                    .Save(SettingsFilePath);
            }
        }

        private static Dictionary<string, string> Load()
        {
            lock (FileLock)
            {
                if (!File.Exists(SettingsFilePath))
                {
                    return new Dictionary<string, string>();
                }

                // ToDictionary throws if a name appears twice or if a setting has no name
                // attribute.
                return XDocument.Load(SettingsFilePath).Root
                    .Elements("setting")
                    .ToDictionary(x => (string)x.Attribute("name"), x => x.Value);
            }
        }
    }
}
