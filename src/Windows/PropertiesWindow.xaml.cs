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
}
