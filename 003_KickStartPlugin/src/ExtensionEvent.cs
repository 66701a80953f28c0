/*
 * Relays plugin notifications to whichever host handlers subscribe to the three events. Each raise
 * method wraps its message in a PluginNotifyIconMessageArgs of notification type and does nothing
 * while its event has no subscribers.
 */
using System;
using Common.Plugin.Platform.Common;
using Common.Plugin.Platform.Events;

namespace KickStartPlugin
{
    public class ExtensionEvent : IExtensionEvents
    {
        public event EventHandler OnStarted;
        public event EventHandler OnCompleted;
        public event EventHandler OnError;

        /// <summary>
        /// openPath is copied into InvokeOnClickCommand and stays null when omitted.
        /// </summary>
        public void RaiseCompletedEvent(string message, string openPath = null)
        {
            if (null != this.OnCompleted)
            {
                this.OnCompleted(this, new PluginNotifyIconMessageArgs
                {
                    Message = message,
                    NotificationType = PluginNotifyMessageType.Notification,
                    InvokeOnClickCommand = openPath,
                });
            }
        }

        public void RaiseStartedEvent(string message)
        {
            if (null != this.OnStarted)
            {
                this.OnStarted(this, new PluginNotifyIconMessageArgs
                {
                    Message = message,
                    NotificationType = PluginNotifyMessageType.Notification,
                });
            }
        }

        /// <summary>
        /// Unlike the other two raises, an error sets Critical severity and ForceMessage to true.
        /// </summary>
        public void RaiseErrorEvent(string message)
        {
            if (null != this.OnError)
            {
                this.OnError(this, new PluginNotifyIconMessageArgs
                {
                    Severity = PluginMessageSeverity.Critical,
                    Message = message,
                    NotificationType = PluginNotifyMessageType.Notification,
                    ForceMessage = true
                });
            }
        }

        public AuthenticationDelegate Authenticate { get; set; }
    }
}
