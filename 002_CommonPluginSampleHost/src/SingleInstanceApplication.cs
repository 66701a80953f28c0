/*
 * Runs the WPF application as a single instance through the Visual Basic
 * WindowsFormsApplicationBase. The first launch creates SingleInstanceApplication, which adds a
 * "Send to Plugin" shell verb for all files and folders under the current user's classes key. It
 * then shows MainWindow, and it removes the verb again on exit. Later launches start no second
 * application. Instead the framework calls OnStartupNextInstance in the first process, which
 * passes their command line to MainWindow.Add and activates the window.
 */
namespace Common.Plugin.SampleHost {
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Microsoft.VisualBasic.ApplicationServices;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using Microsoft.Win32;


    public class SingleInstanceApplication : Application {
        protected override void OnStartup(System.Windows.StartupEventArgs e) {
            // "*" covers every file type and "Directory" covers folders. Both keys sit under
            // HKEY_CURRENT_USER, so no administrator rights are needed.
            AddRegistry("*", "Directory");
            base.OnStartup(e);
            var main = new MainWindow();
            main.Show();
            // The first instance lists the item it was started with, as later instances do.
            if (e.Args.Length > 0) main.Add(string.Join(" ", e.Args));
        }

        public void Activate() {
            this.MainWindow.Activate();
            return;
        }

        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);
            DeleteRegistry("*", "Directory");
        }

        private void AddRegistry(params string[] extensions) {
            string path = Assembly.GetExecutingAssembly().Location;
            foreach (string ext in extensions) {
                // CreateSubKey opens the key if it already exists, so a repeated startup
                // overwrites the same values.
                RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Classes\\" + ext + "\\shell\\Plugin.Platform");
                if ((key != null)) {
                    key.SetValue("", "Send to Plugin");
                    // Uses the first icon embedded in this executable.
                    key.SetValue("icon", (path + ",0"));
                    key.SetValue("EditFlags", new byte[] { 1, 0, 0, 0 }, RegistryValueKind.Binary);
                    key.Close();
                }

                RegistryKey subKey = Registry.CurrentUser.CreateSubKey("Software\\Classes\\" + ext + "\\shell\\Plugin.Platform\\command");
                if ((subKey != null)) {
                    // Explorer replaces %1 with the path of the item the user picked. The program
                    // path is quoted, as it may contain spaces.
                    subKey.SetValue("", ("\"" + path + "\" %1"));
                    subKey.Close();
                }
            }
        }

        private void DeleteRegistry(params string[] extensions) {
            foreach (string ext in extensions) {
                // The one-argument DeleteSubKeyTree throws if the key is absent, so this expects
                // AddRegistry to have run in this session.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Classes\\" + ext + "\\shell\\Plugin.Platform");
            }
        }

        private bool IsUserAdministrator {
            get {
                bool admin = false;
                try {
                    WindowsIdentity user = WindowsIdentity.GetCurrent();
                    WindowsPrincipal principal = new WindowsPrincipal(user);
                    admin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
                catch (UnauthorizedAccessException) {
                    admin = false;
                }
                catch (Exception) {
                    admin = false;
                }
                return admin;
            }
        }
    }

    /// <summary>
    /// IsSingleInstance has to be set before Run, which is why it is assigned in the constructor.
    /// </summary>
    public class SingleInstanceManager : WindowsFormsApplicationBase {
        private SingleInstanceApplication _application;
        private ReadOnlyCollection<string> _commandLine;

        public SingleInstanceManager() {
            IsSingleInstance = true;
        }

        /// <summary>
        /// Run blocks until the WPF application exits. Returning false then tells the base class
        /// not to start its own Windows Forms message loop.
        /// </summary>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs) {
            _commandLine = eventArgs.CommandLine;
            _application = new SingleInstanceApplication();
            _application.Run();

            return false;
        }

        /// <summary>
        /// Runs in the first instance. The second launch's arguments are joined with spaces, so a
        /// path that was split at its spaces becomes one string again.
        /// </summary>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs) {
            base.OnStartupNextInstance(eventArgs);
            _commandLine = eventArgs.CommandLine;
            (this._application.MainWindow as MainWindow).Add(string.Join(" ", eventArgs.CommandLine));
            _application.Activate();
        }
    }
}
