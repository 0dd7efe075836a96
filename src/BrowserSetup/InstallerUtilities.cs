using System;
using Microsoft.Win32;
using AlnoZa.Utils;

namespace BrowserSetup
{
    internal partial class InstallerUtilities : Host.SinkContracts.IMediaSink
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ResolveInstallPath()
        {
            string directory = null;
            string candidate = null;

            // Probes four locations in a fixed order and returns the first file that exists. The
            // first hit wins, so reordering these blocks changes which copy is used.
            string programFiles = (string)GetSpecialFolderPath(Environment.SpecialFolder.ProgramFiles);
            // This first location sits at the drive root of Program Files, not inside it. For
            // example, if Program Files is C:\Program Files, GetPathRoot gives C:\ and the segment
            // is joined onto that.
            programFiles = (string)CombinePaths(GetPathRootOf(programFiles), Localization.StringTable.GetString(1008));
            directory = (string)CombinePaths(programFiles, Localization.StringTable.GetString(1050));
            if (DirectoryExists(directory))
            {
                candidate = (string)CombinePaths(directory, Localization.StringTable.GetString(1104));
                if (FileExists(candidate))
                {
                    return candidate;
                }
            }

            // The second probe is the per-user local application data folder.
            string localAppData = (string)GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData);
            directory = (string)CombinePaths(localAppData, Localization.StringTable.GetString(1128));
            if (DirectoryExists(directory))
            {
                candidate = (string)CombinePaths(directory, Localization.StringTable.GetString(1182));
                if (FileExists(candidate))
                {
                    return candidate;
                }
            }

            // The third probe is Program Files itself.
            string programFilesFolder = (string)GetSpecialFolderPath(Environment.SpecialFolder.ProgramFiles);
            directory = (string)CombinePaths(programFilesFolder, Localization.StringTable.GetString(1206));
            if (DirectoryExists(directory))
            {
                candidate = (string)CombinePaths(directory, Localization.StringTable.GetString(1260));
                if (FileExists(candidate))
                {
                    return candidate;
                }
            }

            // The fourth probe is the Common Files folder.
            string commonProgramFiles = (string)GetSpecialFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            directory = (string)CombinePaths(commonProgramFiles, Localization.StringTable.GetString(1284));
            if (DirectoryExists(directory))
            {
                candidate = (string)CombinePaths(directory, Localization.StringTable.GetString(1338));
                if (FileExists(candidate))
                {
                    return candidate;
                }
            }

            // Null means none of the four locations held the file, and callers must handle that
            // case.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteRegistryFlags(bool firstFlag, bool secondFlag, object value)
        {
            // Values are written under HKEY_CURRENT_USER, so they apply only to the user running
            // the installer.
            AlnoZa.Utils.Regedit regedit = new global::AlnoZa.Utils.Regedit(Localization.StringTable.GetString(1362), AlnoZa.Utils.Regedit.HKEY.HKEY_CURRENT_USER, true);
            SetRegeditBoolValue(regedit, Localization.StringTable.GetString(1422), firstFlag);
            SetRegeditBoolValue(regedit, Localization.StringTable.GetString(1456), secondFlag);
            SetRegeditStringValue(regedit, Localization.StringTable.GetString(1488), value);
            // This last value is always written with a fixed string, whatever the arguments are.
            SetRegeditStringValue(regedit, Localization.StringTable.GetString(1504), Localization.StringTable.GetString(1544));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ApplyPreInstall(global::BrowserHelpersInstaller.PreInstallType preInstallType, object keyName, object firstValue, object secondValue)
        {
            bool result = false;

            // If any argument is null, the method returns false before touching the registry.
            if (keyName == null || firstValue == null || secondValue == null)
            {
                return result;
            }

            switch (preInstallType)
            {
                // Only the Registry type writes anything. Policy and Master return false.
                case global::BrowserHelpersInstaller.PreInstallType.Registry:
                    result = WriteRegistryEntry(keyName, firstValue, secondValue);
                    break;
                case global::BrowserHelpersInstaller.PreInstallType.Policy:
                case global::BrowserHelpersInstaller.PreInstallType.Master:
                    break;
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool StoreRegistryEntry(object keyName, object firstValue, object secondValue)
        {
            bool result = false;

            try
            {
                Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;

                if (currentUser != null)
                {
                    Microsoft.Win32.RegistryKey subKey1 = (Microsoft.Win32.RegistryKey)OpenRegistrySubKey(currentUser, Localization.StringTable.GetString(1562));
                    if (subKey1 != null)
                    {
                        // This key is opened writable because the keys below it are created
                        // through it. The key above it is only read, so it is opened read-only.
                        Microsoft.Win32.RegistryKey subKey2 = (Microsoft.Win32.RegistryKey)OpenRegistrySubKeyWritable(subKey1, Localization.StringTable.GetString(1582), true);
                        if (subKey2 != null)
                        {
                            // CreateSubKey opens the key if it already exists, so a repeat install
                            // reuses the same branch and the values below are overwritten.
                            Microsoft.Win32.RegistryKey subKey3 = (Microsoft.Win32.RegistryKey)CreateRegistrySubKey(subKey2, Localization.StringTable.GetString(1598));
                            if (subKey3 != null)
                            {
                                Microsoft.Win32.RegistryKey subKey4 = (Microsoft.Win32.RegistryKey)CreateRegistrySubKey(subKey3, Localization.StringTable.GetString(1614));
                                if (subKey4 != null)
                                {
                                    Microsoft.Win32.RegistryKey entryKey = (Microsoft.Win32.RegistryKey)CreateRegistrySubKey(subKey4, keyName);
                                    if (entryKey != null)
                                    {
                                        SetRegistryValue(entryKey, Localization.StringTable.GetString(1638), firstValue);
                                        SetRegistryValue(entryKey, Localization.StringTable.GetString(1650), secondValue);
                                        // Result is set before the keys are closed. An exception
                                        // thrown by a Close call still reaches the catch and turns
                                        // the result back to false.
                                        result = true;
                                        // Keys are closed from the innermost outward, mirroring
                                        // the order in which they were opened.
                                        CloseRegistryKey(entryKey);
                                    }
                                    CloseRegistryKey(subKey4);
                                }
                                CloseRegistryKey(subKey3);
                            }
                            CloseRegistryKey(subKey2);
                        }
                        CloseRegistryKey(subKey1);
                    }
                    CloseRegistryKey(currentUser);
                }
            }
            catch (System.Exception) { result = false; }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RemoveRegistryKeys(object keyName)
        {
            Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
            if (currentUser == null)
            {
                return;
            }

            Microsoft.Win32.RegistryKey subKey1 = (Microsoft.Win32.RegistryKey)OpenRegistrySubKey(currentUser, Localization.StringTable.GetString(1668));
            if (subKey1 != null)
            {
                Microsoft.Win32.RegistryKey subKey2 = (Microsoft.Win32.RegistryKey)OpenRegistrySubKeyWritable(subKey1, Localization.StringTable.GetString(1688), true);
                if (subKey2 != null)
                {
                    // Walks the same path that StoreRegistryEntry writes. CreateSubKey will create
                    // any missing level on this path rather than stop.
                    Microsoft.Win32.RegistryKey subKey3 = (Microsoft.Win32.RegistryKey)CreateRegistrySubKey(subKey2, Localization.StringTable.GetString(1704));
                    if (subKey3 != null)
                    {
                        Microsoft.Win32.RegistryKey parentKey = (Microsoft.Win32.RegistryKey)CreateRegistrySubKey(subKey3, Localization.StringTable.GetString(1720));
                        if (parentKey != null)
                        {
                            // The one-argument DeleteSubKeyTree throws when the named subkey does
                            // not exist. Nothing here catches that, so removing an absent entry
                            // throws to the caller.
                            DeleteRegistrySubKeyTree(parentKey, keyName);
                            CloseRegistryKey(parentKey);
                        }
                        CloseRegistryKey(subKey3);
                    }
                    CloseRegistryKey(subKey2);
                }
                CloseRegistryKey(subKey1);
            }

            CloseRegistryKey(currentUser);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetLocalAppDataPath()
        {
            string path = (string)GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // This yields a fixed subfolder under local application data for the current user.
            path = (string)CombinePaths(path, Localization.StringTable.GetString(1744));

            return path;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetUserDataPath()
        {
            // This nests a further segment under the GetLocalAppDataPath folder, so the two paths
            // share one parent.
            return (string)CombinePaths(GetLocalAppDataRoot(), Localization.StringTable.GetString(1810));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public InstallerUtilities()
        {
            // The startup guard is initialized before the instance call below runs.
            InitializeDependencies();
            CompleteConstruction(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSpecialFolderPath(System.Environment.SpecialFolder folder)
        {
            return System.Environment.GetFolderPath(folder);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPathRootOf(object path)
        {
            // Returns only the root, such as C:\. It returns null for a null path and an empty
            // string for a relative one.
            return System.IO.Path.GetPathRoot((string)path);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CombinePaths(object firstPath, object secondPath)
        {
            // If the second part is rooted, Path.Combine returns it unchanged and drops the first
            // part.
            return System.IO.Path.Combine((string)firstPath, (string)secondPath);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            // Directory.Exists returns false rather than throwing for null, invalid or
            // inaccessible paths.
            return System.IO.Directory.Exists((string)path);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            // File.Exists returns false for a directory, as well as for any path it cannot check.
            return System.IO.File.Exists((string)path);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRegeditBoolValue(object regedit, object name, bool value)
        {
            ((AlnoZa.Utils.Regedit)regedit).SetValue((string)name, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRegeditStringValue(object regedit, object name, object value)
        {
            ((AlnoZa.Utils.Regedit)regedit).SetValue((string)name, (string)value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool WriteRegistryEntry(object keyName, object firstValue, object secondValue)
        {
            return StoreRegistryEntry(keyName, firstValue, secondValue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object key, object name)
        {
            // Opens the key read-only. Returns null if the key is missing.
            return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKeyWritable(object key, object name, bool writable)
        {
            return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name, writable);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey(object key, object name)
        {
            // Creates the key or opens the existing one, and the result is writable.
            return ((Microsoft.Win32.RegistryKey)key).CreateSubKey((string)name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((Microsoft.Win32.RegistryKey)key).SetValue((string)name, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object key)
        {
            ((Microsoft.Win32.RegistryKey)key).Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DeleteRegistrySubKeyTree(object key, object name)
        {
            ((Microsoft.Win32.RegistryKey)key).DeleteSubKeyTree((string)name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLocalAppDataRoot()
        {
            return GetLocalAppDataPath();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            global::Diagnostics.StartupGuard.Initialize();
        }

        /// <summary>
        /// Registers the browser extension entry named by key, with the installed file and this
        /// program's version.
        /// </summary>
        public bool ApplyPluginSettings(string key)
        {
            return ApplyPreInstall(global::BrowserHelpersInstaller.PreInstallType.Registry, key, ResolveInstallPath(), System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
        }

        /// <summary>
        /// Removes the browser extension entry named by key.
        /// </summary>
        public void RemovePluginSettings(string key)
        {
            RemoveRegistryKeys(key);
        }

        public void Submit(string path, bool firstFlag, bool secondFlag, string value)
        {
            WriteRegistryFlags(firstFlag, secondFlag, value);
        }

        public void Flush()
        {
            WriteRegistryFlags(false, false, "");
        }
    }
}
