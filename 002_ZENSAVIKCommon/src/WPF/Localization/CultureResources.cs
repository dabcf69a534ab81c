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
        private static readonly ObjectDataProvider Provider = new ObjectDataProvider { ObjectInstance = new Text() };

        public static ObjectDataProvider ResourceProvider
        {
            get { return Provider; }
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            Text.Culture = culture;
            ResourceProvider.Refresh();
        }
    }
}
