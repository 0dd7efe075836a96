using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Management;
using System.Windows.Forms;

using Properties = BrowserHelpersInstaller.Properties;

namespace ExtensionInstaller {
    class BrowserExtensionInstaller {
	/// <summary>
	/// Deletes the folder named by the extension id from each profile's extensions folder. It stops and returns
	/// false at the first folder it cannot delete, leaving later profiles untouched. It returns
	/// true when there is nothing to delete.
	/// </summary>
	public static bool RemoveFirefoxExtensions() {
	    StringBuilder sb = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
	    // No separator is added here, so the resource text must start with one and end with one to
	    // join with the profile name below.
	    sb.Append(Properties.Resources.MozillaFirefoxProfilesSubdir);

	    DirectoryInfo di = new DirectoryInfo(sb.ToString());
	    if (di == null || !di.Exists) {
		return false;
	    }

	    DirectoryInfo[] dis = di.GetDirectories();
	    string szProfilesPath = sb.ToString();
	    for (int idx = 0; idx < dis.Length; idx++) {
		sb = new StringBuilder();
		sb.AppendFormat("{0}{1}\\extensions\\{2}", szProfilesPath, dis[idx].Name, Properties.Resources.BrareniaFirefoxExtensionId);
		string szDir = sb.ToString();
		if (Directory.Exists(szDir))
		    try {
			Directory.Delete(szDir, true);
		    } catch (Exception) {
			return false;
		    }
	    }
	    return true;
	}
	public static bool InstallFirefoxExtension(string szDir) {
	    bool bRet = true;

	    StringBuilder sb = new StringBuilder();

	    // A missing target folder is not an error: nothing is written and true is returned.
	    if (Directory.Exists(szDir)) {
		sb.AppendFormat("{0}\\{1}", szDir, Properties.Resources.BrareniaFirefoxExtensionId);
		string szExDir = sb.ToString();
		// This runs outside the try, so a failure here reaches the caller instead of yielding
		// false.
		Directory.CreateDirectory(sb.ToString());
		try {
		    sb.Remove(0, sb.Length);
		    sb.AppendFormat("{0}\\{1}", szExDir, "components");
		    Directory.CreateDirectory(sb.ToString());
		    // WriteAllBytes truncates a longer file left by an earlier install and closes the file
		    // even when a write fails.
		    File.WriteAllBytes(sb.ToString() + "\\BrareniaFirefoxExtension.js", Properties.Resources.dvsmenuext);
		    File.WriteAllBytes(szExDir + "\\install.rdf", Properties.Resources.install);
		    File.WriteAllBytes(szExDir + "\\chrome.manifest", Properties.Resources.chrome);
		    File.WriteAllBytes(szExDir + "\\LICENSE.txt", Properties.Resources.license);
		} catch (Exception) {
		    bRet = false;
		}
	    }
	    return bRet;
	}
	public static bool InstallFirefoxExtensionForAllProfiles() {
	    bool bRes = true;

	    string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
	    path = path + Properties.Resources.MozillaFirefoxProfilesSubdir;
	    DirectoryInfo di = new DirectoryInfo(path);
	    if (di == null || !di.Exists) {
		return false;
	    }

	    DirectoryInfo[] dis = di.GetDirectories();
	    // Per-profile results are not collected, and a profile without an extensions folder is
	    // skipped silently.
	    for (int idx = 0; idx < dis.Length; idx++) {
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("{0}{1}\\extensions", path, dis[idx].Name);
		InstallFirefoxExtension(sb.ToString());
	    }

	    return bRes;
	}
    }
}
