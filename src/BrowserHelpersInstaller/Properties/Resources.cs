using System.IO;

namespace BrowserHelpersInstaller.Properties
{
    /// <summary>
    /// The Firefox extension's id, the profiles folder below the roaming application data, and
    /// the extension's files, embedded from the Resources folder beside this one.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Joined to the application data folder on the left and to a profile name on the right.
        /// </summary>
        internal static string MozillaFirefoxProfilesSubdir
        {
            get { return @"\Mozilla\Firefox\Profiles\"; }
        }

        internal static string BrareniaFirefoxExtensionId
        {
            get { return "dvsmenuext@alnoza"; }
        }

        internal static byte[] dvsmenuext
        {
            get { return Read("dvsmenuext.xul"); }
        }

        internal static byte[] install
        {
            get { return Read("install.rdf"); }
        }

        internal static byte[] chrome
        {
            get { return Read("chrome.manifest"); }
        }

        internal static byte[] license
        {
            get { return Read("license.txt"); }
        }

        private static byte[] Read(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("BrowserHelpersInstaller.Resources." + name))
            using (MemoryStream bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
