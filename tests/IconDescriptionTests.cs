/*
 * Checks that IconDescription.FromString reads back the string form that ToString gives. The tests
 * build small .ico files in the temp folder and read them. Strings that cannot be read must give
 * null instead of an exception. A description whose tagged file is missing must equal the default
 * icon.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace WpfDock.Tests
{
    public class IconDescriptionTests
    {
        /// <summary>
        /// Writes an .ico file with blank 32 bpp images of the given sizes.
        /// </summary>
        private static string WriteIco(params int[] sizes)
        {
            // A GUID name keeps each test's file apart from the others.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ico");
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write((ushort)0);
                writer.Write((ushort)1);
                writer.Write((ushort)sizes.Length);
                // Image data starts after the 6-byte header and one 16-byte directory entry for
                // each image.
                int offset = 6 + 16 * sizes.Length;
                foreach (int size in sizes)
                {
                    // For size 16 this is 40 + 16*16*4 + 64 = 1128 bytes: a 40-byte bitmap header,
                    // the 32 bpp pixels, then the mask.
                    int length = 40 + size * size * 4 + MaskLength(size);
                    writer.Write((byte)size);
                    writer.Write((byte)size);
                    // Colour count 0 and the reserved byte, written as one zero ushort.
                    writer.Write((ushort)0);
                    writer.Write((ushort)1);
                    writer.Write((ushort)32);
                    writer.Write(length);
                    writer.Write(offset);
                    offset += length;
                }
                foreach (int size in sizes)
                {
                    writer.Write(40);
                    writer.Write(size);
                    // The height is doubled because an icon bitmap's height covers both the colour
                    // image and the mask beneath it.
                    writer.Write(size * 2);
                    writer.Write((ushort)1);
                    writer.Write((ushort)32);
                    writer.Write(new byte[24]);
                    writer.Write(new byte[size * size * 4 + MaskLength(size)]);
                }
            }
            return path;
        }

        /// <summary>
        /// The transparency mask has a bit a pixel, its rows padded to four bytes.
        /// </summary>
        private static int MaskLength(int size)
        {
            // Rows are padded to whole four-byte words. For size 16, (16 + 31) / 32 * 4 = 4 bytes
            // a row, 64 in all; for size 32 it is 128.
            return size * ((size + 31) / 32 * 4);
        }

        [Fact]
        public void FromStringReadsTheImageThatToStringNames()
        {
            string path = WriteIco(16, 32);
            // With the file written as 16 then 32, the trailing 1 picks the second image, the
            // 32-pixel one that the assertions expect.
            IconDescription icon = IconDescription.FromString("WpfDock.IconDescription [" + path + ";0;1]");

            Assert.Equal(Path.GetFileName(path), icon.File);
            Assert.Equal(Path.GetFileNameWithoutExtension(path), icon.Name);
            Assert.Equal(new System.Windows.Size(32, 32), icon.Size);
            Assert.Equal(PixelFormat.Format32bppArgb, icon.Color);
            Assert.Equal(32, icon.Icon.Width);
            Assert.Equal("WpfDock.IconDescription [" + path + ";0;1]", icon.ToString());
        }

        [Fact]
        public void FromStringGivesNullForWhatItCannotRead()
        {
            string path = WriteIco(32);

            // A missing file, a first index past the only group, a second index past the only
            // image, a non-numeric field and a bare path without the wrapper each give null.
            Assert.Null(IconDescription.FromString("WpfDock.IconDescription [" + path + ".missing;0;0]"));
            Assert.Null(IconDescription.FromString("WpfDock.IconDescription [" + path + ";1;0]"));
            Assert.Null(IconDescription.FromString("WpfDock.IconDescription [" + path + ";0;1]"));
            Assert.Null(IconDescription.FromString("WpfDock.IconDescription [" + path + ";zero;0]"));
            Assert.Null(IconDescription.FromString(path));
        }

        [Fact]
        public void ATagWhoseFileIsMissingGivesTheDefaultIcon()
        {
            // The tag's file does not exist, so the description turns into the default icon. It
            // then shares that icon's file and the very same Icon instance.
            IconDescription icon = new IconDescription("a.ico", "a", null, new System.Windows.Size(32, 32), PixelFormat.Format32bppArgb, "missing.ico;0;0");

            Assert.Equal(IconDescription.DefaultIcon, icon);
            Assert.Equal(IconDescription.DefaultIcon.File, icon.File);
            Assert.Same(IconDescription.DefaultIcon.Icon, icon.Icon);
            Assert.NotNull(icon.Icon);
        }
    }
}
