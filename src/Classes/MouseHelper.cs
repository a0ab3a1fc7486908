using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfDock.Classes
{
    /// <summary>
    /// Manages clicking and dragging of a control, also outside the control.
    /// </summary>
    public class MouseHelper
    {
        #region Events

        /// <summary>
        /// An event that is raised during a click.
        /// </summary>
        public event MouseButtonEventHandler Clicked;

        /// <summary>
        /// The event raised when the item is still down and that it really is a drag
        /// </summary>
        public event MouseEventHandler DragStarted;

        /// <summary>
        /// The event raised when the drag is over.
        /// </summary>
        public event MouseEventHandler DragFinished;

        /// <summary>
        /// The event raised when the target is being dragged
        /// </summary>
        public event MouseEventHandler DragMoved;

        /// <summary>
        /// Raised on every press, before any click or drag decision.
        /// </summary>
        public event MouseButtonEventHandler LeftButtonDown;

        /// <summary>
        /// Raised on every release, after Clicked or DragFinished.
        /// </summary>
        public event MouseButtonEventHandler LeftButtonUp;

        #endregion

        #region Properties

        /// <summary>
        /// The target upon which all actions are executed.
        /// </summary>
        private Control target;

        /// <summary>
        /// The point where the mouse was first pressed.
        /// </summary>
        public Point StartPoint { get; private set; }

        /// <summary>
        /// States if the left button is down.
        /// </summary>
        public bool IsDown { get; private set; }

        /// <summary>
        /// States if the icon is being or should be dragged.
        /// </summary>
        public bool IsDragging { get; private set; }

        /// <summary>
        /// States if the current drag is cancelled.
        /// </summary>
        public bool IsDragCancelled { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// A constructor
        /// </summary>
        /// <param name="target">The target onto which all actions are invoked</param>
        public MouseHelper(Control target)
        {
            // Preview (tunnelling) events reach this helper before child controls can mark them
            // handled.
            this.target = target;

            target.PreviewMouseLeftButtonDown += this.PreviewMouseLeftButtonDownHandler;
            target.PreviewMouseLeftButtonUp += this.PreviewMouseLeftButtonUpHandler;
            target.PreviewMouseMove += this.PreviewMouseMoveHandler;
        }

        /// <summary>
        /// A destructor
        /// </summary>
        ~MouseHelper()
        {
            this.target.PreviewMouseLeftButtonDown -= this.PreviewMouseLeftButtonDownHandler;
            this.target.PreviewMouseLeftButtonUp -= this.PreviewMouseLeftButtonUpHandler;
            this.target.PreviewMouseMove -= this.PreviewMouseMoveHandler;
        }

        /// <summary>
        /// Cancels the current drag
        /// </summary>
        public void CancelDrag()
        {
            if (IsDragging)
            {
                IsDragCancelled = true;
                // Simulates a release, so DragFinished fires (not Clicked), then LeftButtonUp,
                // capture is released and the state is reset. The sender is this helper, not the
                // target. IsDragCancelled stays true until the next press.
                this.PreviewMouseLeftButtonUpHandler(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left));
            }
        }

        /// <summary>
        /// The event raised when the left mouse button is pressed down
        /// </summary>
        private void PreviewMouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
        {
            IsDown = true;
            IsDragging = false;
            IsDragCancelled = false;

            StartPoint = e.GetPosition(target);
            // Capture keeps move and release events coming after the pointer leaves the control,
            // which is how drags outside it are tracked.
            target.CaptureMouse();

            RaiseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// The event raised when the left mouse button is released.
        /// </summary>
        private void PreviewMouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
        {
            // A release with no press seen on the target raises neither Clicked nor DragFinished,
            // only LeftButtonUp.
            if (IsDown && IsDragging)
                RaiseDragFinished(sender, e);
            else if (IsDown)
                RaiseClicked(sender, e);

            RaiseLeftButtonUp(sender, e);

            // Releases capture from whichever element holds it.
            Mouse.Capture(null);
            IsDragging = false;
            IsDown = false;
        }

        /// <summary>
        /// The event raised when the mouse moves.
        /// </summary>
        private void PreviewMouseMoveHandler(object sender, MouseEventArgs e)
        {
            if (IsDown)
            {
                if (IsDragging)
                    RaiseDragMoved(sender, e);
                else
                {
                    Point pos = e.GetPosition(target);
                    // A drag starts only once the movement passes the system threshold on either
                    // axis. With a threshold of 4, a 3-pixel move is still a click and a 5-pixel
                    // move is a drag.
                    if (Math.Abs(pos.X - StartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(pos.Y - StartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        IsDragging = true;
                        // The move that crosses the threshold raises only DragStarted. DragMoved
                        // begins with the next move.
                        RaiseDragStarted(sender, e);
                    }
                }
            }
        }

        private void RaiseClicked(object sender, MouseButtonEventArgs e)
        {
            if (Clicked != null)
                Clicked(sender, e);
        }

        private void RaiseDragStarted(object sender, MouseEventArgs e)
        {
            if (DragStarted != null)
                DragStarted(sender, e);
        }

        private void RaiseDragFinished(object sender, MouseEventArgs e)
        {
            if (DragFinished != null)
                DragFinished(sender, e);
        }

        private void RaiseDragMoved(object sender, MouseEventArgs e)
        {
            if (DragMoved != null)
                DragMoved(sender, e);
        }

        private void RaiseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (LeftButtonDown != null)
                LeftButtonDown(sender, e);
        }

        private void RaiseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LeftButtonUp != null)
                LeftButtonUp(sender, e);
        }

        #endregion
    }
}
