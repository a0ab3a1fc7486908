/*
 * Keeps the merged application resources in step with the SkinPath setting. The settings' load and
 * change events both go through LoadSkin: a saved path is applied at load, and a new value is
 * applied before it is stored. An ArgumentException from a skin shows a message instead of
 * replacing the resources. Settings are saved on exit, and an unhandled dispatcher exception is
 * traced, shuts the dispatcher down and is shown to the user.
 */
using WpfDock.Classes;

namespace WpfDock {
    /// <summary>
    /// Logika interakcji dla klasy App.xaml
    /// </summary>
    public partial class App : System.Windows.Application {
        public App() {
            WpfDock.Properties.Settings.Default.SettingsLoaded += SettingsLoaded;
            WpfDock.Properties.Settings.Default.SettingChanging += SettingChanging;
        }

        #region Event handlers
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            e.Exception.Trace();
            e.Dispatcher.InvokeShutdown();
            e.Handled = true;
            System.Windows.MessageBox.Show("Wystąpił wyjątek:\r\n" + e.Exception.ToString());
        }

        private void Application_Exit(object sender, System.Windows.ExitEventArgs e) {
            WpfDock.Properties.Settings.Default.Save();
        }

        private void SettingChanging(object sender, System.Configuration.SettingChangingEventArgs e) {
            // Only SkinPath is checked; the skin loads before the new value is stored, so an
            // ArgumentException cancels the change and the old value stays.
            if (e.SettingName == "SkinPath")
                try {
                    LoadSkin(e.NewValue.ToString());
                }
                catch (System.ArgumentException ex) {
                    System.Windows.MessageBox.Show(ex.Message);
                    e.Cancel = true;
                }
        }

        private void SettingsLoaded(object sender, System.Configuration.SettingsLoadedEventArgs e) {
            try {
                // A null or empty saved path skips loading and keeps the current resources.
                if (((string)WpfDock.Properties.Settings.Default["SkinPath"])?.Length > 0)
                    LoadSkin(WpfDock.Properties.Settings.Default["SkinPath"].ToString());
            }
            catch (System.ArgumentException) {
                System.Windows.MessageBox.Show("Error occured while loading your previous skin. Default skin will be used", "Skin", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
        }
        #endregion

        #region Skin loading
        public void CheckSkin(string filename) {
            // Building a Skin is itself the check: constructor exceptions reach the caller, and
            // the object is discarded.
            new Skin(filename);
        }

        public void LoadSkin(string filename) {
            // The skin is built before clearing, so a failing skin leaves the old dictionaries in
            // place; after this only one merged dictionary remains.
            System.Windows.ResourceDictionary style = new Skin(filename).Style;
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(style);
        }
        #endregion

    }
}
