using System;
using System.Collections.Generic;

namespace Common.Plugin.Platform
{
    using System.Linq;
    using global::Common.Plugin.Platform.Common;
    #region Plugin Manager Definition
    /// <summary>
    /// This class manages all plugins for the application by providing the following:
    /// a.Retrieving plugins from their location
    /// b.Registering plugin services and provide events to notify hosting application
    /// of plugin state changes
    /// The instance manages all aspects of plugin lifecycle upto unloading
    /// The host application boostraps and changes the state of the plugins via the instance of this class
    /// </summary>
    public class PluginManager
	{

        public enum PluginLoadStatus
        {
            Busy = 0,
            Found = 1,
            Loaded = 2,
            Unchanged=3,
            OneorMorePluginsFailedValidation=4
        }
        #region Private members
        /// <summary>
        /// Supplies the composed plugin instances; RegisterExtensions composes it only once for the
        /// life of this manager.
        /// </summary>
        private IComposition<IApplicationPlugin> extensionComposer;
		
		private IList<IApplicationPlugin> loadedExtensions;
	    private bool initialized;
        private IList<PluginInfo> badPlugins;
        private IList<PluginInfo> activePlugins;

        /// <summary>
        /// Static, so the lock is shared by every PluginManager instance in the process, not just
        /// this one.
        /// </summary>
        private static object pluginLock = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// This takes in the Extensions Composer that discovers Extensions
        /// </summary>
        public PluginManager(IComposition<IApplicationPlugin> extensionComposer)
		{
			this.extensionComposer = extensionComposer;
			loadedExtensions = new List<IApplicationPlugin>();
            badPlugins = new List<PluginInfo>();
            activePlugins = new List<PluginInfo>();
            initialized = false;
		}
        #endregion

        #region Public properties
        /// <summary>
        /// Returns the loaded plugin with the given name or null if none is loaded
        /// </summary>
        public IApplicationPlugin GetPlugin(string name)
        {
            // Matches by Name, while EngagePlugins and UnLoadExtensions match loaded plugins by
            // DisplayName.
            return loadedExtensions.FirstOrDefault(p => p.Name == name);
        }
        /// <summary>
        /// This is a collection of all the plugins that failed to initialize
        /// </summary>
        public IEnumerable<PluginInfo> BadPlugins
        {
            get { return badPlugins; }
        }
        /// <summary>
        /// This is a collection of all registered plugins
        /// </summary>
        public IEnumerable<PluginInfo> ActivePlugins
        {
            get { return activePlugins; }
        }
        /// <summary>
        /// Returns true if any of the plugins has UI visible on the shell's area
        /// </summary>
        public bool IsAnyPluginVisible
        {
            get
            {
                // Evaluated live on every read; false when nothing is loaded.
                return loadedExtensions.Any(p => p.IsVisible == true);
            }
        }
        /// <summary>
        /// This is a collection of messages that plugin have in response to their  action or state
        /// </summary>
        public IEnumerable<string> LoadedPluginStatusMessages
        {
            get
            {
                // Plugins with a null, empty or whitespace status are dropped, e.g. "Sync: done"
                // appears but a blank status does not.
                return (from p in loadedExtensions
                        select string.IsNullOrWhiteSpace(p.StatusMessage) ? null : string.Format("{0}: {1}", p.DisplayName, p.StatusMessage)).Where(p => p != null);
            }
        }
        /// <summary>
        /// Returns true if all plugins are in "idle" state and not actively
        /// performing a "BIG/user triggered" action
        /// </summary>
        public bool IsIdle
        {
            get
            {
                // True on an empty list, so with no plugins loaded the manager always counts as
                // idle.
                return loadedExtensions.All(p => p.Status == Status.Idle);
            }
        }
        /// <summary>
        /// Indicates whether all current plugins are aleady initialized in the <see cref="RegisterExtensions"/>
        /// </summary>
        public bool IsInitialized
        {
            get { return initialized; }
        }
        #endregion

        #region Public Methods 
        /// <summary>
        /// This is the method that is called to engage all plugins.
        /// Plugins that are neither loaded nor marked bad are downloaded via the given delegate.
        /// If any plugin is still busy nothing is done and Busy is returned
        /// </summary>
        /// <param name="plugins">A collection of plugins that must be engaged</param>
        /// <param name="pluginDownloadDelegate">A delegate that downloads a plugin</param>
        /// <returns>PluginLoadStatus that enumerates several statuses to the outcome of the registration</returns>
        public PluginLoadStatus EngagePlugins(IEnumerable<PluginInfo> plugins,DownloadPluginDelegate pluginDownloadDelegate)
          
        {
            // Stays Busy when any loaded plugin is not Idle, and in that case nothing is touched.
            var status = PluginLoadStatus.Busy;
            if (IsIdle)
            {
                status = PluginLoadStatus.Unchanged;
                // Loaded plugins are suspended while downloads run; they go back to Idle only when
                // nothing needed downloading.
                loadedExtensions.ToList().ForEach(p => p.Status = Status.Suspended);
                foreach (var plugin in plugins)
                {
                    // A plugin counts as loaded only when both display name and version match, so
                    // a new version is downloaded again.
                    if (loadedExtensions.Any(p => p.DisplayName == plugin.DisplayName && p.Version == plugin.Version)) continue;//Skip early if the plugin is loaded

                    if (badPlugins.Any(p => p.DisplayName == plugin.DisplayName && p.Version == plugin.Version)) continue;//Skip early if it has been marked bad and so must be ignored
                    var downloadRes = false;
                    if (pluginDownloadDelegate != null)
                    {
                        try
                        {
                            downloadRes = pluginDownloadDelegate(plugin);
                            // One retry on a false result; an exception in either call is
                            // swallowed and counts as failure.
                            if (!downloadRes) downloadRes = pluginDownloadDelegate(plugin);//Try again
                        }
                        catch { }
                    }
                    // Overwritten for each plugin, so the result reflects only the last plugin
                    // that needed downloading.
                    status = downloadRes ? PluginLoadStatus.Loaded : PluginLoadStatus.Found;
                }
                // On Loaded or Found the plugins stay Suspended; the caller is left to change
                // their state.
                if (status == PluginLoadStatus.Unchanged) loadedExtensions.ToList().ForEach(p => p.Status = Status.Idle);
            }
            return status;
        }
        /// <summary>
        /// This is a method to register all new plugins on the system.
        /// Composed extensions that match one of the given plugins are initialized and registered
        /// </summary>
        /// <param name="plugins">A collection of new plugins that must be registered and eventually activated</param>
        /// <returns>Boolean that indicates whether the plugins were composed and registered<see cref="bool"/></returns>
        public bool RegisterExtensions(IApplicationEvents appEvent,EventHandler extCallback,UserContext userContext,IEnumerable<PluginInfo> plugins)
        {
            var status = false;
            PluginInfo currentPlugin;
            if (!initialized)
            {
                lock (pluginLock)
                {
                    // Checked again inside the lock so two callers cannot both compose and
                    // register.
                    if (!initialized)
                    {
                        try
                        {
                            extensionComposer.Compose();
                            if (extensionComposer.ComposedItems != null)
                            {
                                foreach (var extension in extensionComposer.ComposedItems)
                                {
                                    // Extensions with no matching PluginInfo Name are skipped and
                                    // neither loaded nor marked bad.
                                    currentPlugin = plugins.FirstOrDefault(p=>p.Name==extension.Name);
                                    if (currentPlugin != null)
                                    {
                                        try
                                        {
                                            // If Initialize or any subscription throws, the plugin
                                            // goes to badPlugins, but handlers added before the
                                            // throw stay attached.
                                            extension.Initialize(userContext,currentPlugin.Settings);
                                            extension.ExtensionEvents.OnStarted += extCallback;
                                            extension.ExtensionEvents.OnCompleted += extCallback;
                                            extension.ExtensionEvents.OnError += extCallback;
                                            extension.RegisterEvents(appEvent);
                                            loadedExtensions.Add(extension);
                                            activePlugins.Add(currentPlugin);
                                        }
                                        catch (Exception ex)
                                        {
                                            badPlugins.Add(currentPlugin);
                                        }
                                    }
                                  
                                }
                                // Only set when ComposedItems is non-null; a null result still
                                // returns true and allows another attempt later.
                                initialized = true;
                            }
                            // An exception from Compose skips this, so false means composition
                            // failed or registration already happened.
                            status = true;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// This is a method to UnLoad all registered plugins that match an input
        /// The corresponding entry is removed from the loaded plugins collection
        /// As a standard convention, deployers of plugins should always increment the version 
        /// on the module.plugins for a non-reverse unloading operation
        /// </summary>
        /// <param name="plugins">Plugins that must be unloaded</param>
        /// <returns>void</returns>
        public void UnLoadExtensions(IApplicationEvents appEvent, EventHandler extCallback, IEnumerable<PluginInfo> plugins)
        {
            IApplicationPlugin shellPlugin;
            foreach(var plugin in plugins)
            {
                // Unloaded plugins stay in activePlugins, and initialized is not reset.
                shellPlugin=loadedExtensions.FirstOrDefault(p=>p.DisplayName==plugin.DisplayName);
                if (shellPlugin != null)
                {
                    shellPlugin.ExtensionEvents.OnStarted -= extCallback;
                    shellPlugin.ExtensionEvents.OnCompleted -= extCallback;
                    shellPlugin.ExtensionEvents.OnError -= extCallback;
                    shellPlugin.UnRegisterEvents(appEvent);
                    // Only the first plugin with that DisplayName is removed per entry.
                    loadedExtensions.Remove(shellPlugin);
                }
            }
        }
        #endregion
    }
    #endregion
}
