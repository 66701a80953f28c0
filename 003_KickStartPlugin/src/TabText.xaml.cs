/*
 * Code-behind for the window that logs received messages. Each call to GetApplicationMessage
 * appends a line to textBox2 and raises a completed notification prefixed with the plugin name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Action = System.Action;
using Common.Plugin.Platform.Common;

namespace KickStartPlugin
{
	/// <summary>
	/// Interaction logic for TabText.xaml
	/// </summary>
	public partial class TabText
	{
		private ExtensionEvent eventPump;
		private string name;

		public TabText()
		{
			InitializeComponent();
		}

		public TabText(ExtensionEvent eventPump, string name) :this()
		{
			this.eventPump = eventPump;
			this.name = name;
		}

		public void GetApplicationMessage(string message)
		{
			// Invoke runs the update on the window's dispatcher, so callers on other threads can
			// use this method.
			Dispatcher.Invoke(new Action(() =>
			{
				this.textBox2.Text += "\r\n" + message;
				this.eventPump.RaiseCompletedEvent(this.name + " received: '" + message + "'");
			}));
		}

		/// <summary>
		/// The close is cancelled and the window hidden instead, so later activations can show the
		/// same instance.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Hide();
			e.Cancel = true;
		}
	}
}
