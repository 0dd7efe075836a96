using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One registry key of the user's or the machine's hive; each value is written through its own
    /// opening of the key.
    /// </summary>
    public class Regedit
    {
        public enum HKEY
        {
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE
        }

        private readonly RegistryKey root;
        private readonly string key;

        /// <summary>
        /// With create set, the key is made when it is missing.
        /// </summary>
        public Regedit(string key, HKEY hive, bool create)
        {
            root = hive == HKEY.HKEY_LOCAL_MACHINE ? Registry.LocalMachine : Registry.CurrentUser;
            this.key = key;
            if (create)
            {
                root.CreateSubKey(key).Close();
            }
        }

        /// <summary>
        /// Stored as a DWORD, 1 for true and 0 for false.
        /// </summary>
        public void SetValue(string name, bool value)
        {
            Write(name, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public void SetValue(string name, string value)
        {
            Write(name, value, RegistryValueKind.String);
        }

        public static void WriteValue(bool localMachine, string key, string name, int value)
        {
            new Regedit(key, localMachine ? HKEY.HKEY_LOCAL_MACHINE : HKEY.HKEY_CURRENT_USER, true).Write(name, value, RegistryValueKind.DWord);
        }

        private void Write(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey opened = root.OpenSubKey(key, true))
            {
                opened.SetValue(name, value, kind);
            }
        }
    }
}
