using System.Windows.Input;

namespace WpfDock.Classes
{
    /// <summary>
    /// The arguments for the mouse event, in which dragging is managed by the code.
    /// </summary>
    public class DragMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// States whether this drag is cancelled.
        /// </summary>
        public bool IsCancelled { get; private set; }

        /// <summary>
        /// A constructor
        /// </summary>
        /// <param name="mouse">The mouse</param>
        /// <param name="timestamp">A timestamp</param>
        /// <param name="isCancelled">States whether this drag is cancelled.</param>
        public DragMouseEventArgs(MouseDevice mouse, int timestamp, bool isCancelled)
            : base(mouse, timestamp)
        {
            // The flag is fixed at construction, so handlers can read it but not change it.
            IsCancelled = isCancelled;
        }

        /// <summary>
        /// A constructor
        /// </summary>
        /// <param name="mouse">The mouse device</param>
        /// <param name="timestamp">A timestamp</param>
        /// <param name="isCancelled">States whether this drag is cancelled.</param>
        /// <param name="stylusDevice">A stylus.</param>
        public DragMouseEventArgs(MouseDevice mouse, int timestamp, bool isCancelled, StylusDevice stylusDevice)
            : base(mouse, timestamp, stylusDevice)
        {
            IsCancelled = isCancelled;
        }

        /// <summary>
        /// A constructor
        /// </summary>
        /// <param name="e">The mouse event arguments</param>
        /// <param name="isCancelled">States whether this drag is cancelled</param>
        public DragMouseEventArgs(MouseEventArgs e, bool isCancelled)
            : base(e.MouseDevice, e.Timestamp, e.StylusDevice)
        {
            // Copies only the device, timestamp and stylus from the given event. The handlers get
            // the same input data with the cancel flag added.
            IsCancelled = isCancelled;
        }
    }
}
