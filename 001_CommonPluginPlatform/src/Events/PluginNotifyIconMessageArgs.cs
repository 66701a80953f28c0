using System;
namespace Common.Plugin.Platform.Events
{
    #region Plugin Notify Icon Message arguments instance
    /// <summary>
    /// Notifies a shell or a plugin of a message to be displayed
    /// such as in a taskbar
    /// </summary>
    public class PluginNotifyIconMessageArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string IconName { get; set; }
        public PluginNotifyMessageType NotificationType { get; set; }
        /// <summary>
        /// Plain int with no unit applied here; zero and negative values are passed on unchanged.
        /// </summary>
        public int TimeToShow { get; set; }
        public bool ForceMessage { get; set; }
        /// <summary>
        /// Unlike the other members this is a public field, not a property, and it defaults to
        /// Information when the sender leaves it unset.
        /// </summary>
        public PluginMessageSeverity Severity = PluginMessageSeverity.Information;
        public string InvokeOnClickCommand { get; set; }

    }
    #endregion

}
