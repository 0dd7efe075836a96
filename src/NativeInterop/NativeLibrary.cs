/*
 * Declares Win32 imports for loading a module, freeing it and looking up its exports, each
 * recording the last Win32 error for Marshal to read.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Diagnostics;

namespace NativeInterop
{
	internal partial class NativeLibrary
	{
		[DllImport("kernel32", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "LoadLibrary", SetLastError = true)]
		public static extern nint LoadLibrary(string fileName);

		[DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
		public static extern bool FreeLibrary(nint module);

		/// <summary>
		/// The procedure name is marshalled as ANSI with exact spelling, because the Win32 export
		/// has no wide-character variant.
		/// </summary>
		[DllImport("kernel32", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress", ExactSpelling = true, SetLastError = true)]
		public static extern nint GetProcAddress(nint module, string procName);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NativeLibrary()
		{
			// The startup guard runs before construction completes, so every instance is created
			// after that initialization.
			Initialize();
			CompleteConstruction(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
			StartupGuard.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
