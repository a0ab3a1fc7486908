/*
 * Declares delegates for margin, multi-margin and size picker events; size picker arguments add
 * nothing beyond EventArgs.
 */
namespace WpfDock.Dialogs {
    public delegate void MarginPickerEventHandler(object sender, MarginPickerEventArgs e);
    public delegate void MultiMarginPickerEventHandler(object sender, MultiMarginPickerEventArgs e);
    public delegate void SizePickerEventHandler(object sender, SizePickerEventArgs e);

    public class SizePickerEventArgs : System.EventArgs {
    }
}
