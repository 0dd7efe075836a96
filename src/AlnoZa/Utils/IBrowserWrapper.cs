/*
 * Declares browser lookups that return the extensions directory and an extension directory for a
 * given toolbar type.
 */
using System.Security.Policy;
using System.Security;
using AlnoZa.AppFxApi;




namespace AlnoZa.Utils
{
    public interface IBrowserWrapper
    {
        string GetExtensionsDir();
        string GetBRARENIAExtensionDir(ToolbarHelper.ToolbarType ttToolbar);
    }
}
