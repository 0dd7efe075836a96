// Stand-in for the obfuscator's runtime, which is not part of the source. The hidden string
// table is not decoded: every id reads as the placeholder "@<id>". The start-up hooks have
// nothing to do, and the constructor proxies (which stood for the base constructor call, already
// made) are partial methods without a body, so their calls compile to nothing.
namespace Localization
{
    internal static class StringTable
    {
        public static string GetString(int id) { return "@" + id; }
    }
}

namespace Diagnostics
{
    internal static class StartupGuard
    {
        public static void Initialize() { }
    }
}

namespace Startup
{
    internal static class Bootstrap
    {
        public static void Initialize() { }
    }
}

namespace BrowserSetup
{
    internal partial class InstallerUtilities { static partial void CompleteConstruction(object self); }
}

namespace DeviceNotifications
{
    internal partial class DeviceNotificationWindow { static partial void CompleteConstruction(object self); }
}

namespace NativeInterop
{
    internal partial class NativeLibrary { static partial void CompleteConstruction(object self); }
}

namespace TaskbarProgress
{
    internal partial class TaskbarProgressReporter { static partial void CompleteConstruction(object self); }
}

namespace BrowserProfileCleaner
{
    internal partial class FirefoxExtensionCleaner { static partial void CompleteConstruction(object self); }
}

namespace ProgramRegistration
{
    internal partial class ProgramRegistry { static partial void CompleteConstruction(object self); }
}
