using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZENSAVIK.Common.WPF
{
    public static class Utils
    {
        /// <summary>
        /// Loads an image from the running application's resources; the path may use forward or
        /// back slashes, as in "Resources\Images\backup.png".
        /// </summary>
        public static ImageSource CreateBitmap(string path)
        {
            var uri = new Uri("pack://application:,,,/" + path.Replace('\\', '/').TrimStart('/'), UriKind.Absolute);
            return new BitmapImage(uri);
        }
    }
}
