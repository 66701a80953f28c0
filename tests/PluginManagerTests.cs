/*
 * Drives PluginManager through its download and registration paths. EngagePlugins gets a download
 * callback, and the tests check the status it returns when the download succeeds, fails, throws,
 * or there is nothing to do. RegisterExtensions runs once against an empty plugin folder and once
 * against a folder that does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Plugin.Platform;
using Common.Plugin.Platform.Common;
using Xunit;

namespace Common.Plugin.Tests
{
    public class PluginManagerTests
    {
        /// <summary>
        /// A single plugin entry shared by every test; no test changes it.
        /// </summary>
        private static readonly PluginInfo[] plugins = { new PluginInfo { Name = "KickStartPlugin", DisplayName = "KickStart", Version = "0.0.0.1" } };

        private static PluginManager NewManager(string folder)
        {
            return new PluginManager(new PluginFactory(folder));
        }

        private static string NewFolder()
        {
            // Each call returns a new, empty folder, so no test sees files left by another.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void EngagePlugins_DownloadsAPluginNeitherLoadedNorBad()
        {
            var asked = new List<PluginInfo>();
            // With the temp directory as plugin folder, the one plugin counts as neither loaded
            // nor bad, so the callback is asked exactly once, for it.
            var status = NewManager(Path.GetTempPath()).EngagePlugins(plugins, p => { asked.Add(p); return true; });

            Assert.Equal(PluginManager.PluginLoadStatus.Loaded, status);
            Assert.Equal(plugins, asked);
        }

        [Fact]
        public void EngagePlugins_TriesAFailedDownloadOnceMore()
        {
            int calls = 0;
            // The first call gives calls = 1 and returns false; the retry gives calls = 2 and
            // returns true, so the status becomes Loaded.
            var status = NewManager(Path.GetTempPath()).EngagePlugins(plugins, p => ++calls == 2);
            Assert.Equal(PluginManager.PluginLoadStatus.Loaded, status);

            calls = 0;
            // With every call failing, the status stays Found and the count of 2 shows there is no
            // third attempt.
            status = NewManager(Path.GetTempPath()).EngagePlugins(plugins, p => { calls++; return false; });
            Assert.Equal(PluginManager.PluginLoadStatus.Found, status);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void EngagePlugins_CountsAThrowingDownloadAsFailure()
        {
            // The exception does not leave EngagePlugins; it ends with the same status as a false
            // return.
            var status = NewManager(Path.GetTempPath()).EngagePlugins(plugins, p => { throw new IOException(); });

            Assert.Equal(PluginManager.PluginLoadStatus.Found, status);
        }

        [Fact]
        public void EngagePlugins_WithNothingToDownload_IsUnchanged()
        {
            // The callback throws, so any call to it would fail this test; an empty list must give
            // Unchanged without calling it.
            var status = NewManager(Path.GetTempPath()).EngagePlugins(new PluginInfo[0], p => { throw new InvalidOperationException(); });

            Assert.Equal(PluginManager.PluginLoadStatus.Unchanged, status);
        }

        [Fact]
        public void RegisterExtensions_ComposesAnEmptyPluginFolderOnce()
        {
            var manager = NewManager(NewFolder());

            // The first call composes the empty folder and returns true; the second returns false,
            // so registration happens only once per manager.
            Assert.True(manager.RegisterExtensions(null, null, new UserContext(), plugins));
            Assert.True(manager.IsInitialized);
            Assert.Empty(manager.ActivePlugins);
            Assert.False(manager.RegisterExtensions(null, null, new UserContext(), plugins));
        }

        [Fact]
        public void RegisterExtensions_WhenThePluginFolderIsMissing_FailsAndStaysUninitialized()
        {
            // The "missing" folder is never created.
            var manager = NewManager(Path.Combine(NewFolder(), "missing"));

            Assert.False(manager.RegisterExtensions(null, null, new UserContext(), plugins));
            Assert.False(manager.IsInitialized);
        }
    }
}
