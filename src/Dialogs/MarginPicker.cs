/*
 * A WPF dialog for editing a margin. The constructor fills SourceMargin from the PanelMargin
 * setting. OK first walks the window's logical tree to collect validation errors from every text
 * box; if it finds any, they are shown in a message box and nothing else happens. Otherwise OK
 * raises DialogOk with the current SourceMargin, and OK does not close the window itself. Cancel
 * only closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WpfDock.Dialogs
{
    public class MarginPickerEventArgs : EventArgs
    {
        public MarginPickerEventArgs(Thickness sourceMargin)
        {
            SourceMargin = sourceMargin;
        }

        public Thickness SourceMargin { get; set; }
    }

    public partial class MarginPicker : Window
    {
        #region Dependency Properties

        /// <summary>
        /// AffectsRender makes a change to the margin trigger a re-render; the zero default is
        /// replaced in the constructor.
        /// </summary>
        public static readonly DependencyProperty SourceMarginProperty =
            DependencyProperty.Register("SourceMargin", typeof(Thickness), typeof(MarginPicker),
                                        new FrameworkPropertyMetadata(new Thickness(0),
                                                                      FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        public MarginPicker()
        {
            InitializeComponent();
            // Replaces the registered zero default with the stored PanelMargin setting, so the
            // dialog opens showing that value.
            this.SourceMargin = Properties.Settings.Default.PanelMargin;
        }

        public Thickness SourceMargin
        {
            get { return (Thickness)GetValue(SourceMarginProperty); }
            set { SetValue(SourceMarginProperty, value); }
        }

        #region Events

        public event MarginPickerEventHandler DialogOk;

        /// <summary>
        /// Raises DialogOk when it has a handler.
        /// </summary>
        protected virtual void OnDialogOk(MarginPickerEventArgs e)
        {
            if (DialogOk != null)
                DialogOk(this, e);
        }
        #endregion

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            string formErrors;
            // On failure the dialog stays open and DialogOk is not raised, so subscribers only
            // ever receive a margin that passed validation.
            if (FormHasErrors(out formErrors))
            {
                MessageBox.Show(formErrors, "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            OnDialogOk(new MarginPickerEventArgs(SourceMargin));
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private bool FormHasErrors(out string message)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            GetErrors(sb, this);
            message = sb.ToString();
            // An empty builder means no text box reported an error.
            return message != "";
        }

        private void GetErrors(System.Text.StringBuilder sb, DependencyObject obj)
        {
            // Walks the logical tree breadth-first with a queue rather than recursion; children
            // that are not DependencyObjects, such as plain string content, are checked but not
            // walked further.
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                obj = queue.Dequeue();
                foreach (object child in LogicalTreeHelper.GetChildren(obj))
                {
                    DependencyObject depObj = child as DependencyObject;
                    if (depObj != null)
                        queue.Enqueue(depObj);
                    TextBox tb = child as TextBox;
                    if (tb != null && Validation.GetHasError(tb))
                    {
                        // The heading uses the box's current text, not its name; a box holding
                        // "abc" gives "abc has errors:" followed by one indented line per error.
                        sb.Append(tb.Text + " has errors:\r\n");
                        foreach (ValidationError error in Validation.GetErrors(tb))
                        {
                            sb.Append(" " + error.ErrorContent.ToString());
                            sb.Append("\r\n");
                        }
                    }
                }
            }
        }
    }
}
