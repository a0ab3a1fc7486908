/*
 * Checks for a newer release and lets the user read its changelog or download its installer.
 * CheckUpdates compares the executing assembly's version with the one the server reports, on a
 * background worker, and opens this window modally only when the server's is higher. The window's
 * buttons start two more workers: one fetches changelog entries between the two revision numbers,
 * the other saves the installer to the temp folder with progress. Arguments, progress state and
 * results travel as anonymous objects read back by reflection, so property names must match on
 * both sides. Closing the window or exiting the application requests cancellation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace WpfDock.Windows {
    /// <summary>
    /// Logika interakcji dla klasy UpdaterWindow.xaml
    /// </summary>
    public partial class UpdaterWindow : Window {
        /// <summary>
        /// {0} is the local revision and {1} the server's revision, as filled in by GetChangelog.
        /// </summary>
        public const string changelogUrl = "http://updates.example/update.php/changelog/from/{0}/to/{1}";
        public const string downloadUrl = "http://downloads.example/project/wpfdock/WpfDock%20v{1}/WpfDockInstaller_{0}.msi?use_mirror=switch";
        public const string versionUrl = "http://updates.example/update.php/version";

        public static Func<string, ulong> versionToInt = v => {
            String[] vs = v.Split('.');
            return (ulong.Parse(vs[0]) << 48) + (ulong.Parse(vs[1]) << 32) + (ulong.Parse(vs[2]) << 16) + ulong.Parse(vs[3]);
        };
        public static Func<ulong, string> intToVersion = v => {
            return String.Format("{0}.{1}.{2}.{3}", (v >> 48) & 0xFFFF, (v >> 32) & 0xFFFF, (v >> 16) & 0xFFFF, v & 0xFFFF);
        };

        /// <summary>
        /// Dotted versions shown in the window and used to build the changelog and download
        /// requests.
        /// </summary>
        private string localVersion;
        private string actualVersion;

        public UpdaterWindow(string localVersion, string actualVersion) {
            InitializeComponent();

            this.actualVersion = actualVersion;
            this.localVersion = localVersion;

            textBlockActualVersion.Text = actualVersion;
            textBlockLocalVersion.Text = localVersion;
        }

        #region event handlers
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs args) {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += GetDownload;
            // The result is the path of the saved installer: it is launched and the application
            // shuts down. A cancelled run ends silently, and an error is shown in a message box.
            worker.RunWorkerCompleted += (o, e) => {
                if (e.Cancelled)
                    return;
                if (e.Error != null) {
                    MessageBox.Show(e.Error.Message);
                    return;
                }
                Process.Start((string)e.Result);
                Application.Current.Shutdown();
            };
            worker.ProgressChanged += (o, e) => {
                // Equal percentages are skipped, so the label and bar are only redrawn when the
                // whole-number percentage moves.
                if (e.ProgressPercentage == progressBarDownload.Value)
                    return;
                DateTime startTime = (DateTime)e.UserState.GetType().GetProperty("StartTime").GetValue(e.UserState, null);
                int position = (int)e.UserState.GetType().GetProperty("Position").GetValue(e.UserState, null);
                int length = (int)e.UserState.GetType().GetProperty("Length").GetValue(e.UserState, null);
                progressBarDownload.Value = e.ProgressPercentage;
                textBlockDownloadPercentage.Text = String.Format("{0}%", e.ProgressPercentage);
                // Time left extrapolates the average rate so far: (length - position) * elapsed /
                // position. For example, 1 MB of 4 MB in 10 s leaves 30 s, shown as HH:mm:ss by
                // adding it to DateTime.MinValue.
                textBlockDownloadDetails.Text = String.Format("Downloaded: {0} / {1} kB, Left: {2:HH:mm:ss}",
                    position / 1024, length / 1024,
                    DateTime.MinValue.Add(TimeSpan.FromSeconds((length - position) * (DateTime.Now - startTime).TotalSeconds / position)));
            };
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            // GetDownload reads the "Version" property by reflection, so the name must match.
            worker.RunWorkerAsync(new { Version = actualVersion });
            // Each click adds another Closing handler; cancellation is polled by GetDownload
            // between chunks.
            this.Closing += (o, e) => { worker.CancelAsync(); };
        }

        private void ShowChangelogButton_Click(object sender, RoutedEventArgs args) {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += GetChangelog;
            worker.RunWorkerCompleted += (o, e) => {
                if (e.Cancelled)
                    return;
                if (e.Error != null) {
                    // Changelog failures stay inside the window's text instead of a message box.
                    textBlockChangelog.Text = "Error occured while downloading changelog";
                    return;
                }
                textBlockChangelog.Text = (string)e.Result;
            };
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync(new { ActualRevision = (int)(versionToInt(actualVersion) & 0xFFFF), LocalRevision = (int)(versionToInt(localVersion) & 0xFFFF) });
            this.Closing += (o, e) => { worker.CancelAsync(); };
        }
        #endregion

        #region statics
        public static void CheckUpdates() {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += (o, e) => {
                string localVersion = GetLocalVersion();
                string actualVersion = GetActualVersion();
                // When no newer version is available, the worker is cancelled, so no window opens.
                if (actualVersion == null || versionToInt(localVersion) >= versionToInt(actualVersion)) {
                    e.Cancel = true;
                    return;
                }
                e.Result = new { LocalVersion = localVersion, ActualVersion = actualVersion };
            };
            worker.RunWorkerCompleted += (o, e) => {
                // Network or parse errors from GetActualVersion arrive here as e.Error and end the
                // check silently, the same as "no update".
                if (e.Cancelled || e.Error != null)
                    return;
                string localVersion = (string)e.Result.GetType().GetProperty("LocalVersion").GetValue(e.Result, null);
                string actualVersion = (string)e.Result.GetType().GetProperty("ActualVersion").GetValue(e.Result, null);
                new UpdaterWindow(localVersion, actualVersion).ShowDialog();
            };
            worker.RunWorkerAsync();
            Application.Current.Exit += (o, e) => { worker.CancelAsync(); };
        }

        public static string GetLocalVersion() {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        public static string GetActualVersion() {
            // Runs synchronously on the calling thread; the whole body is buffered before being
            // decoded as UTF-8.
            HttpWebRequest request = WebRequest.Create(new Uri(versionUrl)) as HttpWebRequest;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;

            string content = null;
            using (MemoryStream stream = new MemoryStream()) {
                using (Stream responseStream = response.GetResponseStream()) {
                    byte[] buffer = new byte[4096];
                    int count = 0;
                    while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                        stream.Write(buffer, 0, count);
                    }
                }
                content = Encoding.UTF8.GetString(stream.ToArray());
            }

            // Only the first <version> element holding four numeric parts is used; without one a
            // WebException is thrown.
            Match match = new Regex(@"<version>([0-9]+\.[0-9]+\.[0-9]+\.[0-9]+)</version>").Match(content);
            if (!match.Groups[1].Success)
                throw new WebException("Wrong response from server");
            return match.Groups[1].Value;
        }

        public static void GetChangelog(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;

            int actualRevision = (int)e.Argument.GetType().GetProperty("ActualRevision").GetValue(e.Argument, null);
            int localRevision = (int)e.Argument.GetType().GetProperty("LocalRevision").GetValue(e.Argument, null);

            StringBuilder changelogBuilder = new StringBuilder();

            HttpWebRequest request = WebRequest.Create(new Uri(String.Format(changelogUrl, localRevision, actualRevision))) as HttpWebRequest;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            // Progress reaches 50 once the response arrives, and the body fills the other half by
            // bytes read against Content-Length.
            worker.ReportProgress(50);

            string content = null;
            using (MemoryStream stream = new MemoryStream()) {
                using (Stream responseStream = response.GetResponseStream()) {
                    byte[] buffer = new byte[128];
                    int count = 0;
                    int i = 0;
                    while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                        stream.Write(buffer, 0, count);
                        // For example, 64 of 128 bytes read gives 50 + 50 * 64 / 128 = 75.
                        worker.ReportProgress(50 + (50 * (i += count) / (int)response.ContentLength));
                    }
                }
                content = Encoding.UTF8.GetString(stream.ToArray());
            }

            if (content == null)
                throw new WebException("Wrong response from server");

            // Each <entry revision="N">text</entry> becomes a line "text (revision N)".
            for (Match match = new Regex(@"<entry revision=""(\d+)"">(.*)</entry>").Match(content); match.Success; match = match.NextMatch())
                changelogBuilder.Append(match.Groups[2].Value.Trim()).Append(" (revision ").Append(match.Groups[1].Value).Append(")\n");

            // A response with no matching entries counts as a bad response.
            if (changelogBuilder.Length == 0)
                throw new WebException("Wrong response from server");
            e.Result = changelogBuilder.ToString();
        }

        public static void GetDownload(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;
            string version = (string)e.Argument.GetType().GetProperty("Version").GetValue(e.Argument, null);

            HttpWebRequest request = WebRequest.Create(new Uri(String.Format(downloadUrl, version, new Regex(@"^(\d+\.\d+).*$").Replace(version, "$1")))) as HttpWebRequest;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;

            DateTime startTime = DateTime.Now;

            string responseFilename = response.Headers["Content-Disposition"];
            if (responseFilename != null && responseFilename.Length > 0) {
                // The quoted filename from Content-Disposition is used. A name with invalid
                // file-name characters, or made only of dots and spaces, falls back to
                // WpfDockInstaller_<version>.msi.
                responseFilename = new Regex(@"^.*filename=""(.*)""$").Replace(responseFilename, "$1");
                if (responseFilename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || responseFilename.Trim('.', ' ').Length == 0)
                    responseFilename = String.Format("WpfDockInstaller_{0}.msi", version);
            }
            else {
                responseFilename = String.Format("WpfDockInstaller_{0}.msi", version);
            }

            // The file goes under the temp folder, and File.Create truncates any existing file of
            // that name.
            string filename = Path.Combine(Path.GetTempPath(), responseFilename);

            if (!worker.CancellationPending)
                using (FileStream stream = File.Create(filename)) {
                    using (Stream responseStream = response.GetResponseStream()) {
                        byte[] buffer = new byte[4096];
                        int count = 0;
                        int i = 0;
                        while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                            stream.Write(buffer, 0, count);
                            // The state object's StartTime, Position and Length names must match
                            // the reflection reads in DownloadButton_Click's progress handler.
                            worker.ReportProgress(100 * (i += count) / (int)response.ContentLength, new {
                                StartTime = startTime,
                                Position = i,
                                Length = (int)response.ContentLength
                            });
                            if (worker.CancellationPending)
                                break;
                        }
                    }
                }

            // On cancellation, either before the file is created or mid-transfer, the partial file
            // is deleted and e.Cancel is set, so the completion handler returns without launching
            // anything.
            if (worker.CancellationPending) {
                response.Close();
                File.Delete(filename);
                e.Cancel = true;
                return;
            }

            // A saved size that differs from Content-Length is reported as an error instead of
            // being launched.
            if ((new FileInfo(filename)).Length != response.ContentLength)
                throw new WebException("Error occured while downloading file");

            e.Result = filename;
        }
        #endregion

    }
}
