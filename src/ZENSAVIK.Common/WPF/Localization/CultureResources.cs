using System;
using System.Globalization;
using System.Windows.Data;
using ZENSAVIK.Common.Resources.Strings;

namespace ZENSAVIK.Common.WPF.Localization
{
    /// <summary>
    /// The Text resources behind a data provider: changing the culture refreshes it, and whoever
    /// follows its DataChanged shows the new language.
    /// </summary>
    public static class CultureResources
    {
        /// <summary>
        /// Held as an object, so that this class loads where WPF is not there (Mono).
        /// </summary>
        private static object _resourceProvider;

        /// <summary>
        /// Whether WPF is there to hold the provider; where it is not, nothing follows the culture.
        /// </summary>
        public static bool IsAvailable
        {
            get { return Type.GetType("System.Windows.Data.ObjectDataProvider, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null; }
        }

        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                if (_resourceProvider == null)
                {
                    _resourceProvider = new ObjectDataProvider { ObjectInstance = new Text() };
                }
                return (ObjectDataProvider)_resourceProvider;
            }
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            Text.Culture = culture;
            ResourceProvider.Refresh();
        }
    }
}
