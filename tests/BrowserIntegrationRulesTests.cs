using System.Collections.Generic;
using System.Reflection;
using AlnoZa.Utils;
using BrowserHelpersInstaller;
using BrowserIntegration;
using BrowserSetup;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class BrowserIntegrationRulesTests
    {
        [Fact]
        public void ParseProgramIdsKeepsOnlyWholeKnownNamesInOrder()
        {
            // ParseProgramIds is private static and found by name, so renaming it breaks this
            // test.
            MethodInfo parse = typeof(ContextMenuInstaller).GetMethod("ParseProgramIds", BindingFlags.NonPublic | BindingFlags.Static);
            // "freeytv" is only a prefix of a known name, so it is dropped, like "nosuch".
            var ids = (IList<Programs.ID>)parse.Invoke(null, new object[] { new List<string> { "freeyoutubetomp3converter", "nosuch", "freeytvdownloaderclassic", "freeytv" } });
            Assert.Equal(new[] { Programs.ID.FreeYouTubeToMP3Converter, Programs.ID.FreeYTVDownloaderClassic }, ids);
        }

        [Fact]
        public void ProgramsMatchNamesIgnoringCase()
        {
            Assert.Equal(Programs.ID.FreeYTVDownloader, Programs.GetProgramID("FREEytvDownloader"));
            Assert.Equal(Programs.ID.Unknown, Programs.GetProgramID("nosuchprogram"));
            Assert.Equal(@"Software\AlnoZa\FreeYTVDownloader", Programs.GetRegKey("freeytvdownloader"));
            // An unknown name gives an empty key, not null.
            Assert.Equal("", Programs.GetRegKey("nosuchprogram"));
        }

        [Fact]
        public void ApplyPreInstallWritesOnlyARegistryTypeWithEveryArgument()
        {
            Assert.False(InstallerUtilities.ApplyPreInstall(PreInstallType.Registry, null, "path", "1.0"));
            Assert.False(InstallerUtilities.ApplyPreInstall(PreInstallType.Registry, "key", null, "1.0"));
            Assert.False(InstallerUtilities.ApplyPreInstall(PreInstallType.Registry, "key", "path", null));
            // Any type but Registry returns false, even with every argument set.
            Assert.False(InstallerUtilities.ApplyPreInstall(PreInstallType.Policy, "key", "path", "1.0"));
            Assert.False(InstallerUtilities.ApplyPreInstall(PreInstallType.Master, "key", "path", "1.0"));
        }

        /// <summary>
        /// No program reaches this write under Mono (the install path is never found), so it runs
        /// in this process, in the test user's hive, and removes what it made.
        /// </summary>
        [Fact]
        public void ApplyPreInstallRegistersTheEntryUnderExistingParentKeys()
        {
            // Records whether the root key existed, so cleanup removes only what this test added.
            bool existed = Registry.CurrentUser.OpenSubKey("@1562") != null;
            // The write needs these parent keys to exist. Close releases the handle at once.
            Registry.CurrentUser.CreateSubKey(@"@1562\@1582").Close();
            try
            {
                Assert.True(InstallerUtilities.ApplyPreInstall(PreInstallType.Registry, "testentry", @"C:\AlnoZa\ext.crx", "1.2.3.4"));
                using (RegistryKey entry = Registry.CurrentUser.OpenSubKey(@"@1562\@1582\@1598\@1614\testentry"))
                {
                    Assert.Equal(@"C:\AlnoZa\ext.crx", entry.GetValue("@1638"));
                    Assert.Equal("1.2.3.4", entry.GetValue("@1650"));
                }
            }
            finally
            {
                if (existed)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(@"@1562\@1582\@1598\@1614\testentry");
                }
                else
                {
                    Registry.CurrentUser.DeleteSubKeyTree("@1562");
                }
            }
        }
    }
}
