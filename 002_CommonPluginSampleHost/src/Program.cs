/*
 * Starts the program through a single-instance manager, passing it the command-line arguments.
 */
namespace Common.Plugin.SampleHost {
    using System;

    public class EntryPoint {
        [STAThread]
        public static void Main(string[] args) {
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }
}
