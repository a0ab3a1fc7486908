/*
 * Turns an IconDescription into display text of the form "File (Name), WxH, Color" and returns
 * null for any other value. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WpfDock
{
    public class IconDescriptionToNameConverter : IValueConverter
    {
        #region Converting

        /// <summary>
        /// Converts an icon descriptor to string, deriving it from name and sizes.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IconDescription))
                return null;

            IconDescription desc = (IconDescription)value;

            String result = "";

            if (desc.Name != null)
                result = desc.Name;
            // For example, File "a.dll", Name "Folder", a 32x32 size and Format32bppArgb give
            // "a.dll (Folder), 32x32, Format32bppArgb". An empty Name gives "a.dll, 32x32, ...",
            // and a null File leaves the Name alone.
            if (desc.File != null)
                result = desc.File + (result == "" ? "" : " (" + result + ")");

            result = result + ", " + desc.Size.Width + "x" + desc.Size.Height;
            // A pixel format of zero is left out, and any other format is appended by its enum
            // name.
            if (desc.Color != 0)
                result = result + ", " + desc.Color;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
