using System.Windows.Forms;
using AlnoZa.Common.Controls;
using AlnoZa.Common.Properties;
using AlnoZa.EulaPrivacy;
using AlnoZa.Languages;
using AlnoZa.Layout;
using AlnoZa.Platform.Windows;
using AlnoZa.Utils;
using AlnoZa.SMA2;

namespace BrowserHelpersInstaller
{
    /// <summary>
    /// Selects how the browser helper gets preinstalled; the three modes are plain ordinals, so
    /// appending keeps stored values valid while reordering shifts them.
    /// </summary>
    public enum PreInstallType
    {
        Registry,
        Policy,
        Master
    }
}
