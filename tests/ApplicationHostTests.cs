/*
 * Checks three things about ApplicationHost. A file-system event still reaches the subscribers
 * after one that throws, and each subscriber gets the host as sender. Plugin messages reach the
 * callback given to the constructor. ReloadPlugins followed by RemovePlugins deletes a plugin's
 * folder under application data. The last test points XDG_CONFIG_HOME at a temporary folder for
 * the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Plugin.Platform;
using Common.Plugin.Platform.Events;
using Common.Plugin.SampleHost;
using Xunit;

namespace Common.Plugin.Tests
{
    /// <summary>
    /// Tests in the same collection never run at once, so setting XDG_CONFIG_HOME here cannot
    /// change where another class's tests look for files.
    /// </summary>
    [Collection("XDG_CONFIG_HOME")]
    public class ApplicationHostTests
    {
        [Fact]
        public void FileSystemEvent_ReachesEverySubscriber_WhenOneThrows()
        {
            var host = new ApplicationHost();
            var received = new List<string>();
            host.OnFileSystemEvent += (s, e) => received.Add("first:" + ((FileSystemInfoEventArg)e).ItemPath);
            // This throwing handler sits between two recording handlers, so the assertion below
            // shows that the host keeps calling subscribers after one of them throws.
            host.OnFileSystemEvent += (s, e) => { throw new InvalidOperationException(); };
            // The test records whether the sender passed on is the host itself; the expected entry
            // is "last:True".
            host.OnFileSystemEvent += (s, e) => received.Add("last:" + (s == host));

            host.FileSystemEvent(new FileSystemInfoEventArg(@"C:\Temp\a.txt"));

            Assert.Equal(new[] { @"first:C:\Temp\a.txt", "last:True" }, received);
        }

        [Fact]
        public void PluginNotifyMessage_HandsPluginMessagesToTheHostCallback()
        {
            var messages = new List<string>();
            var host = new ApplicationHost(messages.Add);
            // The plugins' event pumps, joined to the host as PluginManager.RegisterExtensions does.
            var kickStart = new KickStartPlugin.ExtensionEvent();
            var timeEvent = new TimeEventPlugin.ExtensionEvent();
            kickStart.OnCompleted += host.PluginNotifyMessage;
            timeEvent.OnStarted += host.PluginNotifyMessage;

            kickStart.RaiseCompletedEvent("KickStartPlugin received: 'a.txt'");
            timeEvent.RaiseStartedEvent("TimeEventPlugin - time elapsed");
            // The expected list below holds only the two plugin messages, so an event argument of
            // this type must not reach the callback.
            host.PluginNotifyMessage(kickStart, new FileSystemInfoEventArg("a.txt"));

            Assert.Equal(new[] { "KickStartPlugin received: 'a.txt'", "TimeEventPlugin - time elapsed" }, messages);
        }

        [Fact]
        public void RemovePlugins_DeletesThePluginFolderUnderApplicationData()
        {
            // A fresh GUID name in the "N" format (32 hex digits, no hyphens) keeps this tree
            // apart from other runs.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string kickStart = Path.Combine(root, "Common.Plugin.Platform", "Plugins", "KickStart");
            Directory.CreateDirectory(kickStart);
            File.WriteAllText(Path.Combine(kickStart, "readme.txt"), "");
            // Application data then resolves under root, so the host finds the KickStart folder
            // created above.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
            // The folder is named after DisplayName ("KickStart"), not Name ("KickStartPlugin"),
            // and the test expects that folder to be deleted.
            var plugins = new[] { new PluginInfo { Name = "KickStartPlugin", DisplayName = "KickStart", Version = "0.0.0.1" } };
            var host = new ApplicationHost();

            host.ReloadPlugins(plugins);
            host.RemovePlugins(plugins);

            Assert.True(host.PluginsInitialized);
            Assert.False(Directory.Exists(kickStart));
        }
    }
}
