/*
 * Loads a native logging library at run time and forwards level queries and log writes to its
 * exported functions. Initialize searches three folders for the library, loads it and binds six
 * function slots, and it marks the controller enabled only after every bind succeeds. Each public
 * call takes one shared lock and checks the enabled flag. While the flag is clear, a call returns
 * a neutral value such as Off or false and does not touch native code. Shutdown frees the library
 * and clears the flag, and a later Initialize repeats the whole search.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using AlnoZa.Utils;
using AlnoZa.LoggerBridge;
using NativeInterop;
using NativeBinding;

namespace LogLevelBridge
{
    internal class LoggerLevelController
    {
        public LoggerLevelController()
        {
            m_pLibHandle = IntPtr.Zero;
            m_bEnabled = false;
            m_strDllName = null;

            // Each slot holds only an export name here; it has no callable function until Load
            // binds it to the library handle, and Unload resets it again.
            m_pfGetLogLevel = new ManagedSlot<LevelGetter>("GetLogLevel");
            m_pfIsLevelEnabled = new ManagedSlot<LevelEnabledCheck>("CheckLogLevel");
            m_pfIsStatusEnabled = new ManagedSlot<StatusQuery>("IsTraceEnabled");
            m_pfIsFlagSet = new ManagedSlot<FlagQuery>("IsDebugEnabled");
            m_pfRelease = new ManagedSlot<ReleaseAction>("CheckLogLevel");
            m_pfLog = new ManagedSlot<WriteLogAction>("WriteMessageForHost");
        }

        public LoggerLevel GetLogLevel()
        {
            lock(m_cCritSection)
            {
                // While disabled, no slot is bound, so this guard must come before Get; the lock
                // stays held through the native call that follows.
                if (IsActiveLocked() != true)
                {
                    return LoggerLevel.Off;
                }

                LevelGetter pfunc = m_pfGetLogLevel.Get();

                // The native integer goes through ConvertLogLevel, so an unexpected code comes
                // back as Off rather than raising an error.
                return ConvertLogLevel(pfunc());
            }
        }

        public bool IsLevelEnabled(LoggerLevel ll)
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() != true)
                {
                    return false;
                }

                LevelEnabledCheck pfunc = m_pfIsLevelEnabled.Get();

                // The managed level is passed as its raw enum integer, with no mapping like the
                // one ConvertLogLevel applies to returned levels.
                return pfunc((int)ll);
            }
        }

        public bool IsStatusEnabled()
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() != true)
                {
                    return false;
                }

                StatusQuery pfunc = m_pfIsStatusEnabled.Get();

                return pfunc();
            }
        }

        public bool IsFlagSet()
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() != true)
                {
                    return false;
                }

                FlagQuery pfunc = m_pfIsFlagSet.Get();

                return pfunc();
            }
        }

        public void ReleaseHandle()
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() != true)
                {
                    return;
                }

                ReleaseAction pfunc = m_pfRelease.Get();

                pfunc();
            }
        }

        /// <summary>
        /// The WriteLogAction delegate marshals module and message as UTF-16 string pointers; if
        /// the controller is disabled, the message is dropped without any error.
        /// </summary>
        public void WriteLog(LoggerLevel ll, String module, String message, ulong tag)
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() != true)
                {
                    return;
                }

                WriteLogAction pfunc = m_pfLog.Get();

                pfunc((int)ll, module, message, tag);
            }
        }

        /// <summary>
        /// Monitor locks are re-entrant, so the other methods can call this while they already hold
        /// m_cCritSection without deadlocking.
        /// </summary>
        public bool IsActiveLocked()
        {
            bool bResult = false;

            lock(m_cCritSection)
            {
                bResult = m_bEnabled;
            }

            return bResult;
        }

        /// <summary>
        /// A second call on an enabled controller returns at once. LocateLibrary must run first
        /// because it sets the path that CheckLibraryExists and Load read. If no candidate file
        /// exists, the path stays null, File.Exists returns false, and the not-found exception with
        /// code 100 is thrown before any load.
        /// </summary>
        public void Initialize()
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() == true)
                {
                    return;
                }

                LocateLibrary();
                CheckLibraryExists();

                try
                {
                    Load();
                }
                catch (LoggerBridgeException)
                {
                    Unload();
                    throw;
                }
                catch (Exception exc)
                {
                    Unload();
                    throw new LoggerBridgeException(0, 10, "CLoggerBridge::Enable : " + exc.Message);
                }

                lock(m_cCritSection)
                {
                    // Set only after every Bind succeeded, so no caller can see the flag set while
                    // a slot is still unbound.
                    m_bEnabled = true;
                }
            }
        }

        public void Shutdown()
        {
            lock(m_cCritSection)
            {
                if (IsActiveLocked() != true)
                {
                    return;
                }

                // The library is freed before the flag is cleared. Every call holds the lock through
                // its check and its native call, so none is in the library while it is freed.
                Unload();

                lock(m_cCritSection)
                {
                    m_bEnabled = false;
                }
            }
        }

        /// <summary>
        /// Relies on m_strDllName having been set by LocateLibrary during Initialize.
        /// </summary>
        private void Load()
        {
            uint dwError = 0;
            String strPath = GetLibraryPath();

            m_pLibHandle = InteropHelper.LoadLibraryInternal(strPath);

            if (m_pLibHandle == IntPtr.Zero)
            {
                // The error code is read straight after the failed load and travels in the
                // exception together with code 101.
                dwError = (uint)Marshal.GetLastWin32Error();
                Unload();
                throw new LoggerBridgeException(dwError, 101, "CLoggerBridge::Load : Unable to load '" + strPath + "'");
            }

            // Any Bind that throws leaves the later slots unbound; Initialize then resets all of
            // them through Unload.
            m_pfGetLogLevel.Bind(m_pLibHandle);
            m_pfIsLevelEnabled.Bind(m_pLibHandle);
            m_pfIsStatusEnabled.Bind(m_pLibHandle);
            m_pfIsFlagSet.Bind(m_pLibHandle);
            m_pfRelease.Bind(m_pLibHandle);
            m_pfLog.Bind(m_pLibHandle);
        }

        /// <summary>
        /// With a zero handle it skips the free and only clears the path and the slots, so it also
        /// tidies up after a Load that failed partway.
        /// </summary>
        private void Unload()
        {
            if (m_pLibHandle != IntPtr.Zero)
            {
                InteropHelper.FreeLibraryInternal(m_pLibHandle);
                m_pLibHandle = IntPtr.Zero;
            }

            m_strDllName = null;

            m_pfGetLogLevel.Reset();
            m_pfIsLevelEnabled.Reset();
            m_pfIsStatusEnabled.Reset();
            m_pfIsFlagSet.Reset();
            m_pfRelease.Reset();
            m_pfLog.Reset();

            return;
        }

        /// <summary>
        /// Example: a native 6 gives Info. Codes 2 and 5, and any value outside 0 to 8, fall to the
        /// default and read as Off.
        /// </summary>
        private LoggerLevel ConvertLogLevel(int logLevel)
        {
            switch (logLevel)
            {
                case 0:
                    return LoggerLevel.Off;
                case 1:
                    return LoggerLevel.Fatal;
                case 3:
                    return LoggerLevel.Error;
                case 4:
                    return LoggerLevel.Warning;
                case 6:
                    return LoggerLevel.Info;
                case 7:
                    return LoggerLevel.Debug;
                case 8:
                    return LoggerLevel.Trace;
                default:
                    return LoggerLevel.Off;
            }
        }

        private String GetDllName()
        {
            return @"AlnoZa\Log\LORVETOLogHost.dll";
        }

        private String GetLocalFilePath()
        {
            // Combines the relative library name with the folder of the running assembly;
            // LocateLibrary tries this candidate last.
            String strDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(strDir, GetDllName());
        }

        private String GetFilePath()
        {
            String strPath = null;

            try
            {
                // If building this path throws, the method returns null, which LocateLibrary
                // treats the same as a missing file.
                String strFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                String strCompany = Path.Combine(strFolder, Programs.CompanyName);
                strCompany = Path.Combine(strCompany, "Common");
                strPath = Path.Combine(strCompany, GetDllName());
            }
            catch (Exception)
            {
                return null;
            }

            return strPath;
        }

        /// <summary>
        /// Tries three folders in order and keeps the first one where the file exists. If none
        /// does, m_strDllName keeps its earlier value, which is null after construction or Unload.
        /// </summary>
        private void LocateLibrary()
        {
            String strPath = null;

            strPath = Path.Combine(FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonLib), GetDllName());

            if (String.IsNullOrEmpty(strPath) != true && File.Exists(strPath) == true)
            {
                m_strDllName = strPath;
                return;
            }

            strPath = GetFilePath();

            if (String.IsNullOrEmpty(strPath) != true && File.Exists(strPath) == true)
            {
                m_strDllName = strPath;
                return;
            }

            strPath = GetLocalFilePath();

            if (String.IsNullOrEmpty(strPath) != true && File.Exists(strPath) == true)
            {
                m_strDllName = strPath;
            }
        }

        private String GetLibraryPath()
        {
            return m_strDllName;
        }

        private void CheckLibraryExists()
        {
            String strFileName = GetLibraryPath();

            // A null path from a failed search also reaches this throw, so the message then shows
            // an empty file name.
            if (File.Exists(strFileName) != true)
            {
                throw new LoggerBridgeException(0, 100, "CLoggerBridge::Load : File '" + strFileName + "' not found");
            }
        }

        private delegate int LevelGetter();
        private delegate bool LevelEnabledCheck(int logLevel);
        private delegate bool StatusQuery();
        private delegate bool FlagQuery();
        private delegate void ReleaseAction();
        private delegate void WriteLogAction(int logLevel, [MarshalAs(UnmanagedType.LPWStr)] String module, [MarshalAs(UnmanagedType.LPWStr)] String message, ulong tag);

        private object m_cCritSection = new object();
        private IntPtr m_pLibHandle;
        private bool m_bEnabled;
        private String m_strDllName;
        private ManagedSlot<LevelGetter> m_pfGetLogLevel;
        private ManagedSlot<LevelEnabledCheck> m_pfIsLevelEnabled;
        private ManagedSlot<StatusQuery> m_pfIsStatusEnabled;
        private ManagedSlot<FlagQuery> m_pfIsFlagSet;
        private ManagedSlot<ReleaseAction> m_pfRelease;
        private ManagedSlot<WriteLogAction> m_pfLog;
    }
}
