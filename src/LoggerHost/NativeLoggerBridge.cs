/*
 * Loads a native logging library at run time and forwards level queries, state queries, shutdown
 * and log writes to six functions bound from it. Initialize finds the library file in one of three
 * candidate folders and checks that it exists. It then loads the library, binds each
 * NativeDelegate wrapper to the module handle, and only then sets isInitialized. Deinitialize
 * frees the module, resets the wrappers and clears the flag. Every public call takes syncRoot and
 * returns Off, false or nothing when not initialized, so callers may use the bridge before
 * Initialize or after Deinitialize. The small static helpers each wrap one library call or cast.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using DelegateBinding;
using NativeInterop;
using Localization;
using AlnoZa.Utils;
using AlnoZa.LoggerBridge;

namespace LoggerHost
{			
	internal class NativeLoggerBridge
	{
    #region Fields

    /// <summary>
    /// Guards the isInitialized flag, and is held through loading, unloading and every native call,
    /// so the library is never freed while a call is in it.
    /// </summary>
    private readonly object syncRoot;
    /// <summary>
    /// Zero means no library is loaded; LoadModule sets it, and Unload frees it and sets it back to
    /// zero.
    /// </summary>
    private IntPtr moduleHandle;
    /// <summary>
    /// Set only after LoadModule has bound every wrapper, and cleared only after Unload; each
    /// public call checks it through IsEnabled.
    /// </summary>
    private bool isInitialized;
    /// <summary>
    /// Held as object and read through GetModulePath; it is null until ResolveModulePath finds an
    /// existing file, and Unload sets it back to null, so each later Initialize resolves the path
    /// anew.
    /// </summary>
    private object modulePath;
    /// <summary>
    /// Each wrapper stays unbound until LoadModule calls Bind with the module handle, and Unload
    /// resets it.
    /// </summary>
    private NativeDelegate<LevelGetterDelegate> levelGetter;
    private NativeDelegate<LevelEnabledDelegate> levelChecker;
    private NativeDelegate<OpenQueryDelegate> openQuery;
    private NativeDelegate<ActiveQueryDelegate> activeQuery;
    private NativeDelegate<ShutdownDelegate> shutdownAction;
    private NativeDelegate<LogWriteDelegate> logWriter;

    #endregion

    #region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
    public NativeLoggerBridge()
    {
      // Runs before any field is assigned, so the startup guard is initialized before the wrappers
      // are created.
      PrepareRuntime();

      this.syncRoot = new object();
      this.moduleHandle = new IntPtr(0);      
      this.isInitialized = false;      
      this.modulePath = null;    
      
			// The wrappers are created from StringTable entries here but bound to no module yet;
			// binding waits for LoadModule.
			this.levelGetter = new NativeDelegate<LevelGetterDelegate>(StringTable.GetString(23292));
			this.levelChecker = new NativeDelegate<LevelEnabledDelegate>(StringTable.GetString(23324));
			this.openQuery = new NativeDelegate<OpenQueryDelegate>(StringTable.GetString(23368));			
			this.activeQuery = new NativeDelegate<ActiveQueryDelegate>(StringTable.GetString(23402));
			this.shutdownAction = new NativeDelegate<ShutdownDelegate>(StringTable.GetString(23426));			
      this.logWriter = new NativeDelegate<LogWriteDelegate>(StringTable.GetString(23450));     
		}
		
		#endregion

    #region Methods
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    public LoggerLevel GetLogLevel()
    {
      // The lock stays held through the native call, so Deinitialize on another thread cannot free
      // the library while the call is in it.
      lock (this.syncRoot)
      {
	      if (!IsEnabled())
	      {
	        return LoggerLevel.Off;
	      }
      
				LevelGetterDelegate getter = this.levelGetter.GetDelegate();
	      // The native integer goes through ConvertLogLevel, so a value with no mapping, such as 2
	      // or 5, reads as Off.
	      return ConvertLogLevel(InvokeGetLevel(getter));
      }
    }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsLevelEnabled(LoggerLevel nLogLevel)
    {
      lock (this.syncRoot)
      {
	      if (!IsEnabled())
	      {
	        return false;
	      }
      
				LevelEnabledDelegate checker = this.levelChecker.GetDelegate();
	      // The enum's numeric value is passed unchanged, with no mapping like the one
	      // ConvertLogLevel applies to results coming back.
	      return InvokeIsLevelEnabled(checker, ((Int32)nLogLevel));
      }
    }
    
		[MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsOpen()
    {
      lock (this.syncRoot)
      {
	      if (!IsEnabled())
	      {
	        return false;
	      }
      
				OpenQueryDelegate query = this.openQuery.GetDelegate();
	      return InvokeIsOpen(query);
      }
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsActive()
    {
      lock (this.syncRoot)
      {
	      if (!IsEnabled())
	      {
	        return false;
	      }
      
				ActiveQueryDelegate query = this.activeQuery.GetDelegate();
	      return InvokeIsActive(query);
      }
    }
    
		[MethodImpl(MethodImplOptions.NoInlining)]
    public void Shutdown()
    {
      lock (this.syncRoot)
      {
				if (!IsEnabled())
	      {
	        return;
	      }
      
				// Only the native function is called; the library stays loaded and isInitialized
				// stays true, so Deinitialize is still needed to free it.
				ShutdownDelegate action = this.shutdownAction.GetDelegate();
	      InvokeShutdown(action);
      }
    }
    
		[MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteLog(LoggerLevel logLevel, string moduleName, string logMessage, UInt64 tag)
    {
      lock (this.syncRoot)
      {
				if (!IsEnabled())
	      {
	        return;
	      }
      
				LogWriteDelegate writer = this.logWriter.GetDelegate();
	      // Calls the delegate directly; both strings are marshaled as UTF-16 per
	      // LogWriteDelegate, and a null string arrives as a null pointer.
	      writer(((Int32)logLevel), moduleName, logMessage, tag);
      }
    }
    
		[MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsEnabled()
    {
		  bool enabled = false;
		  Object lockObject = this.syncRoot;
			  
			// Monitor is reentrant, so this works both on its own and from a method that already
			// holds syncRoot, as every public method here does.
			EnterLock(lockObject);
				
			try
			{
			  enabled = this.isInitialized;
			}
			finally
			{
				ExitLock(lockObject);
			}
				
			return enabled;
    }     

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize()
    {
      lock (this.syncRoot)
      {
				// A second Initialize after success returns at once; the module is loaded only
				// once until Deinitialize.
				if (IsEnabled())
				{
					return;
				}

				// Resolving and then validating must come first, because LoadModule reads the path
				// through GetModulePath.
				ResolveModulePath();
				ValidateModulePath();
		    
				// Any failure while loading or binding runs Unload, so a failed Initialize leaves
				// a zero handle and reset wrappers. A bridge exception is thrown again as it is,
				// and any other exception is wrapped with code 10 and its message appended.
				try
				{
					LoadModule();
				}
				catch (LoggerBridgeException bridgeException)
				{
					Unload();
					throw bridgeException;
				}
				catch (Exception exception)
				{
					Unload();
					throw new LoggerBridgeException(0, 10, (String)(ConcatStrings(StringTable.GetString(23484), GetExceptionMessage(exception))));				
				}

			  // The flag is set only after every bind has succeeded, so a throw above leaves the
			  // bridge disabled.
			  Object lockObject = this.syncRoot;
		  
				EnterLock(lockObject);
		  
				try
				{
					this.isInitialized = true;
				}
				finally
				{
				  ExitLock(lockObject);
				}
      }
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Deinitialize()
    {
      lock (this.syncRoot)
      {
				if (!IsEnabled())
				{
					return;
				}

				// Other threads block on syncRoot until both the unload and the flag change
				// finish, so none can call into the freed module.
				Unload();
			
			  Object lockObject = this.syncRoot;
		  
				EnterLock(lockObject);

				try
				{
					this.isInitialized = false;	
				}
				finally
				{
				  ExitLock(lockObject);
				}
      }
    }
		
		#endregion
		
    #region  Methods for internal usage
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadModule()
    {
			uint lastError = 0;

			// Loads from the path chosen by ResolveModulePath; a zero handle means the load
			// failed.
			this.moduleHandle = NativeLibrary.LoadLibrary(GetModulePath());

      if (this.moduleHandle.ToInt64() == 0)
      {
				// The error code is read before Unload runs, so later calls cannot overwrite it;
				// it becomes the exception's first value, alongside code 101.
				lastError = (UInt32)(GetLastWin32Error());

				Unload();

				throw new LoggerBridgeException((UInt64)lastError, 101,
				                                (String)(ConcatThreeStrings(StringTable.GetString(23552),
				                                                            GetModulePath(),
				                                                            StringTable.GetString(23566))));
      }

			// Every wrapper is bound to the same handle; if one throws, the catch in Initialize
			// unloads and resets them all.
			BindLevelGetter(this.levelGetter, this.moduleHandle);
			BindLevelChecker(this.levelChecker, this.moduleHandle);
			BindOpenQuery(this.openQuery, this.moduleHandle);
			BindActiveQuery(this.activeQuery, this.moduleHandle);
			BindShutdownAction(this.shutdownAction, this.moduleHandle);
			BindLogWriter(this.logWriter, this.moduleHandle);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Unload()
		{   
      // Also works with a zero handle: it then only clears the path and resets the wrappers, which
      // is why both LoadModule's failure path and Initialize's catch can call it.
      if (this.moduleHandle.ToInt64() != 0)
      {
        NativeLibrary.FreeLibrary(this.moduleHandle);
				this.moduleHandle = new IntPtr(0);
      }

			this.modulePath = null;      

			ReleaseLevelGetter(this.levelGetter);
			ReleaseLevelChecker(this.levelChecker);
			ReleaseOpenQuery(this.openQuery);
			ReleaseActiveQuery(this.activeQuery);
			ReleaseShutdownAction(this.shutdownAction);
			ReleaseLogWriter(this.logWriter);			
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    private LoggerLevel ConvertLogLevel(int nLogLevel)
    {
      // Native numbers 0, 1, 3, 4, 6, 7 and 8 map to Off through Trace; any other value, for
      // example 2, 5 or -1, falls to default and returns Off.
      switch(nLogLevel)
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

    [MethodImpl(MethodImplOptions.NoInlining)]
    private String GetLoggerModuleName()
    {
      return StringTable.GetString(23594);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetLocalModulePath()
		{		
			// Uses the folder that holds the executing assembly's file, so this candidate is the
			// library placed next to the assembly.
			String directory = (String)(GetDirectoryName(GetAssemblyLocation(GetExecutingAssembly())));
			return (String)(CombinePaths(directory, GetLoggerModuleName()));      
		}
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private String GetCommonModulePath()
    {
      String folder = null;
      String path = null;
      
      try
      {
        // The path is built as CommonProgramFiles, then Programs.CompanyName, then a StringTable
        // folder, then the module name. Any exception, such as Path.Combine rejecting a null or
        // invalid part, returns null so ResolveModulePath moves on.
        String commonFiles = (String)(GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
        
				folder = (String)(CombinePaths(commonFiles, Programs.CompanyName));
				folder = (String)(CombinePaths(folder, StringTable.GetString(23638)));
				path = (String)(CombinePaths(folder, GetLoggerModuleName()));
      }
      catch(Exception)
      {
        return null;
      }

			return path;
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    private void ResolveModulePath()
    {			
			String path = null;

			// Candidates are tried in order: the CommonLib folder from GetBrareniaFolderPath, then
			// the common program files folder, then the assembly's own folder; the first file that
			// exists wins.
			path = (String)(CombinePaths(GetBrareniaFolderPath(FileUtils.BrareniaFolderType.CommonLib), GetLoggerModuleName()));
			
			if (IsNullOrEmptyString(path) || !FileExists(path))
			{ 
		    path = GetCommonModulePath();
		    
				if (IsNullOrEmptyString(path) || !FileExists(path))
				{ 
			    path = GetLocalModulePath();

					if (IsNullOrEmptyString(path) || !FileExists(path))
					{
						// With no file found, the method returns without setting modulePath, and
						// ValidateModulePath then reports the failure.
						return;
					}
				}
			}
			
      this.modulePath = path;
    }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    private String GetModulePath()
    {
      return ((String)(this.modulePath));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ValidateModulePath()
    {
      String path = GetModulePath();
        
      // Throws a bridge exception with code 100 when the file is missing, including when path is
      // null, because File.Exists returns false for null.
      if (FileExists(path) == false)
      {
        throw new LoggerBridgeException(0, 100,
                                        (String)(ConcatThreeStrings(StringTable.GetString(23648),
                                                                    path,
                                                                    StringTable.GetString(23672))));	
      }
    }
		
		#endregion
		
    #region Support constructions
    
    /// <summary>
    /// These signatures must match the native functions; bool results use default delegate
    /// marshaling, which is a 4-byte Win32 BOOL.
    /// </summary>
    private delegate int   LevelGetterDelegate();
    
    private delegate bool  LevelEnabledDelegate(int logLevel);

    private delegate bool  OpenQueryDelegate();

    /// <summary>
    /// Both strings are passed as null-terminated UTF-16 pointers that are valid only for the
    /// duration of the call.
    /// </summary>
    private delegate void  LogWriteDelegate(Int32 logLevel,                         
                                            [MarshalAs(UnmanagedType.LPWStr)] String module,
                                            [MarshalAs(UnmanagedType.LPWStr)] String message,
                                            UInt64 tag);

    private delegate bool ActiveQueryDelegate();
    
    private delegate void ShutdownDelegate();

    #endregion
		
		#region Helpers
		
    [MethodImpl(MethodImplOptions.NoInlining)]
    static internal void PrepareRuntime()
    {
      Diagnostics.StartupGuard.Initialize();      
    }

		/// <summary>
		/// Each Invoke helper takes the delegate as object and casts it back to its delegate type;
		/// passing a different delegate type throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal int InvokeGetLevel(object getter)
    {
      return ((LevelGetterDelegate)(getter))();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal bool InvokeIsLevelEnabled(object checker, int logLevel)
    {
      return ((LevelEnabledDelegate)(checker))(logLevel);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal bool InvokeIsOpen(object query)
    {
      return ((OpenQueryDelegate)(query))();
    }
    
		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal bool InvokeIsActive(object query)
    {
      return ((ActiveQueryDelegate)(query))();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void InvokeShutdown(object action)
    {
      ((ShutdownDelegate)(action))();
    }

		/// <summary>
		/// EnterLock and ExitLock wrap Monitor directly, so calls must pair; ExitLock on a thread
		/// that does not hold the lock throws SynchronizationLockException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static internal void EnterLock(object obj)
		{
		  Monitor.Enter(obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static internal void ExitLock(object obj)
		{
		  Monitor.Exit(obj);
		}

    [MethodImpl(MethodImplOptions.NoInlining)]
    static internal object GetExceptionMessage(object exception)
    {
      return (((Exception)(exception)).Message);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal object ConcatStrings(object value1, object value2)
    {
      return (String.Concat((String)(value1), (String)(value2)));
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal int GetLastWin32Error()
    {
      // Returns the error code recorded on this thread by the last platform call that was made
      // with SetLastError.
      return Marshal.GetLastWin32Error();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    static internal object ConcatThreeStrings(object value1, object value2, object value3)
    {
      return (String.Concat((String)(value1), (String)(value2), (String)(value3)));
    }

		/// <summary>
		/// Each Bind and Release helper casts the object back to the wrapper's exact generic type,
		/// then either binds it to the module handle or resets it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void BindLevelGetter(object nativeDelegate, IntPtr value)
    {
      ((NativeDelegate<LevelGetterDelegate>)(nativeDelegate)).Bind(value);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void BindLevelChecker(object nativeDelegate, IntPtr value)
    {
      ((NativeDelegate<LevelEnabledDelegate>)(nativeDelegate)).Bind(value);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void BindOpenQuery(object nativeDelegate, IntPtr value)
    {
      ((NativeDelegate<OpenQueryDelegate>)(nativeDelegate)).Bind(value);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void BindActiveQuery(object nativeDelegate, IntPtr value)
    {
      ((NativeDelegate<ActiveQueryDelegate>)(nativeDelegate)).Bind(value);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void BindShutdownAction(object nativeDelegate, IntPtr value)
    {
      ((NativeDelegate<ShutdownDelegate>)(nativeDelegate)).Bind(value);
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		static internal void BindLogWriter(object nativeDelegate, IntPtr value)
		{
    	((NativeDelegate<LogWriteDelegate>)(nativeDelegate)).Bind(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void ReleaseLevelGetter(object nativeDelegate)
    {
        ((NativeDelegate<LevelGetterDelegate>)(nativeDelegate)).Reset();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void ReleaseLevelChecker(object nativeDelegate)
    {
        ((NativeDelegate<LevelEnabledDelegate>)(nativeDelegate)).Reset();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void ReleaseOpenQuery(object nativeDelegate)
    {
        ((NativeDelegate<OpenQueryDelegate>)(nativeDelegate)).Reset();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void ReleaseActiveQuery(object nativeDelegate)
    {
        ((NativeDelegate<ActiveQueryDelegate>)(nativeDelegate)).Reset();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal void ReleaseShutdownAction(object nativeDelegate)
    {
        ((NativeDelegate<ShutdownDelegate>)(nativeDelegate)).Reset();
    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		static internal void ReleaseLogWriter(object nativeDelegate)
		{
		    ((NativeDelegate<LogWriteDelegate>)(nativeDelegate)).Reset();
		}

    [MethodImpl(MethodImplOptions.NoInlining)]
    static internal object GetExecutingAssembly()
    {
    	return Assembly.GetExecutingAssembly();
		}

    [MethodImpl(MethodImplOptions.NoInlining)]
    static internal object GetAssemblyLocation(object value)
    {
    	// Location is the full path of the assembly file; GetDirectoryName then strips the file
    	// name from it.
    	return (((Assembly)(value)).Location);
		}

    [MethodImpl(MethodImplOptions.NoInlining)]
    static internal object GetDirectoryName(object value)
    {
    	return Path.GetDirectoryName((String)(value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal object CombinePaths(object value1, object value2)
    {
    	return Path.Combine((String)(value1), (String)(value2));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal object GetFolderPath(Environment.SpecialFolder specialFolder)
    {
		  return Environment.GetFolderPath(specialFolder);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal object GetBrareniaFolderPath(FileUtils.BrareniaFolderType folderType)
    {
    	return FileUtils.GetBrareniaPath(folderType);
		}

		/// <summary>
		/// Both this helper and FileExists cast to String first, so an argument that is not a
		/// string throws InvalidCastException instead of returning false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal bool IsNullOrEmptyString(object value)
    {
    	return String.IsNullOrEmpty((String)(value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
    static internal bool FileExists(object fileName)
    {
    	return File.Exists((String)(fileName));
		}

		#endregion
	}
}
