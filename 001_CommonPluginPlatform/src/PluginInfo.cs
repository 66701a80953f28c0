using System;
using System.Collections.Generic;
namespace Common.Plugin.Platform
{
    #region Plugin Info Definition
    /// <summary>
    /// Info on plugin to help identify it, validate it and integrate it to the system
    /// </summary>
    public class PluginInfo
    {
        //Short name which may be used to identify the plugin in environments without space for displayname
        public string Name { get; set; }
        //A unique identifier of the plugin
        public Guid Id { get; set; }
        //This is the public version number of the plugin
        public string Version { get; set; }
        //Name of the plugin in display situations
        public string DisplayName { get; set; }
        //Files that embody the plugin or to be included in the plugin
        public IList<string> PluginFiles { get; set; }
        //Settings passed to the plugin when it is initialized
        public string Settings { get; set; }

    }
    #endregion
}
