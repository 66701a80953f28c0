/*
 * Declares two callback signatures: one takes a PluginInfo and reports success as a bool, the
 * other turns an email and password into an AuthenticationContext.
 */
using Common.Plugin.Platform;
using Common.Plugin.Platform.Common;
using System.Windows.Controls;
using Common.Plugin.Platform.Events;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

namespace Common.Plugin.Platform
{
    public delegate bool DownloadPluginDelegate(PluginInfo plugin);
}

namespace Common.Plugin.Platform.Common
{
    public delegate AuthenticationContext AuthenticationDelegate(string email, string password);
}
