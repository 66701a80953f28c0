/*
 * Turns plugin activity into notifications for whoever subscribes. Each Raise method checks that
 * its event has a subscriber and, if so, invokes it with a tooltip-type
 * PluginNotifyIconMessageArgs carrying the given text. Without a subscriber the call does nothing.
 */
namespace TimeEventPlugin
{
    using Common.Plugin.Platform.Common;
    using Common.Plugin.Platform.Events;
    using System;
    using System.Windows.Controls;
    using System.Windows.Threading;

    #region Event Pump
    public class ExtensionEvent : IExtensionEvents
    {
        public event EventHandler OnStarted;
        public event EventHandler OnCompleted;
        public event EventHandler OnError;

        /// <summary>
        /// openPath is copied unchanged into InvokeOnClickCommand; when omitted it stays null.
        /// </summary>
        public void RaiseCompletedEvent(string message, string openPath = null)
        {
            if (OnCompleted != null)
            {
                OnCompleted(this, new PluginNotifyIconMessageArgs() { Message = message, NotificationType = PluginNotifyMessageType.ToolTip, InvokeOnClickCommand = openPath });
            }
        }

        public void RaiseStartedEvent(string message)
        {
            if (OnStarted != null)
            {
                this.OnStarted(this, new PluginNotifyIconMessageArgs() { Message = message, NotificationType = PluginNotifyMessageType.ToolTip });

            }
        }

        public void RaiseErrorEvent(string message)
        {
            if (OnError != null)
            {
                // Only the error notification sets Error severity and ForceMessage; the started
                // and completed ones leave both at their defaults.
                OnError(this, new PluginNotifyIconMessageArgs() { Severity = PluginMessageSeverity.Error, Message = message, NotificationType = PluginNotifyMessageType.ToolTip, ForceMessage = true });
            }
        }

        AuthenticationDelegate authenticate;

        /// <summary>
        /// The delegate is stored and handed back as is; this class never invokes it.
        /// </summary>
        public AuthenticationDelegate Authenticate
        {
            get { return authenticate; }
            set { authenticate = value; }
        }
    }
    #endregion
}
