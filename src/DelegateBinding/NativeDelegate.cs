/*
 * Resolves an exported function by name from an already loaded native module and wraps it as a
 * managed delegate of type T. Bind must succeed before GetDelegate returns a usable delegate.
 * Reset clears the address and the delegate but keeps the procedure name, so Bind can run again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using AlnoZa.LoggerBridge;

namespace DelegateBinding
{
	internal class NativeDelegate<T>
	{
		private IntPtr procAddress;

		private Delegate boundDelegate;

		private string procedureName;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Bind(IntPtr module)
		{
			// A zero handle is rejected up front, so the export lookup only runs against a loaded
			// module.
			if (module.ToInt64() == 0L)
			{
				throw new ArgumentException(Localization.StringTable.GetString(23698));
			}
			if (string.IsNullOrEmpty(procedureName))
			{
				throw new ArgumentException(Localization.StringTable.GetString(23746));
			}
			procAddress = NativeInterop.NativeLibrary.GetProcAddress(module, procedureName);
			if (procAddress.ToInt64() == 0L)
			{
				// The last Win32 error is read right after the lookup, which the import's
				// SetLastError setting makes meaningful, and is reported with code 102.
				throw new LoggerBridgeException((ulong)Marshal.GetLastWin32Error(), 102uL, Localization.StringTable.GetString(23802) + procedureName + Localization.StringTable.GetString(23836));
			}
			Type delegateType = typeof(T);
			boundDelegate = Marshal.GetDelegateForFunctionPointer(procAddress, delegateType);
			if (boundDelegate == null)
			{
				throw new LoggerBridgeException((ulong)Marshal.GetLastWin32Error(), 103uL, Localization.StringTable.GetString(23864) + procedureName + Localization.StringTable.GetString(23914));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public T GetDelegate()
		{
			// The cast through object turns the untyped Delegate into T; before Bind or after
			// Reset it yields null.
			return (T)(object)boundDelegate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetProcedureName()
		{
			return procedureName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
			procAddress = new IntPtr(0);
			boundDelegate = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsSupported()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsUnsupported()
		{
			return false;
		}
	}
}
