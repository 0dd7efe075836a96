using System;
using System.IO;
using AlnoZa.Utils;
using DirectorySync;
using BrowserHelpersInstaller.Properties;

namespace ExtensionHost
{
    /// <summary>
    /// Installs the Safari extension: a copy of the given folder in Safari's extensions folder.
    /// </summary>
    class ProfileHandler : IProfileHandler, DirectoryMirror.IFileSizeReporter
    {
        private ILogWriter log;

        public void SetLogger(ILogWriter log)
        {
            this.log = log;
        }

        /// <summary>
        /// Rebuilt on each read, under the current user's roaming application data folder.
        /// </summary>
        private static string ExtensionDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Apple Computer", "Safari", "Extensions", Resources.BrareniaFirefoxExtensionId); }
        }

        /// <summary>
        /// Throws DirectoryNotFoundException when the folder does not exist.
        /// </summary>
        public void Safari_Install(string folder, bool ie64, bool app32, string postfix)
        {
            // Checked first because copying a missing folder changes nothing and raises no error.
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("Safari extension folder not found: " + folder);
            }
            DirectoryMirror.CopyDirectoryTree(folder, ExtensionDir, this);
            log?.Info("Safari extension installed in " + ExtensionDir);
        }

        public void Safari_Uninstall()
        {
            // Deleted recursively only if it is there. The removal is logged either way.
            if (Directory.Exists(ExtensionDir))
            {
                Directory.Delete(ExtensionDir, true);
            }
            log?.Info("Safari extension removed from " + ExtensionDir);
        }

        /// <summary>
        /// DirectoryMirror calls this for each copied file, with its target path and byte count.
        /// </summary>
        public void Report(string fileName, long size)
        {
            log?.Info(String.Format("Copied {0} ({1} bytes)", fileName, size));
        }
    }
}
