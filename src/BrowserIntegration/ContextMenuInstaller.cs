/*
 * Runs as a command-line tool that installs or removes a browser context-menu integration for one
 * browser. Main reads the process arguments into a browser kind, an install action, several option
 * values and a list of program names, then dispatches on the browser. Internet Explorer goes
 * through the program registry, Firefox through a query handler plus a per-program registry flag,
 * and Chrome through a plugin sink. Every method logs through the shared static Logger, which Main
 * sets first. The process returns -1 for a missing logger, a missing browser or action, or a
 * browser with no handler, and 0 otherwise.
 */
namespace BrowserIntegration {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Web;
	using System.Web.Services;
	using System.Windows.Forms;
	using AlnoZa;
	using AlnoZa.AppFx;
	using AlnoZa.Utils;
	using static AlnoZa.Utils.Programs;
	using ProgramRegistration;
	using Host.QueryContracts;
	using BrowserSetup;
	using BrowserProfileCleaner;
	using Host.SinkContracts;
	using Localization;

	internal static partial class ContextMenuInstaller {
		/// <summary>
		/// None is the starting value and means neither action switch was seen, which makes Main
		/// stop with -1.
		/// </summary>
		private enum InstallAction {
			None = 0,
			Install = 1,
			Uninstall = 2
		}

		/// <summary>
		/// Set once at the start of Main; the other methods write through it, so none of them may
		/// run before Main assigns it.
		/// </summary>
		internal static ILogWriter Logger;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[STAThread]
		private static int Main() {
			try {
				Logger = AlnoZa.AppFx.Logger.GetLogger("");
				BrowserHelper.SetLogger(Logger);
				// Without a logger nothing can be reported, so the only feedback is a message box
				// and exit code -1.
				if (Logger == null) {
					MessageBox.Show(StringTable.GetString(11530), StringTable.GetString(11584));
					Application.Exit();
					return -1;
				}
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null) {
					var assemblyName = entryAssembly.GetName().Name;
					var version = FormattingFunctions.GetVerboseVersion(entryAssembly.GetName().Version.ToString());
					Logger.Notice(string.Format(StringTable.GetString(11634), assemblyName, version));
				}
				BrowserKind browser = BrowserKind.None;
				InstallAction action = InstallAction.None;
				var argValue = "";
				var pluginArg = "";
				// Keeps this table default unless its switch is followed by a value.
				var optionValue = StringTable.GetString(11736);
				var firstFlag = false;
				var secondFlag = false;
				IList<string> programArgs = new List<string>();
				// Index 0 of GetCommandLineArgs is the executable path, so the loop starts at 1.
				string[] args = Environment.GetCommandLineArgs();
				for (var i = 1; i<args.Length; i++) {
					// Only the switch being compared is lower-cased; values read from args[i + 1]
					// keep their original case.
					var arg = args[i].ToLower();
					if (arg.Length>0 && arg[0] == '-') {
						// A leading dash is swapped for the table-11750 prefix, so the dash form
						// and that form of a switch compare the same way.
						arg = StringTable.GetString(11750) + arg.Substring(1);
					}
					if (arg == StringTable.GetString(11756)) {
						// The value is consumed only if one follows; a trailing switch keeps the
						// default and skips nothing.
						if (i<(args.Length-1)) {
							optionValue = args[i + 1];
							i++;
						}
					}
					else if (arg == StringTable.GetString(11774)) {
						firstFlag = true;
					}
					else if (arg == StringTable.GetString(11814)) {
						secondFlag = true;
					}
					else if (arg == StringTable.GetString(11846)) {
						action = InstallAction.Install;
					}
					else if (arg == StringTable.GetString(11854)) {
						action = InstallAction.Uninstall;
					}
					else if (arg == BrowserHelper.GetBHIKeyForBrowser(BrowserType.Firefox)) {
						browser = BrowserKind.Firefox;
					}
					else if (arg == BrowserHelper.GetBHIKeyForBrowser(BrowserType.IEBrowser)) {
						browser = BrowserKind.IE;
					}
					else if (arg == BrowserHelper.GetBHIKeyForBrowser(BrowserType.Chrome)) {
						browser = BrowserKind.Chrome;
					}
					else if (arg == StringTable.GetString(11862)) {}
					else if (arg == StringTable.GetString(11882)) {
						// Unlike the switch above, i is advanced even when no value follows; at
						// the last argument this just ends the loop.
						if (i<(args.Length-1)) argValue = args[i + 1];
						i++;
					}
					else if (arg == StringTable.GetString(11904)) {
						if (i<(args.Length-1)) pluginArg = args[i + 1];
						i++;
					}
					else if (arg == StringTable.GetString(11916)) {
						// The following argument is read and discarded, so this switch only skips
						// its value.
						if (i<(args.Length-1)) _ = args[i + 1];
						i++;
					}
					else if (arg == StringTable.GetString(11942)) {
						browser = BrowserKind.Opera;
					}
					else if (arg == StringTable.GetString(11952)) {
						browser = BrowserKind.Yandex;
					}
					else if (i>0) {
						programArgs.Add(arg);
					}
				}
				// Both a browser and an action are required; either one alone ends the run with
				// -1.
				if (browser == BrowserKind.None || action == InstallAction.None) {
					Logger.Error(StringTable.GetString(11962));
					return -1;
				}
				StringBuilder argLine = new StringBuilder();
				for (int j = 1; j<args.Length; j++) {
					argLine.AppendFormat(StringTable.GetString(12028), args[j]);
				}
				// The joined line is used only for the debug log.
				string commandLine = argLine.ToString().ToLower();
				Logger.Debug(StringTable.GetString(12040) + commandLine);
				// firstProgram is the first unmatched argument, whereas programIds[0] is the first
				// one naming a known ID, so the two can refer to different arguments.
				var firstProgram = "";
				if (programArgs.Count>0) {
					firstProgram = programArgs[0];
				}
				IList<ID> programIds = ParseProgramIds(programArgs);
				Logger.Debug(StringTable.GetString(12064) + programIds.Count);
				if (browser == BrowserKind.IE) {
					ProcessRegisteredPrograms(programArgs, action);
				}
				else if (browser == BrowserKind.Firefox) {
					// The handler runs unless this is an uninstall naming a program. For example,
					// install with or without names, or uninstall with no names, runs it;
					// uninstall with freegifmaker skips it and only clears the registry flag
					// below.
					var processProgram = (action == InstallAction.Uninstall && !String.IsNullOrEmpty(firstProgram)) == false;
					if (processProgram) {
						var programId = ID.Unknown;
						if (programIds.Count>0) {
							programId = programIds[0];
						}
						ProcessProgram(action, programId, argValue, firstFlag, secondFlag, optionValue);
					}
					if (!String.IsNullOrEmpty(firstProgram)) {
						var regKey = Programs.GetRegKey(firstProgram);
						if (!String.IsNullOrEmpty(regKey)) {
							// Writes 1 for install and 0 for uninstall under the program's key; a
							// name with no key is logged and nothing is written.
							Regedit.WriteValue(false, regKey, RVN.ShowInBrowserCtxMenu.ToString(), action == InstallAction.Install ? 1 : 0);
						}
						else {
							Logger.Error(StringTable.GetString(12094) + programArgs[0]);
						}
					}
				}
				else if (browser == BrowserKind.Chrome) {
					try {
						// The sink id is fixed here; pluginArg is passed only to the settings
						// branch.
						var sinkProgramId = ID.FreeYTVDownloader;
						var sink = CreatePluginSink(sinkProgramId);
						// This is an exact type match, so a subclass of InstallerUtilities would take
						// the Submit/Flush branches instead.
						if (sink.GetType() == typeof(InstallerUtilities)) {
							if (action != InstallAction.Uninstall) {
								((InstallerUtilities)sink).ApplyPluginSettings(pluginArg);
							}
							else {
								((InstallerUtilities)sink).RemovePluginSettings(pluginArg);
							}
						}
						else if (action == InstallAction.Install) {
							if (sink != null) {
								sink.Submit(argValue, firstFlag, secondFlag, optionValue);
							}
						}
						else if (action == InstallAction.Uninstall && sink != null) {
							sink.Flush();
						}
					}
					catch (Exception ex) {
						Logger.Error(StringTable.GetString(12158) + ex.ToString());
					}
				}
				else {
					// Opera and Yandex are recognised but have no handler here: nothing is changed.
					Logger.Error("Browser not supported: " + browser);
					return -1;
				}
			}
			catch (Exception error) {
				// Exceptions escaping the parsing or dispatch are shown to the user rather than
				// logged.
				MessageBox.Show(StringTable.GetString(12214) + error.ToString(), StringTable.GetString(12256));
			}
			Logger.Debug(StringTable.GetString(12306));
			// Returns 0 on every path of a handled browser, including after caught exceptions.
			// Callers see failures only in the log or the message box.
			return 0;
		}

		/// <summary>
		/// Gets a handler for the program and either runs its Query with the parsed options or
		/// resets it. Returns false only when no handler comes back or an error escapes the inner
		/// blocks, such as a failed cast to IMediaQuery; a failing Query or Reset is logged and
		/// still returns true. Main ignores the returned value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool ProcessProgram(InstallAction action, ID programId, string argValue, bool firstFlag, bool secondFlag, string optionValue) {
			var result = true;
			try {
				var handler = (IMediaQuery)GetProgramHandler(programId);
				if (handler == null) {
					LogError(Logger, ConcatObjects(StringTable.GetString(12318), programId));
					return false;
				}
				if (action == InstallAction.Install) {
					try {
						handler.Query(argValue, firstFlag, secondFlag, optionValue);
					}
					catch (Exception ex) {
						LogError(Logger, ConcatStrings(StringTable.GetString(12418), GetExceptionMessage(ex)));
					}
				}
				else if (action == InstallAction.Uninstall) {
					try {
						UninstallProgram(handler);
					}
					catch (Exception ex) {
						LogError(Logger, ConcatStrings(StringTable.GetString(12454), GetExceptionMessage(ex)));
					}
				}
			}
			catch (Exception error) {
				result = false;
				LogError(Logger, ConcatStrings(StringTable.GetString(12494), error.ToString()));
			}
			return result;
		}

		/// <summary>
		/// Install saves each program's config and uninstall unregisters it. With no program
		/// arguments it acts on every name the registry lists; otherwise it lower-cases each
		/// argument and skips empty ones and ones starting with '/'. A failure on one name is
		/// logged and the loop continues, so the method returns true whenever the registry is
		/// initialised.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool ProcessRegisteredPrograms(IList<string> args, InstallAction action) {
			if (!ProgramRegistry.IsInitialized()) {
				Logger.Error(StringTable.GetString(12552));
				return false;
			}
			IList<string> programNames = null;
			if (args.Count == 0) {
				programNames = ProgramRegistry.GetProgramNames();
			}
			else {
				programNames = new List<string>();
				for (int i = 0; i<args.Count; i++) {
					if (!String.IsNullOrEmpty(args[i]) && args[i][0] != '/') {
						programNames.Add(args[i].ToLower());
					}
				}
			}
			ProgramRegistry registry = new ProgramRegistry();
			for (int i = 0; i<programNames.Count; i++) {
				try{if(action == InstallAction.Install) registry.SaveProgramConfig(programNames[i]); if(action == InstallAction.Uninstall) registry.UnregisterProgram(programNames[i]);}catch (Exception ex) {
					Logger.Error(string.Format(StringTable.GetString(12628), action.ToString(), programNames[i], ex.Message));
				}
			}
			return true;
		}

		/// <summary>
		/// The id is not used; every call yields a new FirefoxExtensionCleaner.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IMediaQuery CreateProgramHandler(ID programId) {
			return new FirefoxExtensionCleaner();
		}

		/// <summary>
		/// Only FreeYTVDownloader maps to a sink; any other id returns null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IMediaSink CreatePluginSink(ID programId) {
			IMediaSink sink = null;
			if (programId == ID.FreeYTVDownloader) {
				sink = new InstallerUtilities();
			}
			return sink;
		}

		/// <summary>
		/// Maps each argument to a known ID by comparing it with the lower-cased enum name, for
		/// example freegifmaker matches ID.FreeGIFMaker. Main passes already lower-cased arguments,
		/// so the match is case-insensitive in effect; unknown names are dropped, order is kept and
		/// a repeated name gives a repeated ID.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IList<Programs.ID> ParseProgramIds(IList<string> args) {
			IList<ID> ids = new List<Programs.ID>();
			foreach (string arg in args) {
				// The known list is rebuilt for each argument, and the break lets an argument add
				// at most one ID.
				var knownIds = new List<Programs.ID> {{ ID.FreeStudio }, { ID.FreeAudioCDBurner }, { ID.FreeAudioConverter }, { ID.YouTubeDownload }, { ID.FreeDiscBurner }, { ID.YouTubeToMP3Converter }, { ID.FreeDVDVideoBurner }, { ID.Free3GPVideoConverter }, { ID.FreeVideoDub }, { ID.FreeVideoFlipAndRotate }, { ID.FreeVideoToDVDConverter }, { ID.FreeVideoToFlashConverter }, { ID.FreeVideoToiPhoneConverter }, { ID.FreeVideoToiPodConverter }, { ID.FreeVideoToJPGConverter }, { ID.FreeVideoToMP3Converter }, { ID.FreeYTVDownloaderClassic }, { ID.FreeYouTubeToiPhoneConverter }, { ID.FreeYouTubeToiPodConverter }, { ID.FreeYouTubeToMP3ConverterClassic }, { ID.FreeYouTubeUploader }, { ID.FreeAudioCDToMP3Converter }, { ID.FreeDVDVideoConverter }, { ID.FreeAudioToFlashConverter }, { ID.FreeYouTubeToDVDConverter }, { ID.FreeScreenVideoRecorder }, { ID.FreeUploaderForFacebook }, { ID.FreeImageConvertAndResize }, { ID.Free3DPhotoMaker }, { ID.FreeVideoToAndroidConverter }, { ID.FreeVideoToXboxConverter }, { ID.FreeVideoToiPadConverter }, { ID.FreeVideoToSonyPSPConverter }, { ID.FreeVideoToHTCPhonesConverter }, { ID.FreeVideoToMotorolaPhonesConverter }, { ID.FreeVideoToNokiaPhonesConverter }, { ID.FreeVideoToSamsungPhonesConverter }, { ID.FreeVideoToAppleTVConverter }, { ID.FreeVideoToBlackBerryConverter }, { ID.FreeVideoToLGPhonesConverter }, { ID.FreeVideoToCMobilePhonesConverter }, { ID.FreeVideoToJMobilePhonesConverter }, { ID.FreeVideoToNintendoConverter }, { ID.FreeVideoToSonyPlayStationConverter }, { ID.Free3DVideoMaker }, { ID.FreeVideoToSonyPhonesConverter }, { ID.FreeWebMVideoConverter }, { ID.FreeMP4VideoConverter }, { ID.FreeAVIVideoConverter }, { ID.FreeVideoToTabletPCConverter }, { ID.FreeHTML5VideoPlayerAndConverter }, { ID.FreeVideoCallRecorderForSkype }, { ID.FreeTorrentDownload }, { ID.FreeDailymotionDownload }, { ID.FreeInstagramDownload }, { ID.FreeVideoEditor }, { ID.FreeNicoVideoDownload }, { ID.FreeCoubDownload }, { ID.FreeAudioEditor }, { ID.FreeGIFMaker }, { ID.FreeYTVDownloader }, { ID.FreeYouTubeToMP3Converter }, { ID.HuluDownload }, { ID.YouTubeMovieDownload } };
				foreach (ID id in knownIds) {
					if (id.ToString().ToLower().CompareTo(arg) == 0) {
						ids.Add(id);
						break;
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Fixed answers: integration is always reported as supported and never as disabled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] internal static bool IsSupported() { return true; }
		[MethodImpl(MethodImplOptions.NoInlining)] internal static bool IsDisabled() { return false; }
		[MethodImpl(MethodImplOptions.NoInlining)] internal static object GetProgramHandler(ID programId) { return CreateProgramHandler(programId); }
		/// <summary>
		/// string.Concat turns a null part into an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] internal static object ConcatObjects(object first, object second) { return string.Concat(first, second); }
		/// <summary>
		/// The logger and message are cast back, so a non-ILogWriter logger or a non-string message
		/// throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] internal static void LogError(object logger, object message) { ((ILogWriter)logger).Error((string)message); }
		[MethodImpl(MethodImplOptions.NoInlining)] internal static object GetExceptionMessage(object ex) { return ((Exception)ex).Message; }
		/// <summary>
		/// Both arguments must be strings or null, and a null part concatenates as empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] internal static object ConcatStrings(object first, object second) { return (string)first + (string)second; }
		/// <summary>
		/// Uninstalling through a handler means calling its Reset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] internal static void UninstallProgram(object handler) { ((IMediaQuery)handler).Reset(); }
	}
}
