namespace AlnoZa.Utils
{
    public enum BrowserType
    {
        Firefox,
        IEBrowser,
        Chrome
    }

    public static class BrowserHelper
    {
        public static ILogWriter Logger { get; private set; }

        /// <summary>
        /// One static logger is shared by every caller; each call replaces it for all of them.
        /// </summary>
        public static void SetLogger(ILogWriter logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// The command-line switch that names the browser.
        /// </summary>
        public static string GetBHIKeyForBrowser(BrowserType browser)
        {
            // Any value other than Firefox and IEBrowser yields "/chrome", including an undefined
            // cast.
            switch (browser)
            {
                case BrowserType.Firefox:
                    return "/firefox";
                case BrowserType.IEBrowser:
                    return "/ie";
                default:
                    return "/chrome";
            }
        }
    }
}
