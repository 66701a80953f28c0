/*
 * Exported through MEF as an IApplicationPlugin that also answers status queries. It owns one
 * TabText window and one ExtensionEvent, and hands the ExtensionEvent to the window at
 * construction so the window's notifications reach the host through ExtensionEvents. After
 * RegisterEvents, host file-system events append the item path to the window, and activate events
 * position, show and activate it. Both handlers marshal onto the window's dispatcher.
 * UnRegisterEvents detaches the same two handlers from the source it is given.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Common.Plugin.Platform.Common;
using Common.Plugin.Platform.Events;

namespace KickStartPlugin
{
    [Export(typeof (IApplicationPlugin))]
    public class KickStart : IApplicationPlugin, IStatusQuery 
    {
	    #region IApplicationPlugin Members
        private TabText textControl;
        /// <summary>
        /// Only Disabled, Paused or Error stored here change what Status reports; any other value
        /// is replaced by the window's activity.
        /// </summary>
        private Status status;
        private ExtensionEvent eventPump = new ExtensionEvent();
        IExtensionEvents IApplicationPlugin.ExtensionEvents { get { return this.eventPump; } }
        public string Name { get { return "KickStartPlugin"; } }
        public string DisplayName { get {  return "KickStart"; } }
        public string Version { get { return "0.0.0.1"; } }
        public UserControl UserSettingsControl { get{ return null;} }
	    #endregion

        public KickStart()
        {
            this.textControl = new TabText(this.eventPump, this.Name);
        }

        public void Initialize(UserContext userContext, string settings)
        {
        }

		public void RegisterEvents(IApplicationEvents eventPump)
		{
			eventPump.OnFileSystemEvent += this.eventPump_OnFileSystemEvent;
			eventPump.OnActivateEvent += this.eventPump_OnActivateEvent;
		}

		public void UnRegisterEvents(IApplicationEvents eventPump)
		{
			eventPump.OnFileSystemEvent -= this.eventPump_OnFileSystemEvent;
            eventPump.OnActivateEvent -= this.eventPump_OnActivateEvent;

		}

		public bool IsVisible { get { return this.textControl.IsVisible; } }

		/// <summary>
		/// Arguments of any other type are ignored.
		/// </summary>
		private void eventPump_OnFileSystemEvent(object sender, EventArgs e)
		{
			var arg = e as FileSystemInfoEventArg;
			if (null == arg)
				return;

			this.textControl.Dispatcher.Invoke(new Action(() =>
			{
				this.textControl.GetApplicationMessage(arg.ItemPath);
			}));
		}

		private void eventPump_OnActivateEvent(object sender, EventArgs e)
		{
			var arg = e as ActivateInfoEventArg;
			if (null == arg)
				return;

			// The host's visibility handler is attached only while the window has not yet loaded.
			if (!this.textControl.IsLoaded && null != arg.VisibleChangedHandler)
			    this.textControl.IsVisibleChanged += arg.VisibleChangedHandler;

			this.textControl.Dispatcher.Invoke(new Action(() =>
			{
				// A NaN in either coordinate leaves the window where it is.
				if (!double.IsNaN(arg.Left) && !double.IsNaN(arg.Top))
				{
					this.textControl.Left = arg.Left;
					this.textControl.Top = arg.Top;
				}
				this.textControl.Topmost = arg.TopMost;

				this.textControl.Show();
				this.textControl.Activate();
			}));
		}

		#region IStatusQuery Members

		public string StatusMessage
		{
			get { return "Idle"; }
		}

		public Status Status
		{
			get
			{
				// Pass through the disabled, paused and error states if set
				if (this.status == Status.Disabled || this.status == Status.Paused || this.status == Status.Error)
					return this.status;

				// For example, with Idle stored and the window active, Running is reported.
				return this.textControl.IsActive ? Status.Running : Status.Idle;
			}
			set
			{
				this.status = value;
			}
		}

		#endregion
	}
}
