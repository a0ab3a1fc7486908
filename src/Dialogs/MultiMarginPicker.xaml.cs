/*
 * A dialog that edits a source margin and a destination margin. Both start from the application
 * settings. OK checks every text box in the window's logical tree for validation errors. If any
 * are found, it shows them in a message box. Otherwise it raises DialogOk with the current
 * margins, without closing the window. Cancel only closes the window.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WpfDock.Dialogs
{
    /// <summary>
    /// Interaction logic for MultiMarginPicker.xaml
    /// </summary>
    public partial class MultiMarginPicker : Window
    {
        /// <summary>
        /// Both margins are registered with a zero-thickness default and AffectsRender, but the
        /// constructor replaces the defaults at once.
        /// </summary>
        public static readonly DependencyProperty SourceMarginProperty = DependencyProperty.Register("SourceMargin", typeof(Thickness), typeof(MultiMarginPicker), new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty DestinationMarginProperty = DependencyProperty.Register("DestinationMargin", typeof(Thickness), typeof(MultiMarginPicker), new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsRender));

        public Thickness DestinationMargin
        {
            get { return (Thickness)GetValue(DestinationMarginProperty); }
            set { SetValue(DestinationMarginProperty, value); }
        }
        public Thickness SourceMargin
        {
            get { return (Thickness)GetValue(SourceMarginProperty); }
            set { SetValue(SourceMarginProperty, value); }
        }

        public event MultiMarginPickerEventHandler DialogOk;

        public MultiMarginPicker()
        {
            InitializeComponent();

            // The stored settings are assigned after InitializeComponent, so they override the
            // registered defaults.
            SourceMargin = WpfDock.Properties.Settings.Default.SourceMargin;
            DestinationMargin = WpfDock.Properties.Settings.Default.DestinationMargin;
        }

        protected virtual void OnDialogOk(MultiMarginPickerEventArgs e)
        {
            if (DialogOk != null)
                DialogOk(this, e);
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            string message;
            // On any error the message box is shown and DialogOk is not raised, so listeners only
            // ever get margins that passed validation.
            if (FormHasErrors(out message))
            {
                MessageBox.Show(message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Thickness is a struct, so the event arguments get copies of the margins as they were
            // at the moment of the click.
            OnDialogOk(new MultiMarginPickerEventArgs(SourceMargin, DestinationMargin));
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Validation stuff

        private bool FormHasErrors(out string message)
        {
            var sb = new StringBuilder();
            GetErrors(sb, this);
            message = sb.ToString();
            // An empty builder means no text box reported an error.
            return message != "";
        }

        private void GetErrors(StringBuilder sb, DependencyObject obj)
        {
            // This is a breadth-first walk of the logical tree. Every child that is a
            // DependencyObject is queued, so text boxes inside nested panels are reached too.
            // Non-DependencyObject children, such as plain string content, are skipped.
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(obj);

            while (queue.Count > 0)
            {
                obj = queue.Dequeue();

                foreach (object child in LogicalTreeHelper.GetChildren(obj))
                {
                    if (child is DependencyObject)
                        queue.Enqueue((DependencyObject)child);

                    var control = child as TextBox;
                    if (control != null && Validation.GetHasError(control))
                    {
                        // Each faulty box is named by its current text, followed by one
                        // space-indented line per validation error.
                        sb.Append(control.Text + " has errors:\r\n");
                        
                        foreach (var error in Validation.GetErrors(control))
                        {
                            sb.Append(" " + error.ErrorContent.ToString());
                            sb.Append("\r\n");
                        }
                    }
                }
            }
        }

        #endregion
    }
}
