/*
 * Parses command-line switches to pick a browser, an install or uninstall action, an install side
 * and some options, then hands them to a per-browser routine. Logging is set up first. If Log.Init
 * fails, the logger field stays null, so every later log call checks it. Main needs both a browser
 * and an action, or it logs an error and exits. Firefox works on profile names taken from the
 * leftover arguments, while Internet Explorer and Safari go through handler objects that are built
 * only for the SERVER side.
 */
using System;
using System.Collections.Generic;
using System.Text;

using AlnoZa.SimpleLogger;
using BrowserHelpersInstaller;

namespace ExtensionHost {
    static partial class ExtensionLauncher {
	private static Log logger;

	[STAThread]
        private static void Main() {
	    if (Log.Init(null)) {
		logger = Log.Instance();
		logger.LogStartRecord(null);
		logger.Trace("Browser Integration Helper started");
	    }

	    string[] args = Environment.GetCommandLineArgs();

	    // UNINITIALIZED marks a required choice that was not given, and the check after the loop
	    // relies on it.
	    BrowserKind browser = BrowserKind.UNINITIALIZED;
	    OperationKind action = OperationKind.UNINITIALIZED;
	    InstallSide side = InstallSide.CLIENT;
	    string szFilePath = "";
	    string szPostfix = ".php";
	    bool bIe64 = false;
	    bool bApp32 = false;
	    IList<string> launchparams = new List<string>();

	    // Matching ignores case, and when a switch repeats, the last one wins for browser and
	    // action. Index 0 holds the program path and never reaches launchparams.
	    for (int idx = 0; idx < args.Length; idx++) {
		if (args[idx].ToLower() == "/firefox" || args[idx].ToLower() == "--firefox") {
		    side = InstallSide.SERVER;
		} else if (args[idx].ToLower() == "/f" || args[idx].ToLower() == "--f") {
		    // A trailing /f with no value keeps the empty default. The idx++ skips the consumed
		    // value so it is not read again as a switch or a profile name.
		    if (idx < args.Length - 1) {
			szFilePath = args[idx + 1];
			idx++;
		    }
		} else if (args[idx].ToLower() == "/pf" || args[idx].ToLower() == "--pf") {
		    if (idx < args.Length - 1) {
			szPostfix = args[idx + 1];
			idx++;
		    }
		} else if (args[idx].ToLower() == "/m64" || args[idx].ToLower() == "--m64") {
		    bIe64 = true;
		} else if (args[idx].ToLower() == "/a32" || args[idx].ToLower() == "--a32") {
		    bApp32 = true;
		} else if (args[idx].ToLower() == "/install" || args[idx].ToLower() == "--install") {
		    action = OperationKind.INSTALL;
		} else if (args[idx].ToLower() == "/uninstall" || args[idx].ToLower() == "--uninstall") {
		    action = OperationKind.UNINSTALL;
		} else if (args[idx].ToLower() == "/ie" || args[idx].ToLower() == "-ie") {
		    browser = BrowserKind.INTERNETEXPLORER;                    
		} else if (args[idx].ToLower() == "/opera" || args[idx].ToLower() == "-opera") {
		    browser = BrowserKind.OPERA;                    
		} else if (args[idx].ToLower() == "/chrome" || args[idx].ToLower() == "-chrome") {
		    browser = BrowserKind.CHROME;                    
		} else if (args[idx].ToLower() == "/firefox" || args[idx].ToLower() == "-firefox") {
		    browser = BrowserKind.FIREFOX;                    
		} else if (args[idx].ToLower() == "/safari" || args[idx].ToLower() == "-safari") {
		    browser = BrowserKind.SAFARI;                    
		} else if (idx > 0) { 
		    // Unmatched arguments are kept in lowercase, and FIREFOX treats them as profile names.
		    launchparams.Add(args[idx].ToLower());
		}
	    }

	    if (browser == BrowserKind.UNINITIALIZED || action == OperationKind.UNINITIALIZED) {
		if (logger != null && logger.IsErrorEnabled) {
		    logger.Error("Parameters are not correct. Cannot continue");
		}
		return;
	    }

	    StringBuilder sb = new StringBuilder();
	    // Starts at 1 to leave out the program path, so the arguments "/ie /install" are logged as
	    // "/ie;/install;".
	    for (int idx = 1; idx < args.Length; idx++) {
		sb.AppendFormat("{0};", args[idx]);
	    }
	    string szLog = sb.ToString().ToLower();
	    logger?.Trace("Command line: " + szLog);

	    if (browser == BrowserKind.FIREFOX) {
		FIREFOX(launchparams, action);
		return;
	    } else if (browser == BrowserKind.INTERNETEXPLORER) {
		INTERNETEXPLORER(launchparams, action, side, szFilePath, bIe64, bApp32, szPostfix);
		return;
	    } else if (browser == BrowserKind.SAFARI) {
		try {
		    // The handler is null unless side is SERVER, and in that case neither Safari call
		    // runs.
		    IProfileHandler bc = CreateProfileHandler(side);
		    if (action == OperationKind.INSTALL && bc != null) {
			bc.Safari_Install(szFilePath, bIe64, bApp32, szPostfix);
		    } else if (action == OperationKind.UNINSTALL && bc != null) {
			bc.Safari_Uninstall();
		    }
		} catch (Exception ex) {
		    if (logger != null && logger.IsErrorEnabled) {
			logger.Error("Safari error: " + ex.ToString());
		    }
		}
	    }
	}

	/// <summary>
	/// Returns false when an exception is caught or when the fallback installer returns false. Main
	/// does not read the result.
	/// </summary>
	private static bool INTERNETEXPLORER(IList<string> args, OperationKind action, InstallSide side, string szFilePath, bool bIe64, bool bApp32, string szPostfix) {
	    bool bRes = true;
	    try {
		IBrowserHandler bc = CreateBrowserControl(side);
		if (action == OperationKind.INSTALL) {
		    if (bc == null) {
			bRes = ExtensionInstaller.BrowserExtensionInstaller.InstallFirefoxExtensionForAllProfiles();
		    } else {
			bc.IE_Install(szFilePath, bIe64, bApp32, szPostfix);
		    }
		} else if (action == OperationKind.UNINSTALL) {
		    if (bc == null) {
			bRes = ExtensionInstaller.BrowserExtensionInstaller.RemoveFirefoxExtensions();
		    } else {
			bc.IE_Uninstall();
		    }
		}
	    } catch (Exception ex) {
		bRes = false;
		if (logger != null && logger.IsErrorEnabled) {
		    logger.Error("IE error: " + ex.ToString());
		}
	    }
	    return bRes;
	}

	private static bool FIREFOX(IList<string> args, OperationKind action) {
	    if (!FirefoxExtensionInstalHelper.IsInstalled()) {
		logger?.Error("Firefox is not installed");
		return false;
	    }

	    IList<string> lstProfiles = null;

	    // With no leftover arguments, every profile from EnumDirs is used. Otherwise each
	    // non-empty name that does not start with '/' is taken, so ["default", "/x"] gives
	    // ["default"].
	    if (args.Count == 0) {
		lstProfiles = FirefoxExtensionInstalHelper.EnumDirs();
	    } else {
		lstProfiles = new List<String>();
		for (int idx = 0; idx < args.Count; idx++) {
		    if (!String.IsNullOrEmpty(args[idx]) && args[idx][0] != '/') {
			lstProfiles.Add(args[idx].ToLower());
		    }
		}
	    }

	    FirefoxExtensionInstalHelper fc = new FirefoxExtensionInstalHelper(logger);
	    // The results of Install and Uninstall are not checked, so the method returns true
	    // whenever Firefox is installed.
	    for (int idx = 0; idx < lstProfiles.Count; idx++) {
		if (action == OperationKind.INSTALL) {
		    fc.Install(lstProfiles[idx]);
		} else if (action == OperationKind.UNINSTALL) {
		    fc.Uninstall(lstProfiles[idx]);
		}
	    }

	    return true;
	}

	/// <summary>
	/// Only InstallSide.SERVER yields a handler. Any other side gives null, which callers must
	/// check.
	/// </summary>
	private static IBrowserHandler CreateBrowserControl(InstallSide side) {
	    IBrowserHandler bcRes = null;

	    switch (side) {
		case InstallSide.SERVER: {
			bcRes = new IEHelperCreator();
			bcRes.SetLogger(logger);
		    }
		    break;
	    }

	    return bcRes;
	}
		
	/// <summary>
	/// Follows the same pattern as CreateBrowserControl: only SERVER yields a ProfileHandler with
	/// the shared logger attached, and any other side returns null.
	/// </summary>
	private static IProfileHandler CreateProfileHandler(InstallSide side) {
	    IProfileHandler bcRes = null;

	    switch (side) {
		case InstallSide.SERVER: {
			bcRes = new ProfileHandler();
			bcRes.SetLogger(logger);
		    }
		    break;
	    }

	    return bcRes;
	}
    }
}
