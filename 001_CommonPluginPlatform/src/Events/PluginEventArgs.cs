/*
 * Enums for plugin message severity, numbered from 1, and for notify types, where Both (3) equals
 * Message (1) plus ChangeIcon (2).
 */
using Common.Plugin.Platform.Common;

namespace Common.Plugin.Platform.Events
{
    public enum PluginMessageSeverity
    {
        Information = 1,
        Warning,
        Error,
        Critical,
    }

    public enum PluginNotifyMessageType
    {
        Message=1,
        ChangeIcon=2,
        Both=3,
        Notification=4,
        ToolTip=8,
    }
}
