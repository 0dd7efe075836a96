namespace BrowserIntegration
{
    /// <summary>
    /// The browser named on the command line; None until one is.
    /// </summary>
    internal enum BrowserKind
    {
        None,
        Firefox,
        IE,
        Chrome,
        Opera,
        Yandex
    }
}
