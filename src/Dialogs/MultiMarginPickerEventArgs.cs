/*
 * Carries the source and destination margins that the picker's DialogOk event reports once
 * validation passes. Both properties stay settable after construction.
 */
using System;
using System.Windows;

namespace WpfDock.Dialogs
{
    /// <summary>
    /// The arguments of the Dialog Ok event.
    /// </summary>
    public class MultiMarginPickerEventArgs : EventArgs
    {
        public Thickness SourceMargin { get; set; }
        public Thickness DestinationMargin { get; set; }

        public MultiMarginPickerEventArgs(Thickness sourceMargin, Thickness destinationMargin)
        {
            SourceMargin = sourceMargin;
            DestinationMargin = destinationMargin;
        }
    }
}
