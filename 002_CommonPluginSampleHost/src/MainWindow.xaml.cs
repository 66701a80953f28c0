/*
 * A tray-resident window that owns an ApplicationHost. Its buttons load or unload a fixed pair of
 * plugins, and the loaded plugins appear as items after a separator in the notify icon's context
 * menu. Paths passed on the command line arrive through Add; they are logged in the text box and
 * sent to the plugins as a file-system event. Plugin messages come back through
 * GetExtensionMessage, which logs them and shows a balloon. Closing the window only hides it; the
 * Exit menu item is what shuts the application down.
 */
namespace Common.Plugin.SampleHost {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.ComponentModel;
    using System.Linq;
    using System.IO;
    
    using Common.Plugin.SampleHost.Taskbar;
    using Common.Plugin.Platform.Events;
    using Common.Plugin.Platform;
    
    
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        
        ApplicationHost host;
        
        public MainWindow() {
            this.InitializeComponent();
            
            // GetExtensionMessage becomes the host's message delegate, so plugin replies land in
            // this window.
            this.host = new ApplicationHost(this.GetExtensionMessage);
        }
        
        /// <summary>
        /// An existing folder is labelled "Folder"; anything else, including a missing path, is
        /// labelled "File". For example, an existing C:\data appends "\r\nFolder:C:\data". The
        /// event is then raised synchronously on the UI thread through the Dispatcher.
        /// </summary>
        public void Add(string text) {
            string textToAdd = string.Format("\r\n{0}:{1}", Directory.Exists(text) ? "Folder" : "File", text);
            this.textBox1.AppendText(textToAdd);
            this.Dispatcher.Invoke(new Action(() => this.host.FileSystemEvent(new FileSystemInfoEventArg(text))));
        }
        
        /// <summary>
        /// Can be called from a plugin's thread, so the text box is updated through the Dispatcher.
        /// The balloon shows a fixed text rather than the plugin's message.
        /// </summary>
        public void GetExtensionMessage(string message) {
            this.Dispatcher.Invoke(new Action(() => this.textBox1.Text = this.textBox1.Text + "\r\n" + message));
            this.OnShowNotifyMessage(this, new PluginNotifyIconMessageArgs() {
                        Message = "Response received from one of the loaded plugins"
                    });
        }
        
        /// <summary>
        /// Loads only while the manager is uninitialized, so a second click adds nothing.
        /// </summary>
        private void RegisterExtensions() {
            if ((this.host.PluginsInitialized == false)) {
                this.host.ReloadPlugins(this.GetPluginsFromConfiguration());
            }
        }
        
        /// <summary>
        /// Unloading goes through RemovePlugins, which also deletes each plugin's folder from disk.
        /// </summary>
        private void UnLoadExtensions() {
            if (this.host.PluginsInitialized) {
                this.host.RemovePlugins(this.GetPluginsFromConfiguration());
            }
        }
        
        /// <summary>
        /// DisplayName is the folder name that RemovePlugins deletes. Name is what the menu shows
        /// and what ShowExtensionDialog looks plugins up by.
        /// </summary>
        private System.Collections.Generic.IEnumerable<PluginInfo> GetPluginsFromConfiguration() {
            return new List<PluginInfo>() {
                    new PluginInfo() {
                            DisplayName = "KickStart",
                            Name = "KickStartPlugin",
                            Version = "0.0.0.1"},
                    new PluginInfo() {
                            DisplayName = "TimeEvent",
                            Name = "TimeEventPlugin",
                            Version = "0.0.0.1"}};
        }
        
        private void button1_Click(object sender, RoutedEventArgs e) {
			UnLoadExtensions();
            this.RemovePluginsFromMenu();
        }
        
        /// <summary>
        /// The menu is cleared before it is refilled, so repeated clicks do not duplicate plugin
        /// items.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e) {
			this.RegisterExtensions();
            this.RemovePluginsFromMenu();
            this.AddPluginsToMenu();
        }
        
        /// <summary>
        /// Cancelling turns close into hide, so the Exit menu item relies on
        /// Application.Current.Shutdown rather than Close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            this.Hide();
            e.Cancel = true;
        }
        
        private void ContextMenuVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            
        }
        
        /// <summary>
        /// The tooltip is refreshed on every mouse move over the tray icon, so it reflects the
        /// current plugin status.
        /// </summary>
        private void TrayMouseMoveHandler(object sender, System.Windows.RoutedEventArgs e) {
            this.notifyIcon.ToolTipText = this.host.ExtensionStatusMessage;
        }
        
        /// <summary>
        /// "showhide" and "exit" are matched case-insensitively. Any other parameter is taken as a
        /// plugin name from AddPluginsToMenu, so a plugin named Exit or ShowHide would hit those
        /// cases instead.
        /// </summary>
        private void MenuItemClick(object sender, RoutedEventArgs e) {
            MenuItem item = (sender as MenuItem);
            if ((item != null)) {
                string command = item.CommandParameter.ToString();
                switch (command.ToLower()) {
                    case "showhide":
                        if (this.IsVisible) {
                            this.Hide();
                        }
                        else {
                            this.Show();
                        }
                        break;
                    case "exit":
                        this.Close();
                        Application.Current.Shutdown();
                        break;
                    default:
                        this.Hide();
                        this.host.ShowExtensionDialog(item.CommandParameter.ToString(), this.Left, this.Top);
                        break;
                }
            }
        }
        
        public void AddPluginsToMenu() {
            foreach (PluginInfo plugin in this.host.LoadedPlugins) {
                MenuItem subMenu = new MenuItem() {
                    Header = plugin.Name,
                    CommandParameter = plugin.Name,
                };
                subMenu.Click += this.MenuItemClick;
                this.contextMenu.Items.Add(subMenu);
                this.separator.Visibility = Visibility.Visible;
            }
        }
        
        public void RemovePluginsFromMenu() {
            // Walks backwards from the last item down to just past the separator, so each removal
            // leaves the indexes still to visit unchanged. For example, with the separator at
            // index 3 and 6 items, indexes 5 and 4 are checked. Only MenuItems are removed.
            for (int i = (this.contextMenu.Items.Count - 1); (i > this.contextMenu.Items.IndexOf(this.separator)); i--) {
                MenuItem removeItem = (this.contextMenu.Items[i] as MenuItem);
                if ((removeItem != null)) {
                    removeItem.Click -= this.MenuItemClick;
                    this.contextMenu.Items.Remove(removeItem);
                }
            }
        }
        
        /// <summary>
        /// A balloon appears only if the title or the message is non-null. Double-clicking it
        /// starts InvokeOnClickCommand through Process.Start when one is set. It stays for
        /// TimeToShow if that is above zero, otherwise for 3000 ms.
        /// </summary>
        private void OnShowNotifyMessage(object sender, PluginNotifyIconMessageArgs args) {
            try {
                this.Dispatcher.Invoke(new System.Action(() => {
                    if ((args.Title != null)
                                || (args.Message != null)) {
                        FancyBalloon balloon = new FancyBalloon();
                        balloon.BalloonText = args.Title;
                        balloon.Message.Text = args.Message;
                        if (string.IsNullOrEmpty(args.InvokeOnClickCommand) == false) {
                            balloon.MouseDoubleClick += (object o, MouseButtonEventArgs e) => { System.Diagnostics.Process.Start(args.InvokeOnClickCommand); };
                        }
                        this.notifyIcon.ShowCustomBalloon(balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide, args.TimeToShow > 0 ? args.TimeToShow : 3000);
                    }
                }));
            }
            catch (System.Exception) {
            }
        }
    }
}
