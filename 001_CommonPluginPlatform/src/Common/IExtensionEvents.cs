using System;

namespace Common.Plugin.Platform.Common
{
    /// <summary>
    /// Events a plugin raises so the host can follow its processing.
    /// </summary>
    public interface IExtensionEvents
    {
        /// <summary>
        /// Raised when the extension is about to start processing.
        /// </summary>
        event EventHandler OnStarted;
        /// <summary>
        /// Raised when extension finished processing
        /// </summary>
        event EventHandler OnCompleted;
        /// <summary>
        /// Raised when extension encountered a fatal error.
        /// </summary>
        event EventHandler OnError;
    }
}
