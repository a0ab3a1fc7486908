using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace WpfDock
{
    /// <summary>
    /// One-way converter from an icon to an image source that WPF can show; ConvertBack always
    /// throws.
    /// </summary>
    public class IconToImageSourceConverter : IValueConverter
    {
        #region Converting

        /// <summary>
        /// Converts a System.Drawing.Icon to an image source of the same size.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Icon))
                return null;

            return Imaging.CreateBitmapSourceFromHIcon(((Icon)value).Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
