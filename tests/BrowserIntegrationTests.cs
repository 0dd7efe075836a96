using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BrowserIntegration's jobs, each run as a user runs it: @11846 is install, @11854 uninstall.
    /// </summary>
    public class BrowserIntegrationTests
    {
        private const string AppPaths = @"Software\AlnoZa\AppPaths";
        private const string IEEntry = @"@10650\Free YTV Downloader";
        private const string ChromeEntries = @"@1668\@1688\@1704\@1720";

        [Fact]
        public void IEInstallSavesEachNamedProgramAndLogsTheMissingOne()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // SetValues takes name and value pairs after the key path. Here only one program
                // has an install path.
                run.SetValues(true, AppPaths, "freeytvdownloader", @"C:\AlnoZa\ytv.exe");
                // The second program has no install path. It is logged and does not stop the first
                // from being saved.
                string log = run.BrowserIntegration("/ie", "@11846", "freeytvdownloader", "freeyoutubetomp3converter");
                Assert.Equal("@10880", File.ReadAllText(Path.Combine(run.WorkDir, "@10854")));
                var values = run.Values(false, IEEntry);
                Assert.Equal("243", values["@11310"]);
                // The default value (empty name) holds the name of the file written into the work
                // folder.
                Assert.Equal("@10854", values[""]);
                Assert.Contains("ERROR @10742freeyoutubetomp3converter", log);
            }
        }

        [Fact]
        public void IEInstallWithoutProgramsProcessesEveryRegisteredProgram()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // Only two programs are registered. Every other known program is logged as
                // missing, and the run goes on.
                run.SetValues(true, AppPaths, "freeytvdownloader", @"C:\AlnoZa\ytv.exe", "freeyoutubetodvdconverter", @"C:\AlnoZa\dvd.exe");
                string log = run.BrowserIntegration("/ie", "@11846");
                Assert.True(run.KeyExists(false, IEEntry));
                Assert.True(run.KeyExists(false, @"@10650\Free You Tube To DVD Converter"));
                Assert.Contains("ERROR @10742freeyoutubetoiphoneconverter", log);
                Assert.Contains("ERROR @10742freeyoutubetoipodconverter", log);
                Assert.Contains("ERROR @10742freeyoutubetomp3converter", log);
            }
        }

        [Fact]
        public void IEUninstallRunsUnregisterProgram()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.SetValues(true, AppPaths, "freeytvdownloader", @"C:\AlnoZa\ytv.exe");
                // Installed first, so the uninstall has an entry to miss.
                run.BrowserIntegration("/ie", "@11846", "freeytvdownloader");
                string log = run.BrowserIntegration("/ie", "@11854", "freeytvdownloader");
                // The key path of the uninstall is built from placeholders, so it misses the
                // entry: the miss is logged and the entry stays.
                Assert.Contains("ERROR @11376", log);
                Assert.True(run.KeyExists(false, IEEntry));
            }
        }

        [Fact]
        public void FirefoxInstallShowsTheProgramInTheContextMenu()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // A Firefox install needs no install path in AppPaths.
                run.BrowserIntegration("/firefox", "@11846", "freeytvdownloader");
                Assert.Equal("1", run.Values(false, @"Software\AlnoZa\FreeYTVDownloader")["ShowInBrowserCtxMenu"]);
            }
        }

        [Fact]
        public void FirefoxUninstallOfAProgramClearsItsFlagAndSkipsTheHandler()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string extension = Path.Combine(run.Profiles, "p1", "@10052", "@10052");
                Directory.CreateDirectory(extension);
                // Naming a program only clears its flag. The profile's extension folder stays.
                run.BrowserIntegration("/firefox", "@11854", "freeytvdownloader");
                Assert.Equal("0", run.Values(false, @"Software\AlnoZa\FreeYTVDownloader")["ShowInBrowserCtxMenu"]);
                Assert.True(Directory.Exists(extension));
            }
        }

        [Fact]
        public void FirefoxUninstallWithoutProgramCleansEveryProfile()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string extension = Path.Combine(run.Profiles, "p1", "@10052", "@10052");
                Directory.CreateDirectory(Path.Combine(extension, "content"));
                string named = Path.Combine(run.Profiles, "p2", "@10254");
                // A file directly in profile p2, beside the extension folder in p1. Both are
                // removed and each path is logged.
                Directory.CreateDirectory(Path.GetDirectoryName(named));
                File.WriteAllText(named, "");
                string log = run.BrowserIntegration("/firefox", "@11854");
                Assert.False(Directory.Exists(extension));
                Assert.False(File.Exists(named));
                Assert.Contains("INFO @10092" + extension, log);
                Assert.Contains("INFO @10388" + named, log);
            }
        }

        [Fact]
        public void FirefoxInstallOfUnknownProgramLogsItsName()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.BrowserIntegration("/firefox", "@11846", "nosuchprogram");
                Assert.Contains("ERROR @12094nosuchprogram", log);
                // An unknown program creates nothing, not even the Software key.
                Assert.False(run.KeyExists(false, "Software"));
            }
        }

        [Fact]
        public void ChromeInstallEndsInTheLoggedErrorOfTheMissingInstallPath()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.BrowserIntegration("/chrome", "@11846", "@11904", "abc");
                Assert.Contains("ERROR @12158System.ArgumentException", log);
                // The log carries the stack trace, so renaming ResolveInstallPath breaks this
                // check.
                Assert.Contains("ResolveInstallPath", log);
            }
        }

        [Fact]
        public void ChromeUninstallRemovesTheEntry()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.SetValues(false, ChromeEntries + @"\abc", "@1638", "x");
                // A sibling entry checks that only the named entry is removed.
                run.SetValues(false, ChromeEntries + @"\other", "@1638", "y");
                run.BrowserIntegration("/chrome", "@11854", "@11904", "abc");
                Assert.False(run.KeyExists(false, ChromeEntries + @"\abc"));
                Assert.True(run.KeyExists(false, ChromeEntries + @"\other"));
            }
        }

        [Fact]
        public void ChromeUninstallOfMissingEntryLogsTheFailure()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // With no pairs, only the parent key is made, so the "abc" entry is missing.
                run.SetValues(false, ChromeEntries);
                string log = run.BrowserIntegration("/chrome", "@11854", "@11904", "abc");
                Assert.Contains("ERROR @12158System.ArgumentException", log);
                Assert.Contains("RemoveRegistryKeys", log);
            }
        }

        [Fact]
        public void OperaHasNoHandlerAndFails()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.BrowserIntegration("@11942", "@11846", "freeytvdownloader");
                // A browser switch with no handler ends the run with exit code 255.
                Assert.Equal(255, run.ExitCode);
                Assert.Contains("ERROR Browser not supported: Opera", log);
            }
        }
    }
}
