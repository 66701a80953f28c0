/*
 * Selects which kind of entries ParseMenuItems asks PluginMenu.Parse to return.
 */
namespace Common.Plugin.Platform.Menu
{
    internal enum PluginMenuType
    {
        Shell,
        AddIn,
        Application,
    }
}
