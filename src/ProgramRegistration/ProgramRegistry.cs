/*
 * Builds a fixed list of program IDs and reads the value names and values of the local machine's
 * App Paths key into a dictionary keyed by lowercase name, all once in the static constructor,
 * then prepares a per-user data directory. SaveProgramConfig looks a name up in that dictionary,
 * writes a small file holding the program's path into the data directory, and records that file
 * under a current-user registry key named after the program. UnregisterProgram removes that key
 * and file, logging failures instead of throwing. The internal helpers cast their object arguments
 * to concrete types and make a single framework call each.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using AlnoZa.Utils;
using Microsoft.Win32;

using BrowserIntegration;

namespace ProgramRegistration
{
	internal sealed partial class ProgramRegistry
	{
		/// <summary>
		/// Assigned from ContextMenuInstaller.Logger; LogError casts it to ILogWriter, so it must
		/// implement that interface.
		/// </summary>
		private static object logger;
		
		private static List<AlnoZa.Utils.Programs.ID> programIds;
		
		/// <summary>
		/// Keys are lowercased App Paths value names. SaveProgramConfig looks them up
		/// case-sensitively, so callers must pass lowercase names, as GetProgramNames produces.
		/// </summary>
		private static IDictionary<string, string> programPaths;
		
		private static object valueNames;
		
		/// <summary>
		/// Set before the App Paths key is checked, so it is true even when that key is missing and
		/// programPaths stays empty.
		/// </summary>
		private static bool initialized;
		
		/// <summary>
		/// Base path under HKEY_CURRENT_USER for the per-program subkeys that SaveProgramConfig
		/// creates and UnregisterProgram deletes.
		/// </summary>
		private static readonly object registryKeyPath;
		
		public static bool IsInitialized()
		{
			return initialized;
		}
		
		public ProgramRegistry()
		{
			CompleteConstruction(this);
		}
		
		/// <summary>
		/// Sets the fields in order: the ID list, the base key path and logger, then the
		/// dictionary, filling it only if the App Paths key opens.
		/// </summary>
		static ProgramRegistry()
		{
			List<AlnoZa.Utils.Programs.ID> ids = new List<AlnoZa.Utils.Programs.ID>();
			ids.Add(AlnoZa.Utils.Programs.ID.FreeYTVDownloader);
			ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToDVDConverter);
			ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToiPhoneConverter);
			ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToiPodConverter);
			ids.Add(AlnoZa.Utils.Programs.ID.FreeYouTubeToMP3Converter);
			programIds = ids;
			
			registryKeyPath = Localization.StringTable.GetString(10650);
			logger = ContextMenuInstaller.Logger;
			
			// Opened read-only; a null result means the key does not exist.
			Microsoft.Win32.RegistryKey appPathsKey = ((Microsoft.Win32.RegistryKey)OpenRegistrySubKey(Microsoft.Win32.Registry.LocalMachine, AlnoZa.Utils.Programs.APP_PATHS_REG_KEY, false));
			
			initialized = true;
			// Created before the null check, so ContainsKey in SaveProgramConfig never runs on a
			// null dictionary.
			programPaths = new Dictionary<string, string>();
			
			// With no App Paths key the data directory is not prepared here, and every
			// SaveProgramConfig call will throw KeyNotFoundException.
			if(appPathsKey == null)
			{
				return;
			}
			
			valueNames = GetRegistryValueNames(appPathsKey);
			string[] names = (string[])valueNames;
			for(int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				// Dictionary.Add throws if two value names lower to the same key, which would fail
				// the whole static constructor.
				programPaths.Add((string)ToLowerCase(name), GetRegistryValue(appPathsKey, name)
				              .ToString());
			}
			CloseRegistryKey(appPathsKey);
			
			PrepareDataDirectory();
		}
		
		public void SaveProgramConfig(string programName)
		{
			if(!programPaths.ContainsKey(programName))
			{
				LogError(logger, ConcatStrings(Localization.StringTable.GetString(10742), programName));
				throw new KeyNotFoundException((string)ConcatStrings(Localization.StringTable.GetString(10798), programName));
			}
			
			StringBuilder filePath = new StringBuilder();
			AppendFormattedText(filePath, Localization.StringTable.GetString(10854), GetDataDirectory(), programName);
			
			// FileMode.Create overwrites any earlier file for the same program.
			FileStream stream = (FileStream)OpenFileStream(filePath.ToString(), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			StreamWriter writer = new StreamWriter(stream);
			
			string template = Localization.StringTable.GetString(10880);
			// The program path has one substring replaced before it is inserted into the
			// template's single placeholder.
			WriteText(writer, FormatText(template, ReplaceText(programPaths[programName], Localization.StringTable.GetString(11238), Localization.StringTable.GetString(11244))));
			
			// Closing the writer also closes the underlying FileStream.
			CloseWriter(writer);
			
			Microsoft.Win32.RegistryKey key;
			try
			{
				object parentKey = CreateRegistrySubKey(Registry.CurrentUser, registryKeyPath);
				// A name that ParseProgramId or the key creation rejects lands in the catch below.
				key = ((Microsoft.Win32.RegistryKey)CreateRegistrySubKey(parentKey, GetProgramDisplayName(ParseProgramId(programName))));
				CloseRegistryKey(parentKey);
				
			} catch {
				LogError(logger, ConcatStrings(Localization.StringTable.GetString(11252), programName));
				// By this point the config file is already written, so it stays on disk without a
				// registry entry.
				return ;
			}
			
			try
			{
				SetRegistryValue(key, Localization.StringTable.GetString(11310), 243, RegistryValueKind.DWord);
				// A null value name sets the key's default value, here the config file's path.
				SetRegistryString(key, null, filePath.ToString());
			} catch 
			{
				LogError(ContextMenuInstaller.Logger, Localization.StringTable.GetString(11330));
			}
			
			// Runs even when setting the values failed, so the key handle is always released.
			CloseRegistryKey(key);
		}
		
		/// <summary>
		/// The key deletion and the file deletion are independent: the file is still deleted when
		/// the key deletion fails.
		/// </summary>
		public void UnregisterProgram(string programName)
		{
			try
			{
				string displayName = (string)GetProgramDisplayName(ParseProgramId(programName));
				string keyPath = (string)ConcatKeyPath(registryKeyPath, Localization.StringTable.GetString(11370), displayName);
				// DeleteSubKey throws when the subkey is absent; that case is only logged.
				DeleteRegistrySubKey(Registry.CurrentUser, keyPath);
			} catch (Exception e)
			{
				LogError(logger, FormatMessage(Localization.StringTable.GetString(11376), programName, GetExceptionMessage(e)));
			}
			
			try
			{
				// The path comes from a different format string than the one in SaveProgramConfig,
				// so the file is found only if both produce the same path. Errors are swallowed.
				DeleteFile(FormatMessage(Localization.StringTable.GetString(11446), GetDataDirectory(), programName));
			} catch (Exception)
			{
				
			}
		}
		
		/// <summary>
		/// Built from the fixed ID list, not from App Paths, so a returned name may still be
		/// missing from programPaths and make SaveProgramConfig throw.
		/// </summary>
		public static IList<string> GetProgramNames()
		{
			IList<string> names = new List<string>();
			foreach(AlnoZa.Utils.Programs.ID id in programIds)
			{
				names.Add(id.ToString().ToLower());
			}
			
			return names;
		}
		
		/// <summary>
		/// Errors are logged rather than rethrown, so a failure here does not abort the static
		/// constructor.
		/// </summary>
		private static void CreateDataDirectory()
		{
			try
			{
				CreateDirectoryPath(GetDataDirectory());
			} catch 
			{
				LogError(logger, Localization.StringTable.GetString(11472));
			}
		}

		/// <summary>
		/// Each helper assumes its arguments have the cast types; any other type raises
		/// InvalidCastException.
		/// </summary>
		internal static object OpenRegistrySubKey(object key, object name, bool writable)
		{
			return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name, writable);
		}

		internal static object GetRegistryValueNames(object key)
		{
			return ((Microsoft.Win32.RegistryKey)key).GetValueNames();
		}

		internal static object ToLowerCase(object text)
		{
			return ((string)text).ToLower();
		}

		internal static object GetRegistryValue(object key, object name)
		{
			return ((Microsoft.Win32.RegistryKey)key).GetValue((string)name);
		}

		internal static void PrepareDataDirectory()
		{
			CreateDataDirectory();
		}

		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		internal static void LogError(object log, object message)
		{
			((AlnoZa.Utils.ILogWriter)log).Error((string)message);
		}

		internal static object GetDataDirectory()
		{
			return FileUtils.GetBrareniaFolder(FileUtils.BrareniaFolderType.RoamingIEHelpers);
		}

		internal static object AppendFormattedText(object builder, object format, object first, object second)
		{
			return ((System.Text.StringBuilder)builder).AppendFormat((string)format, first, second);
		}

		internal static object OpenFileStream(object path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
		{
			return System.IO.File.Open((string)path, mode, access, share);
		}

		internal static object ReplaceText(object text, object oldValue, object newValue)
		{
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}

		internal static object FormatText(object format, object arg)
		{
			// The template receives exactly one argument, so it may reference only index {0}.
			return string.Format((string)format, arg);
		}

		internal static void WriteText(object writer, object text)
		{
			((System.IO.TextWriter)writer).Write((string)text);
		}

		internal static void CloseWriter(object writer)
		{
			((System.IO.TextWriter)writer).Close();
		}

		internal static object CreateRegistrySubKey(object key, object name)
		{
			return ((Microsoft.Win32.RegistryKey)key).CreateSubKey((string)name);
		}

		internal static AlnoZa.Utils.Programs.ID ParseProgramId(object name)
		{
			return AlnoZa.Utils.Programs.GetProgramID((string)name);
		}

		internal static object GetProgramDisplayName(AlnoZa.Utils.Programs.ID id)
		{
			return AlnoZa.Utils.Programs.GetHumanName(id);
		}

		internal static void SetRegistryValue(object key, object name, object value, Microsoft.Win32.RegistryValueKind kind)
		{
			((Microsoft.Win32.RegistryKey)key).SetValue((string)name, value, kind);
		}

		internal static void SetRegistryString(object key, object name, object value)
		{
			((Microsoft.Win32.RegistryKey)key).SetValue((string)name, value);
		}

		internal static void CloseRegistryKey(object key)
		{
			((Microsoft.Win32.RegistryKey)key).Close();
		}

		internal static object ConcatKeyPath(object first, object second, object third)
		{
			// No separator is inserted, so any path separator must be part of the middle string.
			return string.Concat((string)first, (string)second, (string)third);
		}

		internal static void DeleteRegistrySubKey(object key, object name)
		{
			((Microsoft.Win32.RegistryKey)key).DeleteSubKey((string)name);
		}

		internal static object GetExceptionMessage(object exception)
		{
			return ((System.Exception)exception).Message;
		}

		internal static object FormatMessage(object format, object first, object second)
		{
			return string.Format((string)format, first, second);
		}

		internal static void DeleteFile(object path)
		{
			System.IO.File.Delete((string)path);
		}

		internal static object CreateDirectoryPath(object path)
		{
			// Creates every missing parent directory and succeeds when the directory already
			// exists.
			return System.IO.Directory.CreateDirectory((string)path);
		}
	}
}
