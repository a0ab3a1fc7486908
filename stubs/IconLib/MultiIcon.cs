// A replacement for the System.Drawing.IconLib library, which no package registry serves. It holds
// only what WpfDock calls: the icons of .ico files and of PE files (.exe, .dll, .icl).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Drawing.IconLib
{
    /// <summary>
    /// The icons of one file: a SingleIcon for each icon group.
    /// </summary>
    public class MultiIcon : IEnumerable<SingleIcon>
    {
        private const string IconType = "3";
        private const string GroupIconType = "14";

        private readonly List<SingleIcon> icons = new List<SingleIcon>();

        public SingleIcon this[int index]
        {
            get { return icons[index]; }
        }

        /// <summary>
        /// Reads the icons of an .ico or a PE file, in place of those read before. Any other file
        /// throws.
        /// </summary>
        public void Load(string fileName)
        {
            icons.Clear();
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length >= 6 && BitConverter.ToUInt16(data, 0) == 0 && BitConverter.ToUInt16(data, 2) == 1)
                LoadIco(data, Path.GetFileNameWithoutExtension(fileName));
            else if (data.Length >= 64 && data[0] == 'M' && data[1] == 'Z')
                LoadPE(data);
            else
                throw new InvalidDataException("Unsupported file");
        }

        /// <summary>
        /// An .ico file is one group: a directory of 16-byte entries, each with the offset of its
        /// image.
        /// </summary>
        private void LoadIco(byte[] data, string name)
        {
            SingleIcon icon = new SingleIcon(name);
            int count = BitConverter.ToUInt16(data, 4);
            for (int i = 0; i < count; i++)
            {
                int entry = 6 + 16 * i;
                icon.Add(new IconImage(data, entry, Slice(data, BitConverter.ToInt32(data, entry + 12), BitConverter.ToInt32(data, entry + 8))));
            }
            icons.Add(icon);
        }

        /// <summary>
        /// A PE file keeps each group as a group icon resource, a directory of 14-byte entries
        /// that name their images by the id of an icon resource.
        /// </summary>
        private void LoadPE(byte[] data)
        {
            int header = BitConverter.ToInt32(data, 0x3C);
            if (BitConverter.ToUInt32(data, header) != 0x4550)
                throw new InvalidDataException("Not a PE file");
            int optionalHeader = header + 24;
            int sections = optionalHeader + BitConverter.ToUInt16(data, header + 20);
            // The resource table is the third data directory, which follows 96 bytes of a PE32
            // optional header or 112 bytes of a PE32+ one.
            int resourceRva = BitConverter.ToInt32(data, optionalHeader + (BitConverter.ToUInt16(data, optionalHeader) == 0x20B ? 112 : 96) + 16);

            int rvaToOffset = -1;
            for (int i = 0; i < BitConverter.ToUInt16(data, header + 6); i++)
            {
                int section = sections + 40 * i;
                int address = BitConverter.ToInt32(data, section + 12);
                if (resourceRva >= address && resourceRva < address + Math.Max(BitConverter.ToInt32(data, section + 8), BitConverter.ToInt32(data, section + 16)))
                    rvaToOffset = BitConverter.ToInt32(data, section + 20) - address;
            }
            if (resourceRva == 0 || rvaToOffset == -1)
                throw new InvalidDataException("No resources");

            int root = resourceRva + rvaToOffset;
            Dictionary<string, int> types = Entries(data, root, root);
            int iconDirectory, groupDirectory;
            // A file without icons has no groups.
            if (!types.TryGetValue(IconType, out iconDirectory) || !types.TryGetValue(GroupIconType, out groupDirectory))
                return;
            Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
            foreach (KeyValuePair<string, int> image in Entries(data, root, iconDirectory))
                images[image.Key] = Resource(data, root, image.Value, rvaToOffset);

            foreach (KeyValuePair<string, int> group in Entries(data, root, groupDirectory))
            {
                byte[] directory = Resource(data, root, group.Value, rvaToOffset);
                SingleIcon icon = new SingleIcon(group.Key);
                for (int i = 0; i < BitConverter.ToUInt16(directory, 4); i++)
                {
                    int entry = 6 + 14 * i;
                    icon.Add(new IconImage(directory, entry, images[BitConverter.ToUInt16(directory, entry + 12).ToString()]));
                }
                icons.Add(icon);
            }
        }

        /// <summary>
        /// The entries of a resource directory, by name or id, each with the offset of the
        /// directory or data entry that it points to.
        /// </summary>
        private static Dictionary<string, int> Entries(byte[] data, int root, int directory)
        {
            Dictionary<string, int> entries = new Dictionary<string, int>();
            int count = BitConverter.ToUInt16(data, directory + 12) + BitConverter.ToUInt16(data, directory + 14);
            for (int i = 0; i < count; i++)
            {
                int entry = directory + 16 + 8 * i;
                uint name = BitConverter.ToUInt32(data, entry);
                // A name is a length-prefixed UTF-16 string; an id is a number.
                string key = name.ToString();
                if ((name & 0x80000000) != 0)
                {
                    int offset = root + (int)(name & 0x7FFFFFFF);
                    key = System.Text.Encoding.Unicode.GetString(data, offset + 2, 2 * BitConverter.ToUInt16(data, offset));
                }
                entries[key] = root + (int)(BitConverter.ToUInt32(data, entry + 4) & 0x7FFFFFFF);
            }
            return entries;
        }

        /// <summary>
        /// The data of a resource, from its first language.
        /// </summary>
        private static byte[] Resource(byte[] data, int root, int directory, int rvaToOffset)
        {
            int dataEntry = Entries(data, root, directory).Values.First();
            return Slice(data, BitConverter.ToInt32(data, dataEntry) + rvaToOffset, BitConverter.ToInt32(data, dataEntry + 4));
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            byte[] slice = new byte[length];
            Array.Copy(data, offset, slice, 0, length);
            return slice;
        }

        public IEnumerator<SingleIcon> GetEnumerator()
        {
            return icons.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
