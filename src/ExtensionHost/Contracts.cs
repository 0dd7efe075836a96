using AlnoZa.Utils;

namespace ExtensionHost
{
    /// <summary>
    /// The browser named on the command line; UNINITIALIZED until one is.
    /// </summary>
    enum BrowserKind
    {
        UNINITIALIZED,
        INTERNETEXPLORER,
        OPERA,
        CHROME,
        FIREFOX,
        SAFARI
    }

    enum OperationKind
    {
        UNINITIALIZED,
        INSTALL,
        UNINSTALL
    }

    /// <summary>
    /// SERVER (the /firefox switch) selects the handlers that register the helpers; CLIENT, the
    /// default, has none.
    /// </summary>
    enum InstallSide
    {
        CLIENT,
        SERVER
    }

    interface IBrowserHandler : ILoggable
    {
        void IE_Install(string filePath, bool ie64, bool app32, string postfix);
        void IE_Uninstall();
    }

    interface IProfileHandler : ILoggable
    {
        void Safari_Install(string folder, bool ie64, bool app32, string postfix);
        void Safari_Uninstall();
    }
}
