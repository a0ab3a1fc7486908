/*
 * Loads a dock skin from a text file whose trimmed content is a single <Skin> element. The Title,
 * Description, Author, Email and Www children become string properties, and the Style child is
 * turned into a WPF ResourceDictionary. The constructor works in a fixed order: it checks the
 * file, scans it with XmlReader, then parses the rewritten Style markup with XamlReader.
 * GetStreamForXamlReader wraps the Style body in a dictionary that gives DockButtonContent a
 * control template. It also rewrites ${...} placeholders into bindings on the templated parent.
 * Read, XML and XAML errors are rethrown as ArgumentException.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using WpfDock.Controls;
using WpfDock.Properties;

namespace WpfDock.Classes {
    internal class Skin {
        /// <summary>
        /// Opening half of the wrapper that takes the place of the leading &lt;Style&gt; tag: a
        /// resource dictionary with the local namespaces, and a Style whose Template setter holds a
        /// ControlTemplate for DockButtonContent. endData closes these in reverse order, so the two
        /// strings must change together.
        /// </summary>
        private const string beginData =
           @"
            <ResourceDictionary xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:local=""clr-namespace:WpfDock;assembly=WpfDock"" xmlns:localctrl=""clr-namespace:WpfDock.Controls;assembly=WpfDock"">
                <Style TargetType=""{x:Type localctrl:DockButtonContent}""><Setter Property=""Template""><Setter.Value>
                    <ControlTemplate TargetType=""{x:Type localctrl:DockButtonContent}"">
            ";
        private const string endData =
           @"
                    </ControlTemplate>
                </Setter.Value></Setter></Style>
            </ResourceDictionary>
            ";

        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Author { get; private set; }
        public string Email { get; private set; }
        public string Www { get; private set; }
        public ResourceDictionary Style { get; private set; }

        public Skin(string filename) {
            if (!File.Exists(filename))
                throw new ArgumentException("Specified file wasn't found");

            string data = null;
            try {
                using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
                    using (TextReader textReader = new StreamReader(fileStream)) {
                        // Trimmed so the StartsWith/EndsWith format check below is not tripped by
                        // leading or trailing whitespace and newlines.
                        data = textReader.ReadToEnd().Trim();
                    }
                }
            } catch (Exception e) {
                throw new ArgumentException("Can't read file", e);
            }

            if (data == null)
                throw new ArgumentException("Can't read file");
            if (data.Length == 0)
                throw new ArgumentException("File is empty");
            if (!data.StartsWith("<Skin>") ||
                !data.EndsWith("</Skin>"))
                throw new ArgumentException("Wrong file format");

            try {
                string style = null;
                using (XmlReader reader = XmlReader.Create(GetStreamForXmlReader(data))) {
                    // Each branch that reads an element goes back to the loop head with continue,
                    // because ReadElementContentAsString and ReadOuterXml already move the reader
                    // past the element; calling Read as well would skip the next node. Unknown
                    // elements and non-element nodes fall through to Read, and a repeated element
                    // overwrites the earlier value.
                    while (!reader.EOF) {
                        if (reader.NodeType == XmlNodeType.Element) {
                            switch (reader.Name) {
                                case "Title":
                                    Title = reader.ReadElementContentAsString();
                                    continue;

                                case "Description":
                                    Description = reader.ReadElementContentAsString();
                                    continue;

                                case "Author":
                                    Author = reader.ReadElementContentAsString();
                                    continue;

                                case "Email":
                                    Email = reader.ReadElementContentAsString();
                                    continue;

                                case "Www":
                                    Www = reader.ReadElementContentAsString();
                                    continue;

                                case "Style":
                                    // Keeps the tags themselves, e.g. "<Style>...</Style>",
                                    // because GetStreamForXamlReader matches on them.
                                    style = reader.ReadOuterXml();
                                    continue;
                            }
                        }
                        reader.Read();
                    }
                }

                Style = (ResourceDictionary) XamlReader.Load(GetStreamForXamlReader(style));
            } catch (XmlException e) {
                throw new ArgumentException("Wrong file format", e);
            } catch (XamlParseException e) {
                throw new ArgumentException("Wrong file format", e);
            }
        }

        private Stream GetStreamForXmlReader(string data) {
            return new MemoryStream(Encoding.UTF8.GetBytes(data));
        }

        private Stream GetStreamForXamlReader(string data) {
            // Anchored, so only a <Style> at the very start and a </Style> at the very end are
            // replaced, and the wrapper goes round the whole body.
            data = new Regex(@"^<Style>").Replace(data, beginData);
            data = new Regex(@"</Style>$").Replace(data, endData);
            // Turns a dotted placeholder into a binding, e.g. ${Icon.Width} becomes {Binding
            // Path=Icon.Width, RelativeSource={RelativeSource TemplatedParent}}, so the template
            // reads properties of the DockButtonContent it is applied to.
            data = new Regex(@"\$\{([\w]+(?:\.[\w]+)*)\}").Replace(data, "{Binding Path=$1, RelativeSource={RelativeSource TemplatedParent}}");
            data = data.Trim();

            return new MemoryStream(Encoding.UTF8.GetBytes(data));
        }
    }
}
