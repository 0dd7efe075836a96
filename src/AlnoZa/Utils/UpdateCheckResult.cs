/*
 * Lists the results of an update check: NoConnection is -1, and the default zero means the version
 * is up to date.
 */
namespace AlnoZa.Utils
{
    public enum UpdateCheckResult
    {
        NoConnection = -1,
        VersionIsUpToDate = 0,
        UpdateIsAvailable = 1
    }
}
