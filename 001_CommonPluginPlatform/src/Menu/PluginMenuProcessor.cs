/*
 * Collects plugin menu items from every .config file under a per-user roaming plugins folder and
 * launches their commands. Each public getter calls ParseMenuItems with one PluginMenuType; that
 * method numbers the items in the order it finds them and resolves relative icon paths. Execute
 * puts the chosen file and source into an item's VerbCommand and starts its Application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Common.Plugin.Platform.Menu
{
    /// <summary>
    /// P/Invoke to GDI DeleteObject, which frees the HBITMAP that a PluginMenuItem creates.
    /// </summary>
    internal class NativeMethods
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);
    }

    public static class PluginMenuProcessor
    {
        // cache the plugin config path to avoid expensive repeated calls to Environment.GetFolderPath().
        private static string pluginConfigPath = null;

        public static IList<PluginMenuItem> GetShellMenuItems()
        {
            return ParseMenuItems(PluginMenuType.Shell);
        }

        public static IList<PluginMenuItem> GetAddInMenuItems()
        {
            return ParseMenuItems(PluginMenuType.AddIn);
        }

        public static IList<PluginMenuItem> GetApplicationMenuItems()
        {
            return ParseMenuItems(PluginMenuType.Application);
        }

        /// <summary>
        /// Example: VerbCommand /open %1 /from %2, with file C:\a.txt and source S, becomes /open
        /// "C:\a.txt" /from "S".
        /// </summary>
        public static void Execute(IntPtr hWnd, PluginMenuItem shellMenuItem, string source, string file)
        {
            // replace %1 with %file and %2 with source.

            // Make sure we wrap file names in ""
            string sVerbCommand = shellMenuItem.VerbCommand
                .Replace("%1", "\"" + file + "\"")
                .Replace("%2", "\"" + source + "\"");

            System.Diagnostics.Process.Start(shellMenuItem.Application, sVerbCommand);
        }

        /// <summary>
        /// Built once per process on first use from the roaming ApplicationData folder and a fixed
        /// plugins subfolder.
        /// </summary>
        private static string PluginConfigPath
        {
            get
            {
                if (pluginConfigPath == null)
                {
                    string roamingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    pluginConfigPath = Path.Combine(roamingPath, "AbacusBillingClient\\Plugins");
                }
                return pluginConfigPath;
            }
        }

        /// <summary>
        /// Returns an empty list when the plugins folder is missing; otherwise it searches that
        /// folder and all its subfolders for *.config files.
        /// </summary>
        private static IList<PluginMenuItem> ParseMenuItems(PluginMenuType type)
        {
            List<PluginMenuItem> menuItems = new List<PluginMenuItem>();

            uint ordinal = 0;

            if (Directory.Exists(PluginConfigPath))
            {
                string[] files = Directory.GetFiles(PluginConfigPath, "*.config", SearchOption.AllDirectories);

                foreach (string fileName in files)
                {
                    foreach (PluginMenuItem item in PluginMenu.Parse(fileName, type))
                    {
                        // The counter runs across all files, so ordinals are unique within one
                        // call and start at 0 on every call.
                        item.Ordinal = ordinal++;
                        // A relative icon path is resolved against the folder of the config file
                        // that declared it; an item with no icon keeps none.
                        item.MenuIcon = string.IsNullOrEmpty(item.MenuIcon) || Path.IsPathRooted(item.MenuIcon) ? item.MenuIcon : Path.Combine(Path.GetDirectoryName(fileName), item.MenuIcon);
                        // Example: Plugins\X\a.config declaring icon.png gets the icon path
                        // Plugins\X\icon.png.
                        menuItems.Add(item);
                    }
                }
            }

            return menuItems;
        }
    }
}
