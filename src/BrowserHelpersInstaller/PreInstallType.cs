/*
 * Lists pre-install kinds: Registry, Policy and Master, with Registry as the default zero.
 */
using System.Windows.Forms;
using AlnoZa.Languages;
using AlnoZa.Utils;

namespace BrowserHelpersInstaller
{
    public enum PreInstallType
    {
        Registry,
        Policy,
        Master
    }
}
