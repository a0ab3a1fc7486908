/*
 * Declares a process event delegate whose argument type adds no data to EventArgs.
 */
namespace WpfDock.Classes {
    public delegate void ProcessEventHandler(object sender, ProcessesEventArgs args);

    public class ProcessesEventArgs : System.EventArgs {
    }
}
