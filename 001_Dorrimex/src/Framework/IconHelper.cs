using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Dorrimex.Framework
{
    internal static class IconHelper
    {
        /// <summary>
        /// Copies the icon into a frozen WPF image, which may be made and used on any thread.
        /// </summary>
        public static BitmapSource ConvertIconToImageSource(this Icon icon)
        {
            var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
    }
}
