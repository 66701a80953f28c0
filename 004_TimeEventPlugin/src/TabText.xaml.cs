/*
 * A log window: each message passed to GetApplicationMessage is appended to a text box. Closing
 * the window only hides it, so the same instance can be shown again.
 */
using System;
using System.Windows;



namespace TimeEventPlugin
{
    /// <summary>
    /// Interaction logic for TabText.xaml
    /// </summary>
    public partial class TabText : Window
    {
        private ExtensionEvent eventPump;
        string name;        

        public TabText()
        {
            InitializeComponent();
        }

        public TabText(ExtensionEvent eventPump, string name)
            : this()
        {
            this.eventPump = eventPump;            
            this.name = name;
        }

        public void GetApplicationMessage(string message)
        {
            // Marshals the append onto the window's UI thread so that callers on other threads can
            // log. The break is added before each message, so an empty box starts with a blank
            // line.
            this.Dispatcher.Invoke(new Action(() => textBox2.Text = textBox2.Text + "\r\n" + message));                
        }   

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            // Cancelling keeps the window usable, since a closed WPF window cannot be shown again.
            e.Cancel = true;
        }
    }
}
