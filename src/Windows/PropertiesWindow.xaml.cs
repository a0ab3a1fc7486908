/*
 * Dialog for one dock button's icon, target path, title and tooltip. The constructors fill the
 * fields, and Browse and Change Icon edit them through a file dialog and a SelectIconWindow. OK
 * reports all four values in a PropertiesWindowEventArgs through DialogOk, while Cancel closes the
 * window without raising it.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace WpfDock.Windows {
    public class PropertiesWindowEventArgs : EventArgs {
        public IconDescription SelectedIcon { get; set; }
        public string SelectedTarget { get; set; }
        public string SelectedTitle { get; set; }
        public string SelectedTooltip { get; set; }

        public PropertiesWindowEventArgs(IconDescription selectedIcon, string selectedTarget, string selectedTitle,
                                         string selectedTooltip) {
            SelectedIcon = selectedIcon;
            SelectedTarget = selectedTarget;
            SelectedTitle = selectedTitle;
            SelectedTooltip = selectedTooltip;
        }
    }

    /// <summary>
    /// Interaction logic for PropertiesWindow.xaml: edits one dock button. OK does not close the
    /// window; that is left to the DialogOk subscribers.
    /// </summary>
    public partial class PropertiesWindow : Window {
        /// <summary>
        /// Backs SelectedIcon; because it is a dependency property, WPF bindings are notified of
        /// each change.
        /// </summary>
        public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon", typeof(IconDescription), typeof(PropertiesWindow));

        public event PropertiesWindowEventHandler DialogOk;

        /// <summary>
        /// For a new button: the default icon and empty texts.
        /// </summary>
        public PropertiesWindow()
            : this(IconDescription.DefaultIcon, "", "", "") {
        }

        public PropertiesWindow(IconDescription icon, string target, string title, string tooltip) {
            // InitializeComponent must run first so the text boxes exist before they are filled.
            InitializeComponent();

            SelectedIcon = icon;
            textBoxTarget.Text = target;
            textBoxTitle.Text = title;
            textBoxTooltip.Text = tooltip;
        }

        public IconDescription SelectedIcon {
            get { return (IconDescription) GetValue(SelectedIconProperty); }
            set { SetValue(SelectedIconProperty, value); }
        }

        protected virtual void OnDialogOk(PropertiesWindowEventArgs e) {
            // With no subscribers, pressing OK has no visible effect.
            if (DialogOk != null) {
                DialogOk(this, e);
            }
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Executable files (*.exe)|*.exe|All files (*.*)|*.*";
            // ShowDialog returns a nullable bool, and only an explicit true changes the target, so
            // cancelling keeps the old text.
            if (dialog.ShowDialog(this) == true) {
                textBoxTarget.Text = dialog.FileName;
            }
        }

        private void buttonChangeIcon_Click(object sender, RoutedEventArgs e) {
            // Opened modally with this window as owner. Its DialogOk handler stores the pick and
            // closes it, so the icon changes only on Select and not on cancel.
            SelectIconWindow window = new SelectIconWindow(SelectedIcon);
            window.Owner = this;
            window.DialogOk += delegate(object o, SelectIconWindowEventArgs args) {
                SelectedIcon = args.SelectedIcon;
                window.Close();
            };
            window.ShowDialog();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e) {
            // Passes the text box contents as they are, empty strings included.
            OnDialogOk(new PropertiesWindowEventArgs(SelectedIcon, textBoxTarget.Text, textBoxTitle.Text, textBoxTooltip.Text));
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
