/*
 * Event arguments that carry a screen position and a topmost flag, fixed at construction, plus a
 * settable handler for visibility-change notifications.
 */
using System;
using System.Windows;

namespace Common.Plugin.Platform.Events
{
    #region Activate Info Event Args Instance
    /// <summary>
    /// To switch a plugin control to the front off the heap
    /// </summary>
    public class ActivateInfoEventArg : EventArgs
    {
        /// <summary>
        /// topmost defaults to false, so a caller passing only left and top gets a non-topmost
        /// request.
        /// </summary>
        public ActivateInfoEventArg(double left, double top, bool topmost=false)
        {
            this.Left = left;
            this.Top = top;
            this.TopMost=topmost;
        }

        public double Left { get; private set; }
        public double Top { get; private set; }
        public bool TopMost { get; private set; }

        public DependencyPropertyChangedEventHandler VisibleChangedHandler { get; set; }
    }
}
#endregion
