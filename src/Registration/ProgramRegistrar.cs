namespace Registration
{
    using System.Collections.Generic;

    internal sealed partial class ProgramRegistrar
    {
        private static object log;
        private static List<AlnoZa.Utils.Programs.ID> programIds;
        private static IDictionary<string, string> appPaths;
        private static object appPathValueNames;
        private static bool initialized;
        private static readonly object registryRoot;

        public static bool Initialized
        {
            get { return initialized; }
        }

        public ProgramRegistrar()
        {
            InitializeLibrary();
            CompleteConstruction(this);
        }

        static ProgramRegistrar()
        {
            InitializeLibrary();

            List<AlnoZa.Utils.Programs.ID> ids = new List<AlnoZa.Utils.Programs.ID>();
            ids.Add(AlnoZa.Utils.Programs.ID.FreeYTVDownloader);
            ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToDVDConverter);
            ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToiPhoneConverter);
            ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToiPodConverter);
            ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToMP3Converter);
            programIds = ids;

            registryRoot = Localization.StringTable.GetString(10650);
            log = Diagnostics.Log.Writer;

            Microsoft.Win32.RegistryKey appPathsKey = (Microsoft.Win32.RegistryKey)OpenRegistrySubKey(Microsoft.Win32.Registry.LocalMachine, AlnoZa.Utils.Programs.APP_PATHS_REG_KEY, false);
            // Set before the App Paths key is read, so Initialized is true even when that key is
            // absent and appPaths stays empty.
            initialized = true;
            appPaths = new Dictionary<string, string>();
            // With no App Paths key the data directory is never created here, and every later
            // WriteProgramFile call throws KeyNotFoundException.
            if (appPathsKey == null)
            {
                return;
            }

            appPathValueNames = GetRegistryValueNames(appPathsKey);
            string[] names = (string[])appPathValueNames;
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                // Add throws on a duplicate key, so two value names differing only in case would
                // make the static constructor fail and leave the type unusable.
                appPaths.Add((string)ToLowerText(name), GetRegistryValue(appPathsKey, name).ToString());
            }
            CloseRegistryKey(appPathsKey);

            PrepareDataDirectory();
        }

        public void WriteProgramFile(string programName)
        {
            // Lookup is exact, so the name must already be lower case: the static constructor
            // lowers every App Paths value name before storing it.
            if (!appPaths.ContainsKey(programName))
            {
                LogError(log, ConcatText(Localization.StringTable.GetString(10742), programName));
                throw new KeyNotFoundException((string)ConcatText(Localization.StringTable.GetString(10798), programName));
            }

            System.Text.StringBuilder filePath = new System.Text.StringBuilder();
            AppendFormatted(filePath, Localization.StringTable.GetString(10854), GetDataDirectory(), programName);

            // FileMode.Create truncates an existing file, so writing a program file twice replaces
            // its contents rather than appending.
            System.IO.FileStream stream = (System.IO.FileStream)OpenFile(filePath.ToString(), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            System.IO.StreamWriter writer = new System.IO.StreamWriter((System.IO.Stream)stream);
            string template = Localization.StringTable.GetString(10880);
            // The stored install path is rewritten by the replacement before it fills the single
            // {0} slot of the template.
            WriteText(writer, FormatString(template, ReplaceText(appPaths[programName], Localization.StringTable.GetString(11238), Localization.StringTable.GetString(11244))));
            // Closing the writer also closes the underlying stream; it is not reached if the write
            // throws.
            CloseWriter(writer);

            Microsoft.Win32.RegistryKey programKey;
            // The file is already on disk at this point; if the per-user key cannot be created,
            // the method logs and returns without removing that file.
            try
            {
                object rootKey = CreateRegistrySubKey(Microsoft.Win32.Registry.CurrentUser, registryRoot);
                programKey = (Microsoft.Win32.RegistryKey)CreateRegistrySubKey(rootKey, GetProgramHumanName(GetProgramId(programName)));
                CloseRegistryKey(rootKey);
            }
            catch
            {
                LogError(log, ConcatText(Localization.StringTable.GetString(11252), programName));
                return;
            }

            try
            {
                // Both values go to the program's own subkey under the per-user root; the default
                // value (null name) holds the full path of the file just written.
                SetRegistryValue(programKey, Localization.StringTable.GetString(11310), 243, Microsoft.Win32.RegistryValueKind.DWord);
                SetDefaultRegistryValue(programKey, null, filePath.ToString());
            }
            catch
            {
                LogError(Diagnostics.Log.Writer, Localization.StringTable.GetString(11330));
            }
            // Closed even when setting either value failed, since that failure is caught and only
            // logged.
            CloseRegistryKey(programKey);
        }

        /// <summary>
        /// Registry and file removal are attempted independently, so a failure deleting the key
        /// never stops the file deletion.
        /// </summary>
        public void RemoveProgramEntries(string programName)
        {
            string keyPath;
            try
            {
                string humanName = (string)GetProgramHumanName(GetProgramId(programName));
                // The key path is built from the root, a separator string and the program's human
                // name, matching the nested key that WriteProgramFile creates.
                keyPath = (string)ConcatRegistryPath(registryRoot, Localization.StringTable.GetString(11370), humanName);
                // DeleteSubKey throws when the key is missing or still has subkeys; both cases are
                // logged and the method continues.
                DeleteRegistrySubKey(Microsoft.Win32.Registry.CurrentUser, keyPath);
            }
            catch (System.Exception ex)
            {
                LogError(log, FormatMessage(Localization.StringTable.GetString(11376), programName, GetExceptionMessage(ex)));
            }
            try
            {
                // Errors here are swallowed, so a missing or locked file leaves nothing in the
                // log.
                DeleteFile(FormatMessage(Localization.StringTable.GetString(11446), GetDataDirectory(), programName));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Names come from the ID enum lower-cased, the same form used as keys in appPaths, e.g.
        /// FreeYouTubeToMP3Converter becomes "freeyoutubetomp3converter".
        /// </summary>
        public static IList<string> GetProgramNames()
        {
            IList<string> names = new List<string>();
            foreach (AlnoZa.Utils.Programs.ID id in programIds)
            {
                names.Add(id.ToString().ToLower());
            }
            return names;
        }

        /// <summary>
        /// A failure is only logged; a later WriteProgramFile then fails when it tries to open its
        /// file in that directory.
        /// </summary>
        private static void CreateDataDirectory()
        {
            try
            {
                CreateDirectory(GetDataDirectory());
            }
            catch
            {
                LogError(log, Localization.StringTable.GetString(11472));
            }
        }

        internal static void InitializeLibrary()
        {
            Startup.Bootstrap.Initialize();
        }

        internal static object OpenRegistrySubKey(object key, object name, bool writable)
        {
            return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name, writable);
        }

        internal static object GetRegistryValueNames(object key)
        {
            return ((Microsoft.Win32.RegistryKey)key).GetValueNames();
        }

        internal static object ToLowerText(object text)
        {
            return ((string)text).ToLower();
        }

        internal static object GetRegistryValue(object key, object name)
        {
            return ((Microsoft.Win32.RegistryKey)key).GetValue((string)name);
        }

        /// <summary>
        /// Called only after every App Paths entry has been loaded.
        /// </summary>
        internal static void PrepareDataDirectory()
        {
            CreateDataDirectory();
        }

        internal static object ConcatText(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        internal static void LogError(object logWriter, object message)
        {
            ((AlnoZa.Utils.ILogWriter)logWriter).Error((string)message);
        }

        internal static object GetDataDirectory()
        {
            return AlnoZa.Utils.FileUtils.GetBrareniaFolder(AlnoZa.Utils.FileUtils.BrareniaFolderType.RoamingIEHelpers);
        }

        internal static object AppendFormatted(object builder, object format, object arg0, object arg1)
        {
            return ((System.Text.StringBuilder)builder).AppendFormat((string)format, arg0, arg1);
        }

        internal static object OpenFile(object path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
        {
            return System.IO.File.Open((string)path, mode, access, share);
        }

        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object FormatString(object format, object arg0)
        {
            return string.Format((string)format, arg0);
        }

        internal static void WriteText(object writer, object text)
        {
            ((System.IO.TextWriter)writer).Write((string)text);
        }

        internal static void CloseWriter(object writer)
        {
            ((System.IO.TextWriter)writer).Close();
        }

        internal static object CreateRegistrySubKey(object key, object name)
        {
            return ((Microsoft.Win32.RegistryKey)key).CreateSubKey((string)name);
        }

        internal static AlnoZa.Utils.Programs.ID GetProgramId(object programName)
        {
            return AlnoZa.Utils.Programs.GetProgramID((string)programName);
        }

        internal static object GetProgramHumanName(AlnoZa.Utils.Programs.ID id)
        {
            return AlnoZa.Utils.Programs.GetHumanName(id);
        }

        internal static void SetRegistryValue(object key, object name, object value, Microsoft.Win32.RegistryValueKind kind)
        {
            ((Microsoft.Win32.RegistryKey)key).SetValue((string)name, value, kind);
        }

        internal static void SetDefaultRegistryValue(object key, object name, object value)
        {
            ((Microsoft.Win32.RegistryKey)key).SetValue((string)name, value);
        }

        internal static void CloseRegistryKey(object key)
        {
            ((Microsoft.Win32.RegistryKey)key).Close();
        }

        internal static object ConcatRegistryPath(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        internal static void DeleteRegistrySubKey(object key, object name)
        {
            ((Microsoft.Win32.RegistryKey)key).DeleteSubKey((string)name);
        }

        internal static object GetExceptionMessage(object exception)
        {
            return ((System.Exception)exception).Message;
        }

        internal static object FormatMessage(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }

        internal static void DeleteFile(object path)
        {
            System.IO.File.Delete((string)path);
        }

        internal static object CreateDirectory(object path)
        {
            return System.IO.Directory.CreateDirectory((string)path);
        }
    }
}
