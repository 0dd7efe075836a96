/*
 * Adds and removes Internet Explorer context-menu entries for the current user, one per helper
 * short name in a fixed map. The static constructor reads application paths from a local-machine
 * registry key into a lookup keyed by lowercased value name. It marks the class initialized only
 * when that key exists, and creates the roaming folder that holds the helper pages. Registering a
 * helper writes a small HTML page that redirects to the application's file path, then points a
 * MenuExt subkey named by the helper's long name at that page. Unregistering deletes the subkey
 * and, by default, the page.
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
    class IEHelperCreator : ExtensionHost.IBrowserHandler
    {
        /// <summary>
        /// Maps short helper names to the long names used as MenuExt subkey names; its keys are the
        /// full helper list for install and uninstall.
        /// </summary>
        private static IDictionary<string, string> dirNamesMap = new Dictionary<string, string>();
        /// <summary>
        /// Maps lowercased registry value names to application paths; stays null when the paths key
        /// is absent.
        /// </summary>
        private static IDictionary<string, string> appPaths;
        private static string[] names;
        
        public static bool IsInitialized
        {
            get { return s_initialized; }
        }

        static IEHelperCreator()
        {
            dirNamesMap.Add("dvsvideoenc", "AlnoZaVideoEncoder");
            dirNamesMap.Add("dvsvideoeditor", "AlnoZaVideoEditor");
            dirNamesMap.Add("dvsliveupdate", "AlnoZaLiveUpdate");
            dirNamesMap.Add("dvsvideoconverter", "AlnoZaVideoConverter");
            dirNamesMap.Add("dvsvideodownloader", "AlnoZaYoutubeVideoDownloader");
            // Opened read-only; a missing key leaves IsInitialized false and appPaths null.
            RegistryKey pathsKey = Registry.LocalMachine.OpenSubKey(Programs.WORK_APP_PATHS_REGISTRY_KEY, false);
            s_initialized = false;
            if (pathsKey != null)
            {
                names = pathsKey.GetValueNames();
                s_initialized = true;
                appPaths = new Dictionary<string, string>();
                foreach (string name in names)
                {
                    // Lowercasing lets the lowercase short names from dirNamesMap find entries
                    // whatever the case of the registry value name.
                    appPaths.Add(name.ToLower(), pathsKey.GetValue(name).ToString());
                }
                pathsKey.Close();
                CreateHelperDir();
            }
        }

        private static bool s_initialized;

        private RegistryKey ieMenuExtKey;
        private RegistryKey brareniaIEHelperKey;

        public bool ForceFileOperationOnRegUnreg= true;

        public IEHelperCreator()
        {
            // Opens or creates the current user's MenuExt key for writing and keeps it for this
            // object's lifetime.
            ieMenuExtKey=Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\MenuExt");
        }

        public static string GetLongHelperName(string helperName)
        {
           // Throws KeyNotFoundException for a name not in the map.
           return dirNamesMap[helperName];                       
        }

        public static void GetHelpersShortNames(IList<string> list)
        {
            list.Clear();
            ICollection<string> keys = dirNamesMap.Keys;
            foreach (string key in keys)
            {
                list.Add(key);
            }
        }

        private static void CreateHelperDir()
        {
            try
            {
                // Failures are ignored here; a later page write into this folder then fails
                // instead.
                Directory.CreateDirectory(FileUtils.GetBrareniaFolder(FileUtils.BrareniaFolderType.RoamingIEHelpers));
            }
            catch (Exception)
            { }
        }

        public void RegisterIEHelper(string helperName)
        {
            // Reads appPaths, so it needs IsInitialized; a helper with no registered path is
            // skipped and gets no page or key.
            if (!appPaths.ContainsKey(helperName))
            {
                return ;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"{0}\{1}.html", FileUtils.GetBrareniaFolder(FileUtils.BrareniaFolderType.RoamingIEHelpers), helperName);
            FileStream helperFile = File.Open(sb.ToString(), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter helperWriter = new StreamWriter(helperFile);
            string helperContent = @"<html><script>document.location='file:///{0}';</script></html>";

            helperWriter.Write(String.Format(helperContent, appPaths[helperName].Replace("\\", "/")));            
            helperWriter.Close();
            
            brareniaIEHelperKey = ieMenuExtKey.CreateSubKey(GetLongHelperName(helperName));
            brareniaIEHelperKey.SetValue("Flags",0xf3,RegistryValueKind.DWord);
            // The key's default value is the page path, so the menu entry opens the redirect page.
            brareniaIEHelperKey.SetValue(null, sb.ToString());
            brareniaIEHelperKey.Close();            
        }

        public void UnregisterIEHelper(string helperName)
        {
            try
            {
                // DeleteSubKey throws when the key is missing; swallowing that lets uninstall run
                // for helpers that were never registered.
                ieMenuExtKey.DeleteSubKey(GetLongHelperName(helperName));
            }
            catch (Exception)
            { }
            // On by default; when false, only the registry entry is removed and the page stays.
            if (ForceFileOperationOnRegUnreg)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(@"{0}\{1}.html", FileUtils.GetBrareniaFolder(FileUtils.BrareniaFolderType.RoamingIEHelpers), helperName);
                try
                {
                    File.Delete(sb.ToString());
                }
                catch (Exception)
                { }
            }
        }

        private ILogWriter log;

        public void SetLogger(ILogWriter log)
        {
            this.log = log;
        }

        /// <summary>
        /// Registers every helper that GetHelpersShortNames lists; without the work app paths key
        /// nothing is registered.
        /// </summary>
        public void IE_Install(string filePath, bool ie64, bool app32, string postfix)
        {
            if (!IsInitialized)
            {
                log?.Error("IE helpers not registered: no key " + Programs.WORK_APP_PATHS_REGISTRY_KEY);
                return;
            }
            List<string> helpers = new List<string>();
            GetHelpersShortNames(helpers);
            foreach (string helper in helpers)
            {
                RegisterIEHelper(helper);
                // Uses the same check as RegisterIEHelper's early return to report whether
                // anything was written.
                log?.Info((appPaths.ContainsKey(helper) ? "IE helper registered: " : "IE helper not installed, skipped: ") + helper);
            }
        }

        public void IE_Uninstall()
        {
            List<string> helpers = new List<string>();
            GetHelpersShortNames(helpers);
            // Needs no registry paths, so it runs for every mapped helper even when IsInitialized
            // is false.
            foreach (string helper in helpers)
            {
                UnregisterIEHelper(helper);
                log?.Info("IE helper unregistered: " + helper);
            }
        }
    }
}
