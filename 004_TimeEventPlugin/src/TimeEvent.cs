/*
 * A MEF-exported plugin that lists incoming file-system event paths in a TabText window and
 * reports a simple status. The constructor creates that window, which is reused for the plugin's
 * lifetime, and a repeating 10-second timer that raises a started notification through the
 * ExtensionEvent. Once RegisterEvents has subscribed to the host's event source, file events
 * append their paths to the window and activate events position and show it. UnRegisterEvents must
 * be given the same source to detach the handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Plugin.Platform.Common;
using Common.Plugin.Platform.Events;


namespace TimeEventPlugin
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// A simple extension that handles the FileSystemEvent and pops up file paths
    /// </summary>
    #region TimeEvent

    [Export(typeof(IApplicationPlugin))]
    public class TimeEvent : IApplicationPlugin, IStatusQuery
    {
        /// <summary>
        /// One object is shared by the window, the timer and the host through ExtensionEvents, so
        /// all notifications go through it.
        /// </summary>
        ExtensionEvent eventPump = new ExtensionEvent();

        TabText textControl;

        System.Timers.Timer timer;

        Status status;

        public TimeEvent()
        {
            textControl = new TabText(eventPump, this.Name);
           // The interval is in milliseconds, so 10000 fires every 10 seconds, and AutoReset keeps
           // it repeating. Setting Enabled already starts the timer.
           timer = new System.Timers.Timer(10000) { Enabled = true, AutoReset = true };
            // With no SynchronizingObject, Elapsed runs on a thread-pool thread, so OnStarted
            // subscribers are called off the UI thread.
            timer.Elapsed += (object o, System.Timers.ElapsedEventArgs e) => {
                this.eventPump.RaiseStartedEvent("TimeEventPlugin - time elapsed and reset at " + DateTime.Now.ToShortTimeString());
            };
           timer.Start();
        }

        #region IApplicationPlugin Members
        IExtensionEvents IApplicationPlugin.ExtensionEvents
        {
            get
            {
                return eventPump;
            }
        }

        public string Name
        {
            get { return "TimeEventPlugin"; }
        }

        public string DisplayName
        {
            get { return "TimeEvent"; }
        }

        public string Version
        {
            get { return "0.0.0.1"; }
        }

        public UserControl UserSettingsControl
        {
            // no user settings needed
            get { return null; }
        }

        public void Initialize(UserContext userContext, string settings)
        {
            
        }
        /// <summary>
        /// Hook into the named events.  This is done after we are attached to the tray
        /// </summary>
        public void RegisterEvents(IApplicationEvents eventPump)
        {
            eventPump.OnFileSystemEvent += eventPump_OnFileSystemEvent;
            eventPump.OnActivateEvent += eventPump_OnActivateEvent;
        }
 
        public void UnRegisterEvents(IApplicationEvents eventPump)
        {
            eventPump.OnFileSystemEvent -= eventPump_OnFileSystemEvent;
            eventPump.OnActivateEvent -= eventPump_OnActivateEvent;
        }

        /// <summary>
        /// This stays false after the user closes the window, because closing only hides it.
        /// </summary>
        public bool IsVisible
        {
            get { return textControl.IsVisible; }
        }

        void eventPump_OnFileSystemEvent(object sender, EventArgs e)
        {
            // Only FileSystemInfoEventArg carries a path; other argument types are ignored.
            var arg = e as FileSystemInfoEventArg;
            if (arg != null)
            {
                // file event arrived, we have a file path
                textControl.Dispatcher.Invoke(new Action(() => textControl.GetApplicationMessage(arg.ItemPath)));
            }
           

        }

        void eventPump_OnActivateEvent(object sender, EventArgs e)
        {
            var arg = e as ActivateInfoEventArg;

            if(arg != null)
            {
                
                // The handler is added only while the window has not loaded yet. After the first
                // Show the window is loaded, so later activations do not add it again.
                if (!textControl.IsLoaded && arg.VisibleChangedHandler != null)
                    textControl.IsVisibleChanged += arg.VisibleChangedHandler;

                textControl.Dispatcher.Invoke(new Action(() =>
                    {
                        // NaN in either coordinate means no position was given, and the window
                        // keeps its current place. For example, Left 100 with Top NaN moves
                        // nothing.
                        if (!double.IsNaN(arg.Left) && !double.IsNaN(arg.Top))
                        {
                            textControl.Left = arg.Left;
                            textControl.Top = arg.Top;
                        }
                        
                        textControl.Topmost = arg.TopMost;
                        // Activate after Show brings an already visible window forward as well.
                        textControl.Show();
                        textControl.Activate();
                    }));
            }
        }
        
        #region IStatusQuery Members
        public string StatusMessage
        {
            get 
            {
                // This is constant and does not follow the Status property.
                return "Idle"; 
            }
        }

        public Status Status
        {
            get 
            {
                // Only Error, Critical and Other set through the setter are returned as stored.
                // Any other stored value is ignored: Status reads Busy while the window is the
                // active window and Available otherwise. For example, setting Busy reads back as
                // Available while the window is inactive.
                if (this.status == Status.Error || this.status == Status.Critical || this.status == Status.Other)
                    return this.status;

                if (textControl.IsActive)
                    return Status.Busy;

                return Status.Available;
            }
            set
            {
                this.status = value;
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
