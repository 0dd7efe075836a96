using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void BrowserIntegrationWithoutActionExitsWithErrorLogged()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.BrowserIntegration("/firefox", "freeytvdownloader");
                Assert.Equal(255, run.ExitCode); // -1, as a Unix exit status
                Assert.Contains("ERROR @11962", log);
                // The run must stop before creating any Mono settings under the test home.
                Assert.False(Directory.Exists(Path.Combine(run.Home, ".mono")));
            }
        }

        [Fact]
        public void ExtensionHostWithoutBrowserLogsErrorAndChangesNothing()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // The profile exists beforehand, so staying empty shows install wrote nothing
                // without a browser argument.
                Directory.CreateDirectory(Path.Combine(run.Profiles, "abc.default"));
                string log = run.ExtensionHost("/install");
                Assert.Contains("ERROR Parameters are not correct. Cannot continue", log);
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(run.Profiles, "abc.default")));
            }
        }
    }
}
