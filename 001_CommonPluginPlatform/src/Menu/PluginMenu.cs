/*
 * Reads plugin menu definitions from an XML file and offers lookups over the resulting items.
 * Parse collects the elements named after the menu type plus "MenuItem". It renames each one to
 * PluginMenuItem, hands its XML text to PluginMenuItem.Parse and keeps the non-null results. The
 * extension methods scan a list in order and return the first item that matches a verb or an
 * ordinal, or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Linq;
namespace Common.Plugin.Platform.Menu
{
    #region Plugin Menu Definition
    /// <summary>
    /// PluginMenu
    /// Describes where to install the plugin and how to launch the plugin to start 
    /// </summary>
    public class PluginMenu
    {
        public PluginMenuItem ShellMenuItem { get; set; }
        public PluginMenuItem AddInMenuItem { get; set; }
        public PluginMenuItem ApplicationMenuItem { get; set; }

        /// <summary>
        /// Any exception, including the FileNotFoundException thrown for a missing file, is
        /// swallowed by the empty catch, so the caller receives the items gathered so far; for a
        /// missing or unloadable file this is an empty list.
        /// </summary>
        internal static IEnumerable<PluginMenuItem> Parse(string filePath, PluginMenuType type)
        {
            IList<PluginMenuItem> menuItems = new List<PluginMenuItem>();
            try
            {
                PluginMenuItem menuItem;
                if (File.Exists(filePath))
                {
                    // The element name is the enum value's name followed by MenuItem, and
                    // Descendants matches it at any depth in the document.
                    foreach (var element in XDocument.Load(filePath).Descendants(type + "MenuItem"))
                    {
                        // Only the element's own name changes, so "ShellMenuItem" becomes
                        // "PluginMenuItem" and its values stay as written.
                        element.Name = "PluginMenuItem";
                        menuItem = PluginMenuItem.Parse(element.ToString());
                        if (menuItem != null) menuItems.Add(menuItem);
                    }
                }
                else
                {
                    throw new FileNotFoundException(filePath + " not found");
                }

            }
            catch { }
            return menuItems;
        }
    }
    #endregion
    public static class Extensions
    {
        /// <summary>
        /// Returns the first item whose Verb equals verb; with no match or an empty list the result
        /// is null.
        /// </summary>
        public static PluginMenuItem SearchByVerb(this IList<PluginMenuItem> shellmenuitems, string verb)
        {
            PluginMenuItem match = null;
            foreach (var menuItem in shellmenuitems)
            {
                if (menuItem.Verb == verb)
                {
                    match = menuItem;
                    break;
                }
            }
            return match;
        }
        /// <summary>
        /// Same first-match scan as SearchByVerb, keyed on Ordinal.
        /// </summary>
        public static PluginMenuItem SearchByOrdinal(this IList<PluginMenuItem> shellmenuitems, uint ordinal)
        {
            PluginMenuItem match = null;
            foreach (var menuItem in shellmenuitems)
            {
                if (menuItem.Ordinal == ordinal)
                {
                    match = menuItem;
                    break;
                }
            }
            return match;
        }
    }
}
