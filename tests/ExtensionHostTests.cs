using System.Collections.Generic;
using System.IO;
using BrowserHelpersInstaller;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ExtensionHost's jobs, each run as a user runs it, and the rules they rest on.
    /// </summary>
    public class ExtensionHostTests
    {
        private const string ExtensionId = "dvsmenuext@alnoza";
        private const string MenuExt = @"Software\Microsoft\Internet Explorer\MenuExt\AlnoZaVideoEncoder";

        private static string Extension(ProgramRun run, string profile)
        {
            return Path.Combine(run.Profiles, profile, "extensions", ExtensionId);
        }

        private static string SafariExtension(ProgramRun run)
        {
            return Path.Combine(run.AppData, "Apple Computer", "Safari", "Extensions", ExtensionId);
        }

        [Fact]
        public void FirefoxInstallAndUninstallInEveryProfile()
        {
            using (ProgramRun run = new ProgramRun())
            {
                Directory.CreateDirectory(Path.Combine(run.Profiles, "a.default"));
                Directory.CreateDirectory(Path.Combine(run.Profiles, "b.default"));
                // With no profile named, every folder under Profiles gets the extension.
                string log = run.ExtensionHost("-firefox", "/install");
                foreach (string profile in new[] { "a.default", "b.default" })
                {
                    foreach (string file in new[] { "install.rdf", "chrome.manifest", @"chrome/content/dvsmenuext.xul", "license.txt" })
                    {
                        Assert.True(File.Exists(Path.Combine(Extension(run, profile), file)), file);
                    }
                    Assert.Contains("Firefox extension installed in profile " + profile, log);
                }
                // install.rdf names the same id as the extension folder.
                Assert.Contains("<em:id>" + ExtensionId + "</em:id>", File.ReadAllText(Path.Combine(Extension(run, "a.default"), "install.rdf")));
                run.ExtensionHost("-firefox", "/uninstall");
                Assert.False(Directory.Exists(Extension(run, "a.default")));
                Assert.False(Directory.Exists(Extension(run, "b.default")));
            }
        }

        [Fact]
        public void FirefoxInstallOnlyInTheNamedProfile()
        {
            using (ProgramRun run = new ProgramRun())
            {
                Directory.CreateDirectory(Path.Combine(run.Profiles, "abc.default"));
                Directory.CreateDirectory(Path.Combine(run.Profiles, "other"));
                run.ExtensionHost("-firefox", "/install", "abc.default");
                Assert.True(Directory.Exists(Extension(run, "abc.default")));
                Assert.False(Directory.Exists(Extension(run, "other")));
            }
        }

        [Fact]
        public void WithoutAWritableLogTheWorkIsStillDone()
        {
            using (ProgramRun run = new ProgramRun())
            {
                Directory.CreateDirectory(Path.Combine(run.Profiles, "a.default"));
                // Removing Temp leaves no writable log. Both runs must still exit 0, even the one
                // with no browser switch.
                Directory.Delete(run.Temp);
                run.ExtensionHost("-firefox", "/install");
                Assert.Equal(0, run.ExitCode);
                Assert.True(File.Exists(Path.Combine(Extension(run, "a.default"), "install.rdf")));
                run.ExtensionHost("/install");
                Assert.Equal(0, run.ExitCode);
            }
        }

        [Fact]
        public void FirefoxWithoutProfilesFolderIsNotInstalled()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.ExtensionHost("-firefox", "/install");
                Assert.Contains("ERROR Firefox is not installed", log);
                // The failure creates nothing, not even the AppData folder.
                Assert.False(Directory.Exists(run.AppData));
            }
        }

        [Fact]
        public void IEClientSideInstallsIntoEachExistingExtensionsFolder()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // a.default has an extensions folder and b.default has none.
                Directory.CreateDirectory(Extension(run, "a.default"));
                Directory.CreateDirectory(Path.Combine(run.Profiles, "b.default"));
                // A longer file from an earlier install is replaced, not overwritten in part.
                File.WriteAllText(Path.Combine(Extension(run, "a.default"), "install.rdf"), new string('x', 5000));
                // "-ie" without "/firefox" is the client side. Only profiles that already have an
                // extensions folder receive the extension.
                run.ExtensionHost("-ie", "/install");
                // Byte equality proves that no tail of the longer old file remains.
                Assert.Equal(BrowserHelpersInstaller.Properties.Resources.install, File.ReadAllBytes(Path.Combine(Extension(run, "a.default"), "install.rdf")));
                Assert.False(Directory.Exists(Path.Combine(run.Profiles, "b.default", "extensions")));
                run.ExtensionHost("-ie", "/uninstall");
                Assert.False(Directory.Exists(Extension(run, "a.default")));
            }
        }

        [Fact]
        public void IEServerSideRegistersAndRemovesTheListedHelpers()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // Only dvsvideoenc has an install path, so dvsvideoeditor is skipped.
                run.SetValues(true, @"Software\AlnoZa\AppPaths", "dvsvideoenc", @"C:\AlnoZa\enc.exe");
                string page = Path.Combine(run.AppData, "AlnoZa", "RoamingIEHelpers", "dvsvideoenc.html");
                // "/firefox" after "-ie" selects the server side, which writes helper pages and
                // MenuExt keys.
                string log = run.ExtensionHost("-ie", "/install", "/firefox");
                // The page links to the helper's install path as a file URL.
                Assert.Contains("file:///C:/AlnoZa/enc.exe", File.ReadAllText(page));
                var values = run.Values(false, MenuExt);
                Assert.Equal("243", values["Flags"]);
                // The stored path may use backslashes where Path.Combine used slashes, so both
                // sides are compared with slashes.
                Assert.Equal(page, values[""].Replace('\\', '/'));
                Assert.Contains("IE helper registered: dvsvideoenc", log);
                Assert.Contains("IE helper not installed, skipped: dvsvideoeditor", log);
                Assert.False(run.KeyExists(false, @"Software\Microsoft\Internet Explorer\MenuExt\AlnoZaVideoEditor"));
                run.ExtensionHost("-ie", "/uninstall", "/firefox");
                Assert.False(run.KeyExists(false, MenuExt));
                Assert.False(File.Exists(page));
            }
        }

        [Fact]
        public void IEServerSideWithoutAppPathsRegistersNothing()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.ExtensionHost("-ie", "/install", "/firefox");
                Assert.Contains(@"ERROR IE helpers not registered: no key Software\AlnoZa\AppPaths", log);
                // With no AppPaths key, MenuExt is left with no values at all.
                Assert.Equal(new Dictionary<string, string>(), run.Values(false, @"Software\Microsoft\Internet Explorer\MenuExt"));
            }
        }

        [Fact]
        public void SafariInstallCopiesTheFolderAndUninstallDeletesIt()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string source = Path.Combine(run.Root, "safari");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                File.WriteAllText(Path.Combine(source, "Info.plist"), "plist");
                File.WriteAllText(Path.Combine(source, "sub", "menu.js"), "js");
                // "/f" is followed by the Safari source folder.
                string log = run.ExtensionHost("-safari", "/install", "/firefox", "/f", source);
                Assert.Equal("js", File.ReadAllText(Path.Combine(SafariExtension(run), "sub", "menu.js")));
                // The log names the target path. "plist" is 5 bytes.
                Assert.Contains("Copied " + Path.Combine(SafariExtension(run), "Info.plist") + " (5 bytes)", log);
                run.ExtensionHost("-safari", "/uninstall", "/firefox");
                Assert.False(Directory.Exists(SafariExtension(run)));
            }
        }

        [Fact]
        public void SafariInstallOfMissingFolderIsASafariError()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.ExtensionHost("-safari", "/install", "/firefox", "/f", Path.Combine(run.Root, "nosuch"));
                // The missing folder's exception is logged with its type, and nothing is created.
                Assert.Contains("ERROR Safari error: System.IO.DirectoryNotFoundException", log);
                Assert.False(Directory.Exists(run.AppData));
            }
        }

        /// <summary>
        /// "--firefox" selects the server side (only it has a Safari handler) and a trailing /f
        /// keeps the default, empty folder.
        /// </summary>
        [Fact]
        public void DoubleDashFirefoxIsTheServerSideAndTrailingFKeepsTheDefault()
        {
            using (ProgramRun run = new ProgramRun())
            {
                string log = run.ExtensionHost("-safari", "/install", "--firefox", "/f");
                // The folder is empty, so the message ends right at the line break.
                Assert.Contains("Safari extension folder not found: \n", log);
            }
        }

        [Fact]
        public void GetLongHelperNameKnowsOnlyTheListedHelpers()
        {
            Assert.Equal("AlnoZaVideoEncoder", IEHelperCreator.GetLongHelperName("dvsvideoenc"));
            // An unknown name throws KeyNotFoundException rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => IEHelperCreator.GetLongHelperName("nosuchhelper"));
        }

        [Fact]
        public void CreateExtensionInProfileOfMissingFolderWritesNothing()
        {
            string profile = Path.Combine(Path.GetTempPath(), "nosuchprofile-" + System.Guid.NewGuid().ToString("N"));
            // A missing profile folder still reports true, and the folder is not created.
            Assert.True(FirefoxExtensionInstalHelper.CreateExtensionInProfile(profile));
            Assert.False(Directory.Exists(profile));
        }
    }
}
