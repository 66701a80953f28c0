/*
 * Declares the application-wide events that a plugin subscribes to through RegisterEvents and
 * leaves through UnRegisterEvents.
 */
using System;

namespace Common.Plugin.Platform.Common
{
    public interface IApplicationEvents
    {
        event EventHandler OnApplicationStart;
        event EventHandler OnApplicationClose;
        event EventHandler OnModuleInitalize;
        event EventHandler OnFileSystemEvent;
        event EventHandler OnActivateEvent;
    }
}
