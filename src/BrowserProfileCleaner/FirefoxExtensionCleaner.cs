/*
 * Removes one named extension folder and one named file from each Firefox profile folder, logging
 * each step. Reset finds the Firefox extensions directory and treats each immediate subdirectory
 * as a profile. In each one it deletes a nested extension directory, then asks
 * DirectoryCopier.PruneFiles to remove a file, with this instance as the collector that logs what
 * was removed. All logging goes through the static LogWriter, which the static constructor sets
 * and SetLogWriter can replace. The small static helpers wrap single framework or library calls,
 * casting their object arguments to the expected types.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
namespace BrowserProfileCleaner
{
using AlnoZa;
using AlnoZa.Utils;
using System.Runtime.CompilerServices;

    internal partial class FirefoxExtensionCleaner : Host.QueryContracts.IMediaQuery, FileCopyTools.DirectoryCopier.IFileCopyReporter, FileCopyTools.DirectoryCopier.IFileNameCollector
    {
        /// <summary>
        /// Shared by every instance and by the static helpers, so a writer passed to SetLogWriter
        /// on any instance changes logging for all of them.
        /// </summary>
        protected static object LogWriter;
        /// <summary>
        /// Runs the startup guard before taking the logger, so the guard is initialized before
        /// LogWriter first holds a value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        static FirefoxExtensionCleaner()
        {
            EnsureInitialized();
            LogWriter = BrowserIntegration.ContextMenuInstaller.Logger;
        }

        # region IMediaQuery implementation
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public IList<Object> Query(
            String path,
            Boolean firstFlag,
            Boolean secondFlag,
            String filter)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public void Reset()
        {
            if (CanTrace(LogWriter))
            {
                LogTrace(LogWriter, Localization.StringTable.GetString(10016));
            }

            // The DirectoryInfo constructor throws ArgumentNullException if the browser wrapper
            // returns a null path, and nothing here catches it.
            DirectoryInfo extensionsDir = new DirectoryInfo((String)GetExtensionsDirectory(GetFirefoxBrowser(AlnoZa.Utils.BrowserType.Firefox)));
            // Only immediate subdirectories are listed, each taken as one profile; GetDirectories
            // throws if the extensions directory does not exist.
            DirectoryInfo[] profileDirs = (DirectoryInfo[])GetSubDirectories(extensionsDir);

            if (profileDirs != null)
            {
                foreach (DirectoryInfo profileDir in profileDirs)
                {
                    // The same name is used for two path levels, so a profile at C:\P\abc with
                    // name N gives C:\P\abc\N\N; only the inner folder is deleted and C:\P\abc\N
                    // stays.
                    String extensionName = Localization.StringTable.GetString(10052);
                    String extensionRoot = (String)CombinePath(GetFullName(profileDir), extensionName);
                    String extensionDir = (String)CombinePath(extensionRoot, extensionName);

                    if (DirectoryExists(extensionDir))
                    {
                        try
                        {
                            // The recursive flag removes the folder with its contents; without it
                            // a non-empty folder would throw IOException.
                            DeleteDirectory(extensionDir, true);
                            if (CanInfo(LogWriter))
                            {
                                LogInfo(LogWriter, ConcatStrings(Localization.StringTable.GetString(10092), extensionDir));
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // The catch covers only the delete and its log line, so a failure in
                            // one profile is logged and the loop moves on to pruning and the next
                            // profile.
                            if (CanError(LogWriter))
                            {
                                WriteError(LogWriter, ConcatMessage(Localization.StringTable.GetString(10190), extensionDir, Localization.StringTable.GetString(10230), ex.ToString()));
                            }
                        }
                    }

                    // Path.Combine with an empty second part returns the first path unchanged, so
                    // profilePath is just the profile's full name.
                    String subPath = "";
                    String fileName = Localization.StringTable.GetString(10254);
                    String profilePath = (String)CombinePath(GetFullName(profileDir), subPath);
                    // The result is ignored. Passing this as the collector logs the deleted file
                    // through Add on this instance.
                    PruneFiles(profilePath, fileName, this);
                }
            }

            if (CanTrace(LogWriter))
            {
                LogTrace(LogWriter, Localization.StringTable.GetString(10280));
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public void SetLogWriter(
            ILogWriter logWriter)
        {
            // Replaces the static field, not a per-instance one, so the change reaches every
            // caller of the Can and Log helpers.
            LogWriter = logWriter;
        }
        # endregion

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public void ReportCopied(
            String fileName,
            Int64 size)
        {
            // Only the file name is logged; the size argument is not used.
            if (CanInfo(LogWriter))
            {
                LogInfo(LogWriter, ConcatStrings(Localization.StringTable.GetString(10332), fileName));
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public void Add(
            String path)
        {
            // PruneFiles calls this as the collector, so each path it removes is logged here at
            // info level.
            if (CanInfo(LogWriter))
            {
                LogInfo(LogWriter, ConcatStrings(Localization.StringTable.GetString(10388), path));
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public FirefoxExtensionCleaner()
        {
            // Runs the startup guard again before CompleteConstruction receives the new instance.
            EnsureInitialized();
            CompleteConstruction(this);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static void EnsureInitialized()
        {
            Diagnostics.StartupGuard.Initialize();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static bool CanTrace(object logWriter)
        {
            // The object is cast to ILogWriter, so a writer of any other type throws
            // InvalidCastException here.
            return ((ILogWriter)logWriter).IsTraceEnabled;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static void LogTrace(object logWriter, object message)
        {
            ((ILogWriter)logWriter).Trace((String)message);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object GetFirefoxBrowser(AlnoZa.Utils.BrowserType browserType)
        {
            return ToolbarHelper.GetBrowser(browserType);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object GetExtensionsDirectory(object browser)
        {
            return ((IBrowserWrapper)browser).GetExtensionsDir();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object GetSubDirectories(object directory)
        {
            return ((DirectoryInfo)directory).GetDirectories();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object GetFullName(object info)
        {
            return ((FileSystemInfo)info).FullName;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object CombinePath(object first, object second)
        {
            // If the second part is a rooted path, Path.Combine returns it alone and drops the
            // first.
            return Path.Combine((String)first, (String)second);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static bool DirectoryExists(object path)
        {
            // Directory.Exists returns false instead of throwing for a null or invalid path, or
            // when access is denied.
            return Directory.Exists((String)path);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static void DeleteDirectory(object path, bool recursive)
        {
            // With recursive false, a directory that still has files or subfolders makes this
            // throw IOException.
            Directory.Delete((String)path, recursive);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static bool CanInfo(object logWriter)
        {
            // Checked before each info message so the string lookup and concatenation are skipped
            // when info logging is off.
            return ((ILogWriter)logWriter).IsInfoEnabled;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object ConcatStrings(object first, object second)
        {
            // C# string concatenation treats a null part as empty, so a null name still yields the
            // prefix alone.
            return ((String)first + (String)second);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static void LogInfo(object logWriter, object message)
        {
            ((ILogWriter)logWriter).Info((String)message);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static bool CanError(object logWriter)
        {
            // Like CanTrace and CanInfo, this reads a level flag from the shared writer through
            // the same cast.
            return ((ILogWriter)logWriter).IsErrorEnabled;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static object ConcatMessage(object first, object second, object third, object fourth)
        {
            // Joins message, path, separator text and exception details in that order; any null
            // part adds nothing.
            return ((String)first + (String)second + (String)third + (String)fourth);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static void WriteError(object logWriter, object message)
        {
            ((AlnoZa.Utils.ILogWriter)logWriter).Error((String)message);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static bool PruneFiles(object directory, object fileName, object collector)
        {
            // Thin wrapper over DirectoryCopier.PruneFiles. The collector is told of the deleted
            // file, which this class provides through IFileNameCollector.
            return FileCopyTools.DirectoryCopier.PruneFiles(directory, fileName, collector);
        }
    }
}
