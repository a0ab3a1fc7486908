// Part of the replacement for the System.Drawing.IconLib library (see MultiIcon.cs).
using System.Collections;
using System.Collections.Generic;

namespace System.Drawing.IconLib
{
    /// <summary>
    /// One icon group: the images of one icon in its sizes and formats.
    /// </summary>
    public class SingleIcon : IEnumerable<IconImage>
    {
        private readonly List<IconImage> images = new List<IconImage>();

        internal SingleIcon(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IconImage this[int index]
        {
            get { return images[index]; }
        }

        internal void Add(IconImage image)
        {
            images.Add(image);
        }

        public IEnumerator<IconImage> GetEnumerator()
        {
            return images.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
