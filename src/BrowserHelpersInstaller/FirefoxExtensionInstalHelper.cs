/*
 * Installs and removes a Firefox extension. To install, it copies embedded resource bytes into
 * profile folders under the Firefox profiles directory in the roaming application data folder; to
 * remove, it deletes the extension's folder. Each profile path is the profiles root plus the
 * profile folder name, and the extension folder is that path plus "\extensions\" and the extension
 * id resource. The static methods do the disk work. An instance holds an optional log, calls them
 * for one profile from Install or Uninstall, and writes one line per call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using AlnoZa.Utils;
using Microsoft.Win32;
using IEHelpersInstaller.Properties;

namespace BrowserHelpersInstaller
{
    class FirefoxExtensionInstalHelper
    {
        public static bool RemoveExtensions()
        {            
            StringBuilder sb = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            sb.Append(Properties.Resources.MozillaFirefoxProfilesSubdir);
            DirectoryInfo profilesDir = new DirectoryInfo(sb.ToString());
            if (profilesDir == null || !profilesDir.Exists)
            {
                return false;
            }
            // Each direct subfolder of the profiles root is treated as a profile.
            DirectoryInfo[] profilesDirs = profilesDir.GetDirectories();
            string profilesRoot = sb.ToString();
            for (int i = 0; i < profilesDirs.Length; i++)
            {
                sb = new StringBuilder();
                // The folder name is appended to the root as is, with no separator added here; for
                // a profile folder "abc.default" the path is root + "abc.default\extensions\" +
                // id.
                sb.AppendFormat(@"{0}{1}\extensions\{2}", profilesRoot, profilesDirs[i].Name, Properties.Resources.BrareniaFirefoxExtensionId);
                string extDirPath = sb.ToString();
                // Profiles without the extension folder are skipped, so a second run still returns
                // true.
                if (Directory.Exists(extDirPath))
                {
                    try
                    {
                        Directory.Delete(extDirPath, true);
                    }
                    catch (Exception)
                    {
                        // The first failed delete ends the whole loop with false, and later
                        // profiles are not touched.
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool CreateExtensionInProfile(string profileDir)
        {
            bool retValue = true;
            StringBuilder sb = new StringBuilder();
            
            // A missing profile folder is not an error: nothing is written and the result stays
            // true.
            if (Directory.Exists(profileDir))
            {
                sb.AppendFormat(@"{0}\extensions\{1}", profileDir, Properties.Resources.BrareniaFirefoxExtensionId);
                string extDir = sb.ToString();
                // This call is outside the try, so an exception here reaches the caller instead of
                // becoming false.
                Directory.CreateDirectory(sb.ToString());
                try
                {
                    // Clears the builder so it can be reused for the chrome\content path under the
                    // extension folder.
                    sb.Remove(0, sb.Length);
                    sb.AppendFormat(@"{0}\chrome\content", extDir);
                    
                    Directory.CreateDirectory(sb.ToString());
                    FileStream fs;
                    // File.Create overwrites any existing file, so reinstalling replaces the
                    // extension files in place.
                    fs = File.Create(sb.ToString() + @"\dvsmenuext.xul");
                    fs.Write(Properties.Resources.dvsmenuext, 0, Properties.Resources.dvsmenuext.Length);
                    fs.Close();

                    fs = File.Create(extDir + @"\install.rdf");
                    fs.Write(Properties.Resources.install, 0, Properties.Resources.install.Length);
                    fs.Close();

                    fs = File.Create(extDir + @"\chrome.manifest");
                    fs.Write(Properties.Resources.chrome, 0, Properties.Resources.chrome.Length);
                    fs.Close();

                    fs = File.Create(extDir + @"\license.txt");
                    fs.Write(Properties.Resources.license, 0, Properties.Resources.license.Length);
                    fs.Close();
                }
                catch (Exception)
                {
                    // Any failed create or write gives false, and files written before it stay on
                    // disk.
                    retValue = false;
                }
            }
            return retValue;
        }

        public static bool CreateExtensions()
        {
            bool retValue = true;
            StringBuilder sb = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            sb.Append(Properties.Resources.MozillaFirefoxProfilesSubdir);
            DirectoryInfo profilesDir = new DirectoryInfo(sb.ToString());
            if (profilesDir == null || !profilesDir.Exists)
            {
                return false;
            }
            DirectoryInfo[] profilesDirs = profilesDir.GetDirectories();
            string profilesRoot = sb.ToString();
            for (int i = 0; i < profilesDirs.Length; i++)
            {
                sb = new StringBuilder();
                sb.AppendFormat(@"{0}{1}", profilesRoot, profilesDirs[i].Name);
                // Runs for every profile folder; the method returns true whenever the profiles
                // root exists, whatever each profile's result.
                CreateExtensionInProfile(sb.ToString());
            }
            return retValue;
        }

        private readonly ILogWriter log;

        public FirefoxExtensionInstalHelper(ILogWriter log)
        {
            this.log = log;
        }

        /// <summary>
        /// Rebuilt on each read from the current user's roaming application data folder; profile
        /// names are appended to it directly.
        /// </summary>
        private static string ProfilesRoot
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Properties.Resources.MozillaFirefoxProfilesSubdir; }
        }

        public static bool IsInstalled()
        {
            return Directory.Exists(ProfilesRoot);
        }

        /// <summary>
        /// The names of the profile folders.
        /// </summary>
        public static IList<string> EnumDirs()
        {
            List<string> names = new List<string>();
            // GetDirectories throws DirectoryNotFoundException when the profiles root is missing,
            // so check IsInstalled first.
            foreach (DirectoryInfo profileDir in new DirectoryInfo(ProfilesRoot).GetDirectories())
            {
                names.Add(profileDir.Name);
            }
            return names;
        }

        public void Install(string profile)
        {
            // Expects a profile folder name as returned by EnumDirs; the path is built the same
            // way as in CreateExtensions.
            bool installed = CreateExtensionInProfile(ProfilesRoot + profile);
            // With a null log the message is skipped.
            log?.Info((installed ? "Firefox extension installed in profile " : "Firefox extension not installed in profile ") + profile);
        }

        public void Uninstall(string profile)
        {
            string extDir = String.Format(@"{0}{1}\extensions\{2}", ProfilesRoot, profile, Properties.Resources.BrareniaFirefoxExtensionId);
            if (Directory.Exists(extDir))
            {
                // This delete is not wrapped in a try, so a failed delete reaches the caller and
                // the removal line is not logged.
                Directory.Delete(extDir, true);
            }
            log?.Info("Firefox extension removed from profile " + profile);
        }
    }
}
