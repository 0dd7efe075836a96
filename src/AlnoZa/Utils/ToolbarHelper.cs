using System;
using System.IO;

namespace AlnoZa.Utils
{
    public static class ToolbarHelper
    {
        public enum ToolbarType
        {
        }

        /// <summary>
        /// The wrapper of the browser's folders; null for a browser without one.
        /// </summary>
        public static IBrowserWrapper GetBrowser(BrowserType browser)
        {
            return browser == BrowserType.Firefox ? new FirefoxBrowser() : null;
        }

        private class FirefoxBrowser : IBrowserWrapper
        {
            /// <summary>
            /// Firefox's profiles folder in the roaming application data.
            /// </summary>
            public string GetExtensionsDir()
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles");
            }

            public string GetBRARENIAExtensionDir(ToolbarType ttToolbar)
            {
                return Path.Combine(GetExtensionsDir(), ttToolbar.ToString());
            }
        }
    }
}
