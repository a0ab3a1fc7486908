using System;
using System.IO;
using System.Drawing;
using System.Windows;
using System.Drawing.Imaging;
using System.Drawing.IconLib;
using System.Text.RegularExpressions;
using WpfDock.Properties;
using Size = System.Windows.Size;

namespace WpfDock
{
    /// <summary>
    /// A class describing an icon. It uses properties that shortly describe an icon
    /// </summary>
    public class IconDescription : IEquatable<IconDescription>, ICloneable
    {
        #region Static

        /// <summary>
        /// Regular expression for detecting an icon descriptor's string
        /// </summary>
        public static readonly Regex IconDescriptionFormat = new Regex(@"^WpfDock.IconDescription \[(.*);(.*);(.*)\]$");

        /// <summary>
        /// The default icon description
        /// </summary>
        public static readonly IconDescription DefaultIcon = new IconDescription
        {
            Name = "",
            File = "DefaultIcon",
            Icon = Resources.DefaultIcon,
            Size = new Size(256, 256),
            Color = PixelFormat.Format32bppArgb,
            Tag = ""
        };

        #endregion

        #region Properties

        /// <summary>
        /// The tag attribute. Currently the icon descriptor is stored as a string.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// The name of the file from which this icon was extracted, e.g. somedll.dll
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// The user-friendly attribute of an icon
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The actual icon itself
        /// </summary>
        public Icon Icon { get; set; }

        /// <summary>
        /// The size of the icon
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// The color format of an icon
        /// </summary>
        public PixelFormat Color { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Lets the static DefaultIcon be built with an object initializer, without the file check
        /// that the public constructor runs.
        /// </summary>
        protected IconDescription()
        { }

        /// <summary>
        /// The first constructor. Uses icon's attributes to put into the icon descriptor.
        /// </summary>
        /// <param name="file">An icon's source file</param>
        /// <param name="name">An icon's name. Can be null.</param>
        /// <param name="icon">An icon itself</param>
        /// <param name="size">An icon's size</param>
        /// <param name="color">An icon's pixel format</param>
        /// <param name="tag">An icon's string</param>
        public IconDescription(String file, String name, Icon icon, Size size, PixelFormat color, String tag)
        {
            // A null tag, a tag with fewer than two ';' (GetTagPath throws) or an invalid path all
            // land in the catch and count as missing.
            bool exists = true;
            try
            {
                exists = new FileInfo(GetTagPath(tag)).Exists;
            }
            catch
            {
                exists = false;
            }

            // A missing file turns the whole description into a copy of DefaultIcon, whatever was
            // passed in. Its Tag is then "", so it equals DefaultIcon.
            if (!exists)
            {
                File = IconDescription.DefaultIcon.File;
                Name = IconDescription.DefaultIcon.Name;
                Icon = IconDescription.DefaultIcon.Icon;
                Size = IconDescription.DefaultIcon.Size;
                Color = IconDescription.DefaultIcon.Color;
                Tag = IconDescription.DefaultIcon.Tag;

                return;
            }

            File = file;
            Name = name;
            Icon = icon;
            Size = size;
            Color = color;
            Tag = tag;
        }

        /// <summary>
        /// The copy constructor. Uses an existing icon descriptor to initialize this object.
        /// </summary>
        /// <param name="other">An existing icon descriptor</param>
        public IconDescription(IconDescription other)
        {
            // This skips the file check, and the Icon reference is shared with the source rather
            // than duplicated.
            File = other.File;
            Name = other.Name;
            Icon = other.Icon;
            Size = other.Size;
            Color = other.Color;
            Tag = other.Tag;
        }

        #endregion

        #region Interface overrides

        /// <summary>
        /// Checks whether the two icon descriptors are equal by comparing the icon descriptor's string.
        /// </summary>
        /// <param name="other">Another icon descriptor</param>
        public bool Equals(IconDescription other)
        {
            // Equality depends only on Tag, so two descriptions with the same tag are equal even
            // if their names, sizes or icons differ.
            if (other == null)
                return false;
            return Tag.Equals(other.Tag);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The path of an icon's tag "path;icon index;image index": all before its last two ';', so
        /// a path may hold ';' itself. Throws when the tag has fewer than two ';'.
        /// </summary>
        public static string GetTagPath(string tag)
        {
            return tag.Substring(0, tag.LastIndexOf(';', tag.LastIndexOf(';') - 1));
        }

        /// <summary>
        /// Cloning
        /// </summary>
        public object Clone()
        {
            return new IconDescription(this);
        }

        /// <summary>
        /// Converting to string
        /// </summary>
        public override string ToString()
        {
            // base.ToString() yields "WpfDock.IconDescription". A tag "icons.dll;3;1" therefore
            // gives "WpfDock.IconDescription [icons.dll;3;1]", which matches IconDescriptionFormat
            // and can be read back by FromString.
            return base.ToString() + " [" + Tag + "]";
        }

        /// <summary>
        /// Converting from string
        /// </summary>
        public static IconDescription FromString(String s)
        {
            // (.*) is greedy, so a path containing ';' still parses. For "a;b;5;1" the groups are
            // "a;b", "5" and "1".
            Match m = IconDescriptionFormat.Match(s);
            if (m == null || m.Groups.Count != 4)
                return null;

            try
            {
                string fn = m.Groups[1].Value;
                // Non-numeric fields throw here and end in the catch, which returns null.
                int iconIndex = int.Parse(m.Groups[2].Value);
                int imageIndex = int.Parse(m.Groups[3].Value);

                if (fn == null)
                    return null;

                FileInfo file = new FileInfo(fn);
                if (!file.Exists)
                    return null;

                MultiIcon mi = new MultiIcon();
                // A file that cannot be loaded, or an index outside the file's icons or images,
                // also ends in the catch and returns null.
                mi.Load(file.FullName);
                SingleIcon si = mi[iconIndex];
                IconImage ii = si[imageIndex];

                // The tag is rebuilt as "full path;icon index;image index", the same form FromString
                // reads. The constructor then checks that path again.
                return new IconDescription(file.Name, si.Name, ii.Icon, ii.Size.ToSize(), ii.PixelFormat, file.FullName + ";" + iconIndex + ";" + imageIndex);
            }
            catch { }

            return null;
        }

        #endregion
    }
}
