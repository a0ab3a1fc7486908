/*
 * Declares event delegates for the properties and icon-selection windows.
 */
namespace WpfDock.Windows {
    public delegate void PropertiesWindowEventHandler(object sender, PropertiesWindowEventArgs e);
    public delegate void SelectIconWindowEventHandler(object sender, SelectIconWindowEventArgs e);
}
