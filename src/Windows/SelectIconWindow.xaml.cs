/*
 * Lets the user pick a single icon image. At construction, each file under Resources\Icons in the
 * application base directory that loads as an icon is scanned, recursively, into defaultIcons, and
 * a file chosen with Browse can be loaded into customIcons. Each image at least 32x32 becomes an
 * IconDescription whose Tag is "fullpath;iconIndex;imageIndex". ApplyFilter copies the entries
 * that pass the name and size filters into the two *Filtered collections, and the list box shows
 * one of those, switched by the Default and Custom buttons. Select or a double click raises
 * DialogOk with the chosen icon, and closing is left to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Drawing.IconLib;

namespace WpfDock.Windows {
    public class SelectIconWindowEventArgs : EventArgs {
        public IconDescription SelectedIcon { get; set; }

        public SelectIconWindowEventArgs(IconDescription selectedIcon) {
            SelectedIcon = selectedIcon;
        }
    }

    /// <summary>
    /// Interaction logic for SelectIconWindow.xaml
    /// </summary>
    public partial class SelectIconWindow : Window {
        /// <summary>
        /// Every size item text in comboBoxSizes other than "*" and "Other" must be a key here, or
        /// the lookup in IconMatch throws KeyNotFoundException. The values for "*" and "Other" only
        /// take part in the Other loop.
        /// </summary>
        protected static readonly Dictionary<string, Size> KeyToSize = new Dictionary<string, Size>() {
            {"*", new Size()},
            {"32x32", new Size(32, 32)},
            {"48x48", new Size(48, 48)},
            {"64x64", new Size(64, 64)},
            {"96x96", new Size(96, 96)},
            {"128x128", new Size(128, 128)},
            {"256x256", new Size(256, 256)},
            {"Other", new Size(double.NaN, double.NaN)}
        };

        public event SelectIconWindowEventHandler DialogOk;

        /// <summary>
        /// Unfiltered results of scanning the built-in folder; customIcons holds the images of the
        /// one file loaded last.
        /// </summary>
        protected ObservableCollection<IconDescription> defaultIcons = new ObservableCollection<IconDescription>();

        protected ObservableCollection<IconDescription> customIcons = new ObservableCollection<IconDescription>();

        /// <summary>
        /// The filtered lists are the ones bound to listBoxIcons. ApplyFilter clears and refills
        /// them in place, so the binding stays valid and the list updates.
        /// </summary>
        protected ObservableCollection<IconDescription> defaultIconsFiltered =
            new ObservableCollection<IconDescription>();

        protected ObservableCollection<IconDescription> customIconsFiltered =
            new ObservableCollection<IconDescription>();

        /// <summary>
        /// One MultiIcon instance is reused, loaded again for each file before its icons are
        /// enumerated.
        /// </summary>
        protected MultiIcon multiIcon = new MultiIcon();

        public SelectIconWindow() {
            InitializeComponent();

            InitializeIcons();
            // Filtering needs comboBoxSizes to already have a selected item after
            // InitializeComponent, since IconMatch casts it and reads its content.
            ApplyFilter();
            listBoxIcons.ItemsSource = defaultIconsFiltered;
        }

        public SelectIconWindow(IconDescription icon)
            : this() {
            // Looks for an equal icon in the default list. FindIndex gives -1 when it is absent,
            // which as SelectedIndex leaves nothing selected.
            int findIndex = new List<IconDescription>((IEnumerable<IconDescription>) listBoxIcons.ItemsSource).FindIndex(
                delegate(IconDescription x) { return x.Equals(icon); });
            listBoxIcons.SelectedIndex = findIndex;
            if (listBoxIcons.SelectedItem != null) {
                listBoxIcons.ScrollIntoView(listBoxIcons.SelectedItem);
            }

            // Not among the defaults: if the icon has a tag, its origin file is loaded into the
            // custom list, the custom view is shown and the search runs again there.
            if (findIndex == -1 && icon.Tag != null && icon.Tag != "") {
                InitializeIcons(icon);
                ApplyFilter();
                buttonCustomIcons_Click(this, new RoutedEventArgs());
                findIndex = new List<IconDescription>((IEnumerable<IconDescription>) listBoxIcons.ItemsSource).FindIndex(
                    delegate(IconDescription x) { return x.Equals(icon); });
                listBoxIcons.SelectedIndex = findIndex;
                if (listBoxIcons.SelectedItem != null) {
                    listBoxIcons.ScrollIntoView(listBoxIcons.SelectedItem);
                }
            }
        }

        protected void ApplyFilter() {
            ApplyFilter(ref defaultIcons, ref defaultIconsFiltered);
            ApplyFilter(ref customIcons, ref customIconsFiltered);
        }

        protected void ApplyFilter(ref ObservableCollection<IconDescription> sourceList,
                                   ref ObservableCollection<IconDescription> targetList) {
            targetList.Clear();
            foreach (IconDescription icon in sourceList) {
                if (IconMatch(icon)) {
                    targetList.Add(icon);
                }
            }
        }

        protected bool IconMatch(IconDescription icon) {
            // File or Name match
            if (textBoxFilter.Text != null && textBoxFilter.Text != "") {
                Regex regEx = null;
                try {
                    // The filter is a case-insensitive, unanchored regex with * widened to .*, so
                    // "fold*x" matches "MyFolder_x.ico". Text that is not a valid pattern, such as
                    // "[", turns the text filter off instead of hiding everything.
                    regEx = new Regex(textBoxFilter.Text.Replace("*", ".*"), RegexOptions.IgnoreCase);
                } catch {
                    regEx = null;
                }

                // An icon passes when the pattern occurs in either its file name or its icon name.
                if (regEx != null && !regEx.IsMatch(icon.File) && !regEx.IsMatch(icon.Name)) {
                    return false;
                }
            }

            // Size match
            string comboBoxItemString = ((ComboBoxItem) comboBoxSizes.SelectedItem).Content.ToString();
            if (comboBoxItemString != null && comboBoxItemString != "" && comboBoxItemString != "*") {
                // Other keeps sizes that match no table entry, e.g. 40x40 or 72x72, and drops
                // 48x48.
                if (comboBoxItemString == "Other") {
                    foreach (Size size in KeyToSize.Values) {
                        if (icon.Size.Equals(size)) {
                            return false;
                        }
                    }
                } else if (!icon.Size.Equals(KeyToSize[comboBoxItemString])) {
                    return false;
                }
            }

            return true;
        }

        protected void InitializeIcons() {
            defaultIcons.Clear();
            // Rebuilds the default list from scratch, because the recursive overload only appends.
            InitializeIcons(new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources\\Icons")));
        }

        protected void InitializeIcons(DirectoryInfo di) {
            if (!di.Exists) {
                return;
            }

            FileInfo[] fileInfos = di.GetFiles();
            foreach (FileInfo fileInfo in fileInfos) {
                // A file that fails to load or enumerate is passed over silently, keeping any
                // images it had already added, so non-icon files do not stop the scan.
                try {
                    multiIcon.Load(fileInfo.FullName);
                    int iconIndex = 0;
                    foreach (SingleIcon singleIcon in multiIcon) {
                        int imageIndex = 0;
                        foreach (IconImage iconImage in singleIcon) {
                            // Images smaller than 32 on either side are skipped but still counted,
                            // so imageIndex stays the image's position in the file. For example,
                            // with 16x16 then 32x32 in the first icon, the kept image gets the tag
                            // "path;0;1".
                            if (iconImage.Size.Width < 32 || iconImage.Size.Height < 32) {
                                ++imageIndex;
                                continue;
                            }

                            defaultIcons.Add(new IconDescription(fileInfo.Name, singleIcon.Name,
                                                                 iconImage.Icon, iconImage.Size.ToSize(),
                                                                 iconImage.PixelFormat,
                                                                 fileInfo.FullName + ";" + iconIndex + ";" + imageIndex));
                            ++imageIndex;
                        }

                        ++iconIndex;
                    }
                } catch {
                }
            }

            // Subfolders are scanned after the folder's own files, depth first.
            DirectoryInfo[] directoryInfos = di.GetDirectories();
            foreach (DirectoryInfo directoryInfo in directoryInfos) {
                InitializeIcons(directoryInfo);
            }
        }

        protected void InitializeIcons(string filePath) {
            FileInfo fileInfo = new FileInfo(filePath);
            // A missing path returns before customIcons is cleared, so the previous custom list
            // stays.
            if (!fileInfo.Exists) {
                return;
            }

            try {
                customIcons.Clear();
                multiIcon.Load(fileInfo.FullName);
                int iconIndex = 0;
                foreach (SingleIcon singleIcon in multiIcon) {
                    int imageIndex = 0;
                    foreach (IconImage iconImage in singleIcon) {
                        if (iconImage.Size.Width < 32 || iconImage.Size.Height < 32) {
                            ++imageIndex;
                            continue;
                        }

                        customIcons.Add(new IconDescription(fileInfo.Name, singleIcon.Name,
                                                            iconImage.Icon, iconImage.Size.ToSize(),
                                                            iconImage.PixelFormat,
                                                            fileInfo.FullName + ";" + iconIndex + ";" + imageIndex));
                        ++imageIndex;
                    }

                    ++iconIndex;
                }
            } catch {
                // The list was cleared first, so after a failure it holds only the images added
                // before the error.
                MessageBox.Show(this, "Unsupported file", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        protected void InitializeIcons(IconDescription icon) {
            // A tag without ';' carries no origin file, so nothing is loaded.
            if (icon.Tag.IndexOf(';') == -1) {
                return;
            }

            string originFile = IconDescription.GetTagPath(icon.Tag);
            InitializeIcons(originFile);
        }

        protected void SelectIcon() {
            // Guards double clicks made with no selection; at that point the Select button is
            // already disabled by listBoxIcons_SelectionChanged.
            if (listBoxIcons.SelectedIndex == -1) {
                MessageBox.Show(this, "No icon selected", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }
            IconDescription selectedIcon = (IconDescription) listBoxIcons.SelectedItem;

            // Leaves the window open, so subscribers have to close it.
            OnDialogOk(new SelectIconWindowEventArgs(selectedIcon));
        }

        protected virtual void OnDialogOk(SelectIconWindowEventArgs e) {
            if (DialogOk != null) {
                DialogOk(this, e);
            }
        }

        private void Expander_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            SelectIcon();
        }

        private void buttonDefaultIcons_Click(object sender, RoutedEventArgs e) {
            buttonDefaultIcons.IsChecked = true;
            buttonCustomIcons.IsChecked = false;
            listBoxIcons.ItemsSource = defaultIconsFiltered;
            // Browse applies only to the custom list, so it is hidden in the default view.
            buttonBrowse.Visibility = Visibility.Collapsed;
        }

        private void buttonCustomIcons_Click(object sender, RoutedEventArgs e) {
            buttonDefaultIcons.IsChecked = false;
            buttonCustomIcons.IsChecked = true;
            listBoxIcons.ItemsSource = customIconsFiltered;
            buttonBrowse.Visibility = Visibility.Visible;
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Executable files (*.exe)|*.exe|" +
                            "Dynamic link library files (*.dll)|*.dll|" +
                            "Icon files (*.ico)|*.ico|" +
                            "Icon library files (*.icl)|*.icl|" +
                            "All supported files (*.exe, *.dll, *.ico, *.icl)|*.exe;*.dll;*.ico;*.icl|" +
                            "All files (*.*)|*.*";
            dialog.InitialDirectory = Environment.CurrentDirectory;
            dialog.Multiselect = false;
            // FileOk fires when the user confirms a file, before ShowDialog returns. The file
            // replaces the custom list and the filters are reapplied, while the current view stays
            // as it is.
            dialog.FileOk += delegate
            {
                                 InitializeIcons(dialog.FileName);
                                 ApplyFilter();
                             };
            dialog.ShowDialog(this);
        }

        private void buttonSelect_Click(object sender, RoutedEventArgs e) {
            SelectIcon();
        }

        private void listBoxIcons_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Keeps Select usable only while something is selected.
            buttonSelect.IsEnabled = (listBoxIcons.SelectedIndex != -1);
        }

        private void comboBoxSizes_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Both filter controls refilter the default and custom lists together, so switching
            // views later shows content that is already filtered.
            ApplyFilter();
        }

        private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e) {
            ApplyFilter();
        }
    }
}
