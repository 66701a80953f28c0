/*
 * A class fixture builds a fake roaming-data tree once and shares it with every test in the class.
 * The tree holds three plugin config files, a PNG icon and a shell script that records its
 * arguments. The tests read shell, add-in and application items through PluginMenuProcessor's
 * static methods. They check the ordinals, how icon paths are resolved, that malformed XML is
 * skipped, the verb and ordinal searches, launching a verb command, and building the icon handle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Plugin.Platform.Menu;
using Xunit;

namespace Common.Plugin.Tests
{
    /// <summary>
    /// Writes plugin config files where PluginMenuProcessor looks for them: the roaming application
    /// data folder, which Mono takes from XDG_CONFIG_HOME.
    /// </summary>
    public class PluginMenuFolder
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Icon;

        public PluginMenuFolder()
        {
            // This is set before any test runs, so every read of config files in this class lands
            // under Root.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.Root);
            // Each plugin gets its own subfolder holding one config file.
            string plugins = Path.Combine(this.Root, "AbacusBillingClient", "Plugins");
            this.Icon = Path.Combine(this.Root, "icon32.png");
            Directory.CreateDirectory(this.Root);
            // A blank 32×32 bitmap saved as PNG gives the rooted MenuIcon of config B a real image
            // file to load.
            using (var image = new Bitmap(32, 32))
            {
                image.Save(this.Icon, ImageFormat.Png);
            }
            // printf '%s\n' "$@" writes each argument on its own line, and $(dirname "$0") puts
            // args.txt beside the script, where the Execute test reads it.
            File.WriteAllText(Path.Combine(this.Root, "record.sh"), "printf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");

            // Config A holds one item of each kind; its MenuIcon "icon.png" is relative, and
            // /bin/sh runs record.sh with %1 and %2.
            Write(Path.Combine(plugins, "A", "a.config"),
                "<PluginMenu>" +
                "<ShellMenuItem><Application>/bin/sh</Application><MenuText>Open in Shell</MenuText><MenuIcon>icon.png</MenuIcon>" +
                "<Verb>open</Verb><VerbCommand>" + Path.Combine(this.Root, "record.sh") + " %1 %2</VerbCommand></ShellMenuItem>" +
                "<AddInMenuItem><MenuText>Add</MenuText><Verb>add</Verb></AddInMenuItem>" +
                "<ApplicationMenuItem><Application>app.exe</Application><MenuText>App</MenuText></ApplicationMenuItem>" +
                "</PluginMenu>");
            // Config B's icon is an absolute path, so it should come back unchanged.
            Write(Path.Combine(plugins, "B", "b.config"),
                "<PluginMenu><ShellMenuItem><MenuText>Print</MenuText><MenuIcon>" + this.Icon + "</MenuIcon><Verb>print</Verb></ShellMenuItem></PluginMenu>");
            // Config C has no closing </PluginMenu>, so its XML is malformed.
            Write(Path.Combine(plugins, "C", "c.config"), "<PluginMenu><ShellMenuItem><Verb>broken</Verb></ShellMenuItem>");
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }

    /// <summary>
    /// Shares a collection with the other tests that set XDG_CONFIG_HOME, so they never run at once.
    /// </summary>
    [Collection("XDG_CONFIG_HOME")]
    public class PluginMenuProcessorTests : IClassFixture<PluginMenuFolder>
    {
        private readonly PluginMenuFolder folder;

        public PluginMenuProcessorTests(PluginMenuFolder folder)
        {
            this.folder = folder;
        }

        [Fact]
        public void ShellItems_AreReadFromEveryConfigFile_WithOrdinalsCountedAcrossThem()
        {
            // Sorting makes the checks independent of the order in which the files are read;
            // ordinals 0 and 1 show that counting continues from A's item to B's.
            var items = PluginMenuProcessor.GetShellMenuItems();

            Assert.Equal(new[] { "open", "print" }, items.Select(i => i.Verb).OrderBy(v => v));
            Assert.Equal(new uint[] { 0, 1 }, items.Select(i => i.Ordinal).OrderBy(o => o));
            Assert.Equal("Open in Shell", items.SearchByVerb("open").MenuText);
        }

        [Fact]
        public void AddInAndApplicationItems_AreReadFromTheirOwnElements()
        {
            var addIn = Assert.Single(PluginMenuProcessor.GetAddInMenuItems());
            var application = Assert.Single(PluginMenuProcessor.GetApplicationMenuItems());

            Assert.Equal("add", addIn.Verb);
            // The add-in item has no MenuIcon element, so it has no path and no handle.
            Assert.Null(addIn.MenuIcon);
            Assert.Equal(IntPtr.Zero, addIn.MenuIconPtr);
            Assert.Equal("app.exe", application.Application);
        }

        [Fact]
        public void MenuIcon_IsResolvedAgainstItsConfigFolder_UnlessRooted()
        {
            var items = PluginMenuProcessor.GetShellMenuItems();

            // The relative name is joined to config A's folder; backslashes are replaced so the
            // comparison holds whichever separator the combined path uses.
            Assert.Equal(Path.Combine(this.folder.Root, "AbacusBillingClient", "Plugins", "A", "icon.png"), items.SearchByVerb("open").MenuIcon.Replace('\\', '/'));
            Assert.Equal(this.folder.Icon, items.SearchByVerb("print").MenuIcon);
        }

        [Fact]
        public void ConfigWithBadXml_GivesNoItems()
        {
            Assert.Null(PluginMenuProcessor.GetShellMenuItems().SearchByVerb("broken"));
        }

        [Fact]
        public void Search_FindsTheItemOrNull()
        {
            var items = PluginMenuProcessor.GetShellMenuItems();
            var print = items.SearchByVerb("print");

            // Same requires the very same instance; no item has ordinal 7, since only 0 and 1
            // exist.
            Assert.Same(print, items.SearchByOrdinal(print.Ordinal));
            Assert.Null(items.SearchByVerb("delete"));
            Assert.Null(items.SearchByOrdinal(7));
        }

        [Fact]
        public void Execute_StartsTheApplicationWithFileAndSourceQuoted()
        {
            string args = Path.Combine(this.folder.Root, "args.txt");
            string file = Path.Combine(this.folder.Root, "my file.txt");

            // The file name contains a space, and the expected result treats it as one argument;
            // %1 receives the file and %2 the source, "Explorer".
            PluginMenuProcessor.Execute(IntPtr.Zero, PluginMenuProcessor.GetShellMenuItems().SearchByVerb("open"), "Explorer", file);

            // The script runs in a separate process, so this polls up to 100 times at 100 ms
            // (about 10 s) for both lines to appear.
            for (int i = 0; i < 100 && !(File.Exists(args) && File.ReadAllLines(args).Length == 2); i++) Thread.Sleep(100);
            Assert.Equal(new[] { file, "Explorer" }, File.ReadAllLines(args));
        }

        [Fact]
        public void MenuIconPtr_IsMadeFromTheIconFile_AndFreedByDispose()
        {
            var print = PluginMenuProcessor.GetShellMenuItems().SearchByVerb("print");

            // Config B's icon file yields a non-zero handle, which Dispose then releases.
            Assert.NotEqual(IntPtr.Zero, print.MenuIconPtr);
            print.Dispose();
        }
    }
}
