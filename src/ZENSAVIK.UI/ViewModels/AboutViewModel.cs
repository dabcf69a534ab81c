using System.Reflection;
using ZENSAVIK.Common.Resources.Strings;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// The About panel: the product, its version and copyright, from the UI assembly.
    /// </summary>
    public sealed class AboutViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Taken from this type, so the values are the UI assembly's whichever assembly reads them.
        /// </summary>
        private static readonly Assembly UiAssembly = typeof(AboutViewModel).Assembly;

        public string About
        {
            get { return Text.AboutLabel; }
        }

        public string AssemblyProduct
        {
            get { return ProductInfo.ProductName; }
        }

        public string VersionLabel
        {
            get { return Text.VersionLabel; }
        }

        public string AssemblyVersion
        {
            // All four parts of the assembly version, such as 1.2.0.0.
            get { return UiAssembly.GetName().Version.ToString(); }
        }

        public string AssemblyCopyright
        {
            get
            {
                var copyright = UiAssembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
                return copyright != null ? copyright.Copyright : null;
            }
        }
    }
}
