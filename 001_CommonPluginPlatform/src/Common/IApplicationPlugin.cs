/*
 * Describes a plugin to its host: identity strings, status from IStatusQuery, setup from a user
 * context and a settings string, subscribing and unsubscribing on an IApplicationEvents source,
 * its own extension events and a WPF settings control.
 */
using System;
using System.Windows.Controls;
using Common.Plugin.Platform;
using System.ComponentModel;

namespace Common.Plugin.Platform.Common
{
    public interface IApplicationPlugin : IStatusQuery
    {
        #region IAssemblyInfo Implementation
        string Name { get; }
        string Version { get; }
        string DisplayName { get; }
        #endregion

        #region IExtensionPackage Implementation
        void Initialize(UserContext identityContext, string settings);
        void RegisterEvents(IApplicationEvents eventPump);
        void UnRegisterEvents(IApplicationEvents eventPump);

        IExtensionEvents ExtensionEvents { get; }
        UserControl UserSettingsControl { get; }
        #endregion
    }
}
