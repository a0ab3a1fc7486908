/*
 * Builds the dock's buttons from four settings lists that run in parallel: targets, titles,
 * tooltips and icons. Entry i of each list describes button i of the observable collection shown
 * by itemsControlButtons. Every change to the buttons is mirrored into all four lists, whether it
 * comes from the Add, Properties or Remove menu items or from a drag. That keeps indexes aligned,
 * so the settings rebuild the same dock on the next start. Placement sets the panel orientation
 * from Settings.Position, then puts the window at that edge, and places it again whenever its size
 * changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using WpfDock.Classes;
using WpfDock.Controls;
using WpfDock.Dialogs;
using WpfDock.Properties;

namespace WpfDock.Windows {
    /// <summary>
    /// Interaction logic for DockWindow.xaml: the dock, a row or column of buttons at an edge of
    /// the work area.
    /// </summary>
    public partial class DockWindow : Window {
        private ObservableCollection<DockButtonContent> buttons = new ObservableCollection<DockButtonContent>();

        /// <summary>
        /// The button that the context menu was opened on, or null.
        /// </summary>
        private DockButtonContent contextButton;

        public DockWindow() {
            InitializeComponent();

            Settings settings = Settings.Default;
            // The count comes from ItemTargets alone, so each of the other three lists must have
            // at least as many entries or the indexing below throws.
            for (int i = 0; i < settings.ItemTargets.Count; i++) {
                DockButtonContent button = CreateButton();
                // A stored icon string that IconDescription.FromString cannot read gives null, and
                // the button falls back to the default icon instead of showing nothing.
                button.Icon = IconDescription.FromString(settings.ItemIcons[i]) ?? IconDescription.DefaultIcon;
                button.Target = settings.ItemTargets[i];
                button.Title = settings.ItemTitles[i];
                button.ToolTip = settings.ItemTooltips[i];
                buttons.Add(button);
            }
            itemsControlButtons.ItemsSource = buttons;
            itemsControlButtons.Margin = settings.PanelMargin;
            // Before the first layout ActualWidth and ActualHeight can still be 0, so this
            // placement may be rough; Window_SizeChanged places the window again once its real
            // size is known.
            ApplyPosition();
        }

        /// <summary>
        /// The settings' lists of the buttons' values, each in the order of the buttons.
        /// </summary>
        private static StringCollection[] ItemLists {
            get {
                Settings settings = Settings.Default;
                // A new array is built on each read, always in the same order. Code that changes
                // the buttons loops over all four lists so that none falls out of step.
                return new StringCollection[] { settings.ItemTargets, settings.ItemTitles, settings.ItemTooltips, settings.ItemIcons };
            }
        }

        #region Buttons
        private DockButtonContent CreateButton() {
            DockButtonContent button = new DockButtonContent();
            button.Clicked += button_Clicked;
            button.DragFinished += button_DragFinished;
            return button;
        }

        /// <summary>
        /// Shows the values of a PropertiesWindow on the button at the index and keeps them in
        /// the settings.
        /// </summary>
        private void SetButton(int index, PropertiesWindowEventArgs e) {
            // The index must be valid in the buttons and in each settings list, so callers add the
            // button and its list entries before calling.
            DockButtonContent button = buttons[index];
            button.Icon = e.SelectedIcon;
            button.Target = e.SelectedTarget;
            button.Title = e.SelectedTitle;
            button.ToolTip = e.SelectedTooltip;

            Settings settings = Settings.Default;
            settings.ItemTargets[index] = e.SelectedTarget;
            settings.ItemTitles[index] = e.SelectedTitle;
            settings.ItemTooltips[index] = e.SelectedTooltip;
            // The icon is kept as the string its ToString gives, the form that
            // IconDescription.FromString reads back in the constructor.
            settings.ItemIcons[index] = e.SelectedIcon.ToString();
        }

        private void button_Clicked(object sender, MouseButtonEventArgs e) {
            try {
                // A target that cannot be started, for example a missing file, throws here and is
                // reported in a message box instead of ending the application.
                Process.Start(((DockButtonContent) sender).Target);
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "WpfDock", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Moves the dragged button to the place of the button under the pointer, and its values
        /// in the settings' lists with it.
        /// </summary>
        private void button_DragFinished(object sender, DragMouseEventArgs e) {
            // A drag cancelled with Escape, or dropped where no button is under the pointer,
            // leaves the order unchanged.
            if (e.IsCancelled) {
                return;
            }
            DockButtonContent target = UIHelper.TryFindFromPoint<DockButtonContent>(itemsControlButtons, e.GetPosition(itemsControlButtons));
            if (target == null) {
                return;
            }

            DockButtonContent button = (DockButtonContent) sender;
            int index = buttons.IndexOf(button);
            int targetIndex = buttons.IndexOf(target);
            // The button moves one place at a time, and each step moves the same index in every
            // list, so buttons and lists swap in lockstep. Example: dragging index 0 onto index 2
            // runs MoveDown on the button twice and MoveDown(0) then MoveDown(1) on each list,
            // which ends the button and its values at 2. Dropping a button on itself skips both
            // loops.
            for (; index < targetIndex; index++) {
                buttons.MoveDown(button);
                foreach (StringCollection list in ItemLists) {
                    list.MoveDown(index);
                }
            }
            for (; index > targetIndex; index--) {
                buttons.MoveUp(button);
                foreach (StringCollection list in ItemLists) {
                    list.MoveUp(index);
                }
            }
        }
        #endregion

        #region Placement
        /// <summary>
        /// Puts the buttons in a column at the left and right edges and in a row at the top and
        /// bottom, and places the window.
        /// </summary>
        private void ApplyPosition() {
            WindowPosition position = Settings.Default.Position;
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            // Left and Right give a vertical column, and any other position gives a horizontal
            // row.
            panel.SetValue(StackPanel.OrientationProperty, position == WindowPosition.Left || position == WindowPosition.Right ? Orientation.Vertical : Orientation.Horizontal);
            itemsControlButtons.ItemsPanel = new ItemsPanelTemplate(panel);
            PlaceWindow();
        }

        /// <summary>
        /// Puts the window at the edge of the work area that Settings.Position names, centred
        /// along it.
        /// </summary>
        private void PlaceWindow() {
            Rect area = SystemParameters.WorkArea;
            // Both coordinates are first centred in the work area, and the switch then overrides
            // the one that touches the chosen edge. Example: with a work area from 0 to 1920 wide
            // and a window 200 wide, Right gives Left = 1720, while Top stays centred. A position
            // outside the four cases leaves the window centred.
            Left = area.Left + (area.Width - ActualWidth) / 2;
            Top = area.Top + (area.Height - ActualHeight) / 2;
            switch (Settings.Default.Position) {
                case WindowPosition.Left:
                    Left = area.Left;
                    break;
                case WindowPosition.Right:
                    Left = area.Right - ActualWidth;
                    break;
                case WindowPosition.Top:
                    Top = area.Top;
                    break;
                case WindowPosition.Bottom:
                    Top = area.Bottom - ActualHeight;
                    break;
            }
        }
        #endregion

        #region Event handlers
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            UpdaterWindow.CheckUpdates();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            PlaceWindow();
        }

        private void Window_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
            // The pointer may be over empty panel space, which gives null. Properties and Remove
            // are then disabled, so their handlers can rely on contextButton being set.
            contextButton = UIHelper.TryFindFromPoint<DockButtonContent>(itemsControlButtons, Mouse.GetPosition(itemsControlButtons));
            menuItemProperties.IsEnabled = contextButton != null;
            menuItemRemove.IsEnabled = contextButton != null;
            foreach (MenuItem item in menuItemPosition.Items) {
                // The check mark matches a menu header's text against the enum name.
                // menuItemPosition_Click parses the same header text, so every header must be
                // spelled as a WindowPosition name.
                item.IsChecked = item.Header.ToString() == Settings.Default.Position.ToString();
            }
        }

        private void menuItemAdd_Click(object sender, RoutedEventArgs e) {
            PropertiesWindow window = new PropertiesWindow { Owner = this };
            window.DialogOk += delegate(object o, PropertiesWindowEventArgs args) {
                // The button and an empty entry in each list are added first, so that SetButton
                // can use the last index in all five collections. If the dialog is closed without
                // OK, nothing is added.
                buttons.Add(CreateButton());
                foreach (StringCollection list in ItemLists) {
                    list.Add("");
                }
                SetButton(buttons.Count - 1, args);
                window.Close();
            };
            window.ShowDialog();
        }

        private void menuItemProperties_Click(object sender, RoutedEventArgs e) {
            // The index is taken before the dialog opens, so the OK handler writes to the button
            // that the menu was opened on.
            int index = buttons.IndexOf(contextButton);
            PropertiesWindow window = new PropertiesWindow(contextButton.Icon, contextButton.Target, contextButton.Title, (string) contextButton.ToolTip) { Owner = this };
            window.DialogOk += delegate(object o, PropertiesWindowEventArgs args) {
                SetButton(index, args);
                window.Close();
            };
            window.ShowDialog();
        }

        private void menuItemRemove_Click(object sender, RoutedEventArgs e) {
            int index = buttons.IndexOf(contextButton);
            // The same index is removed from the buttons and from every list, which keeps entry i
            // tied to button i.
            buttons.RemoveAt(index);
            foreach (StringCollection list in ItemLists) {
                list.RemoveAt(index);
            }
        }

        private void menuItemPanelMargin_Click(object sender, RoutedEventArgs e) {
            MarginPicker picker = new MarginPicker { Owner = this };
            picker.DialogOk += delegate(object o, MarginPickerEventArgs args) {
                Settings.Default.PanelMargin = args.SourceMargin;
                itemsControlButtons.Margin = args.SourceMargin;
                picker.Close();
            };
            picker.ShowDialog();
        }

        private void menuItemButtonMargins_Click(object sender, RoutedEventArgs e) {
            MultiMarginPicker picker = new MultiMarginPicker { Owner = this };
            picker.DialogOk += delegate(object o, MultiMarginPickerEventArgs args) {
                Settings.Default.SourceMargin = args.SourceMargin;
                Settings.Default.DestinationMargin = args.DestinationMargin;
                foreach (DockButtonContent button in buttons) {
                    // Each button is reset to the new resting margin at once. DockButtonContent
                    // reads DestinationMargin from the settings on its next mouse enter, so that
                    // value needs no reset.
                    button.Margin = args.SourceMargin;
                }
                picker.Close();
            };
            picker.ShowDialog();
        }

        /// <summary>
        /// The chosen skin goes into Settings.SkinPath; App.SettingChanging loads it, or refuses
        /// it and keeps the current look.
        /// </summary>
        private void menuItemSkin_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Skin files (*.xml)|*.xml|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == true) {
                Settings.Default.SkinPath = dialog.FileName;
            }
        }

        private void menuItemPosition_Click(object sender, RoutedEventArgs e) {
            Settings.Default.Position = (WindowPosition) Enum.Parse(typeof(WindowPosition), ((MenuItem) sender).Header.ToString());
            ApplyPosition();
        }

        private void menuItemExit_Click(object sender, RoutedEventArgs e) {
            Application.Current.Shutdown();
        }
        #endregion
    }
}
