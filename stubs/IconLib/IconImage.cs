// Part of the replacement for the System.Drawing.IconLib library (see MultiIcon.cs).
using System.Drawing.Imaging;
using System.IO;

namespace System.Drawing.IconLib
{
    /// <summary>
    /// One image of an icon, as an Icon of its own.
    /// </summary>
    public class IconImage
    {
        /// <summary>
        /// Reads a directory entry of an .ico file or of a group icon resource: both begin with
        /// width, height, colour count, a reserved byte, planes, bit count and the image's length.
        /// </summary>
        internal IconImage(byte[] directory, int entry, byte[] image)
        {
            // A width or height of 0 means 256.
            Size = new Size(directory[entry] == 0 ? 256 : directory[entry], directory[entry + 1] == 0 ? 256 : directory[entry + 1]);
            PixelFormat = ToPixelFormat(BitConverter.ToUInt16(directory, entry + 6));

            // An .ico file that holds this image alone.
            byte[] file = new byte[22 + image.Length];
            file[2] = 1;
            file[4] = 1;
            Array.Copy(directory, entry, file, 6, 12);
            BitConverter.GetBytes(22).CopyTo(file, 18);
            image.CopyTo(file, 22);
            Icon = new Icon(new MemoryStream(file));
        }

        public Icon Icon { get; private set; }

        public Size Size { get; private set; }

        public PixelFormat PixelFormat { get; private set; }

        private static PixelFormat ToPixelFormat(int bitCount)
        {
            switch (bitCount)
            {
                case 1: return PixelFormat.Format1bppIndexed;
                case 4: return PixelFormat.Format4bppIndexed;
                case 8: return PixelFormat.Format8bppIndexed;
                case 16: return PixelFormat.Format16bppRgb555;
                case 24: return PixelFormat.Format24bppRgb;
                case 32: return PixelFormat.Format32bppArgb;
                default: return PixelFormat.Undefined;
            }
        }
    }
}
