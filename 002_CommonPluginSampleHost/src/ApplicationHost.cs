/*
 * Connects the window to the plugin manager. It builds a PluginManager over a Plugins folder under
 * the roaming application data directory. It loads or removes plugins from PluginInfo lists, and
 * raises its events to the plugins that subscribed. The first load passes this object to the
 * manager's RegisterExtensions, and that handshake's result decides what a validation failure
 * does: exit the process, or delete only the bad plugins. FileSystemEvent and ActivateEvent reach
 * either every subscriber or only the handlers whose target is the named plugin. Messages that
 * plugins send back arrive in PluginNotifyMessage and go on to the delegate given to the
 * constructor. A second namespace holds a helper that raises or wires routed events on a UIElement
 * or a ContentElement.
 */
namespace Common.Plugin.SampleHost {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using Common.Plugin.Platform;
    using Common.Plugin.Platform.Common;
    using Common.Plugin.Platform.Events;
    using System.IO;
    
    /// <summary>
    /// Receives the text of each plugin notification that PluginNotifyMessage accepts.
    /// </summary>
    public delegate void GetMessageDelegate(string message);

    /// <summary>
    /// Passed as `this` to the manager's RegisterExtensions and UnLoadExtensions, so the
    /// IApplicationEvents events below are the ones plugins can subscribe to.
    /// </summary>
    public class ApplicationHost : IApplicationEvents {
        PluginManager pluginManager;
        public event EventHandler OnApplicationStart;
        public event EventHandler OnApplicationClose;
        public event EventHandler OnModuleInitalize;
        public event EventHandler OnFileSystemEvent;
        public event EventHandler OnActivateEvent;
        /// <summary>
        /// May be null, in which case plugin messages are dropped in PluginNotifyMessage.
        /// </summary>
        private GetMessageDelegate getMessageDelegate;
        
        public ApplicationHost(GetMessageDelegate getmessage = null) {
            this.getMessageDelegate = getmessage;
            // RemovePlugins builds the same path on its own; keep the two in step, since it
            // deletes folders under it by DisplayName.
            this.pluginManager = new PluginManager(new PluginFactory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Common.Plugin.Platform\Plugins")));
        }
        
        /// <summary>
        /// One status line per loaded plugin, joined with CRLF; an empty string until the manager
        /// is initialized.
        /// </summary>
        public string ExtensionStatusMessage {
            get {
                return (this.pluginManager.IsInitialized
                                ? string.Join("\r\n", this.pluginManager.LoadedPluginStatusMessages)
                                : string.Empty);
            }
        }
        
        public bool PluginsInitialized {
            get {
                return this.pluginManager.IsInitialized;
            }
        }
        
        public bool AnyPluginVisible {
            get {
                return this.pluginManager.IsAnyPluginVisible;
            }
        }

        /// <summary>
        /// Any exception thrown while engaging plugins is caught and dropped, so callers learn the
        /// outcome only through PluginsInitialized or LoadedPlugins.
        /// </summary>
        internal void ReloadPlugins(IEnumerable<PluginInfo> plugins) {
            // If the manager is already initialized, firstTime stays false, so a validation failure
            // removes only the bad plugins. Before initialization, firstTime takes the handshake's
            // result, and true means a validation failure ends the process.
            bool firstTime = false;
            if (this.pluginManager.IsInitialized == false) {
                firstTime = this.RegisterPluginHandshake(plugins);
            }
            try {
                PluginManager.PluginLoadStatus status = this.pluginManager.EngagePlugins(plugins, null);
                if ((status == PluginManager.PluginLoadStatus.OneorMorePluginsFailedValidation)) {
                    if (firstTime) {
                        this.StopApplication();
                    }
                    else {
                        // Deletes the folders of the plugins that failed validation and unloads
                        // them, leaving the rest running.
                        this.RemovePlugins(this.pluginManager.BadPlugins);
                    }
                }
            }
            catch (Exception) {
            }
        }
        
        /// <summary>
        /// Does nothing before initialization. For each plugin it first deletes the folder named
        /// after its DisplayName, then unloads the plugins. For example, DisplayName "KickStart"
        /// removes %APPDATA%\Common.Plugin.Platform\Plugins\KickStart with all its contents.
        /// </summary>
        internal void RemovePlugins(IEnumerable<PluginInfo> plugins) {
            if (this.pluginManager.IsInitialized) {
                string pluginsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Common.Plugin.Platform\Plugins");
                plugins.ToList().ForEach(p => { if (Directory.Exists(Path.Combine(pluginsPath, p.DisplayName))) Directory.Delete(Path.Combine(pluginsPath, p.DisplayName), true); });
                this.UnRegisterPluginHandshake(plugins);
            }
        }

        /// <summary>
        /// Removes every active plugin that is not in the given list, using PluginInfo's equality
        /// for the comparison.
        /// </summary>
        internal void RemoveExceptPlugins(IEnumerable<PluginInfo> plugins) {
            this.RemovePlugins(this.pluginManager.ActivePlugins.Except(plugins));
        }

        /// <summary>
        /// Ends the whole process at once with exit code 0, instead of going through the WPF
        /// application's shutdown.
        /// </summary>
        private void StopApplication() {
            try {
                Environment.Exit(0);
            }
            catch (Exception) {
            }
        }
        
        /// <summary>
        /// The returned flag becomes firstTime in ReloadPlugins.
        /// </summary>
        private bool RegisterPluginHandshake(IEnumerable<PluginInfo> plugins) {
            return this.pluginManager.RegisterExtensions(this, this.PluginNotifyMessage, this.GetUserContext(), plugins);
        }
        
        private void UnRegisterPluginHandshake(IEnumerable<PluginInfo> plugins) {
            this.pluginManager.UnLoadExtensions(this, this.PluginNotifyMessage, plugins);
        }
        
        /// <summary>
        /// Raises the activate event only to the plugin with this name. The event carries the
        /// caller's window position and a handler for the plugin window's visibility changes.
        /// </summary>
        public void ShowExtensionDialog(string name, double left, double top) {
            this.ActivateEvent(new ActivateInfoEventArg(left, top, false) {
                            VisibleChangedHandler = this.PluginVisibilityChanged,
                        }, name);
        }
        
        private void PluginVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
            Window window = (sender as Window);
            if ((window != null)) {
                if (window.IsVisible) {
                }
                else {
                }
            }
        }
        
        /// <summary>
        /// Returns null when no plugin has this name.
        /// </summary>
        public UserControl GetPluginSettings(string name) {
            IApplicationPlugin plugin = this.pluginManager.GetPlugin(name);
            return ((plugin != null)
                            ? plugin.UserSettingsControl
                            : null);
        }
        
        /// <summary>
        /// MainWindow builds its plugin menu items from this list.
        /// </summary>
        public IEnumerable<PluginInfo> LoadedPlugins {
            get {
                return this.pluginManager.ActivePlugins;
            }
        }
        
        private UserContext GetUserContext() {
            return new UserContext() {
                        AppDataPath = "%appdata%",
                        TempPath = "%temp%",
                        UserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name.Split(new char[] {'\\'}).Last()
                    };
        }

        /// <summary>
        /// Walks the invocation list so that each handler runs in its own try, and a plugin that
        /// throws does not stop the others. With no identity, every subscriber gets the event.
        /// Otherwise only handlers whose Target is the object GetPlugin returns are invoked, so a
        /// handler declared on a different object than the plugin is skipped.
        /// </summary>
        public void FileSystemEvent(EventArgs args, string pluginidentity = null) {
            if ((this.OnFileSystemEvent != null)) {
                foreach (EventHandler item in this.OnFileSystemEvent.GetInvocationList()) {
                    try {
                        if (pluginidentity == null) {
                            item.Invoke(this, args);
                            continue;
                        }
                        else {
                            IApplicationPlugin plugin = this.pluginManager.GetPlugin(pluginidentity);
                            if (item.Target == plugin) {
                                item.Invoke(this, args);
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Same delivery rules as FileSystemEvent, applied to OnActivateEvent; ShowExtensionDialog
        /// calls it with a plugin name.
        /// </summary>
        public void ActivateEvent(EventArgs args, string pluginidentity = null) {
            if ((this.OnActivateEvent != null)) {
                foreach (EventHandler item in this.OnActivateEvent.GetInvocationList()) {
                    try {
                        if (pluginidentity == null) {
                            item.Invoke(this, args);
                            continue;
                        }
                        else {
                            IApplicationPlugin plugin = this.pluginManager.GetPlugin(pluginidentity);
                            if (item.Target == plugin) {
                                item.Invoke(this, args);
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
            }
        }
        
        /// <summary>
        /// The callback handed to plugins at registration. Only PluginNotifyIconMessageArgs are
        /// forwarded; any other EventArgs is ignored.
        /// </summary>
        public void PluginNotifyMessage(object sender, EventArgs args) {
            PluginNotifyIconMessageArgs message = (args as PluginNotifyIconMessageArgs);
            if ((message != null)) {
                if ((this.getMessageDelegate != null))
                    this.getMessageDelegate(message.Message);
            }
        }
    }
}

namespace Common.Plugin.SampleHost.Taskbar {
    using System;
    using System.Windows;

    /// <summary>
    /// UIElement and ContentElement each declare their own RaiseEvent, AddHandler and
    /// RemoveHandler, so each method dispatches on the actual type. Any other DependencyObject is
    /// ignored without error.
    /// </summary>
    internal static class RoutedEventHelper {
        internal static void RaiseEvent(DependencyObject target, RoutedEventArgs args) {
            if (target is UIElement) {
                (target as UIElement).RaiseEvent(args);
            }
            else {
                if ((target is ContentElement)) {
                    (target as ContentElement).RaiseEvent(args);
                }
            }
        }
        
        internal static void AddHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler) {
            UIElement elm = (element as UIElement);
            if ((elm != null)) {
                elm.AddHandler(routedEvent, handler);
            }
            else {
                ContentElement celm = (element as ContentElement);
                if ((celm != null)) {
                    celm.AddHandler(routedEvent, handler);
                }
            }
        }
        
        internal static void RemoveHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler) {
            UIElement elm = (element as UIElement);
            if ((elm != null)) {
                elm.RemoveHandler(routedEvent, handler);
            }
            else {
                ContentElement celm = (element as ContentElement);
                if ((celm != null)) {
                    celm.RemoveHandler(routedEvent, handler);
                }
            }
        }
    }
}
