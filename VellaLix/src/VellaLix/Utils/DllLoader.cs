/*
 * Wraps a native library loaded by name at construction and turns its exported functions into
 * delegates of a caller-given type. Dispose frees the library once and zeroes the handle, so
 * repeated calls do nothing. Delegates obtained earlier must not be called after Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace VellaLix.Utils
{
	/// <summary>
	/// Summary description for DllLoader.
	/// </summary>
	public class DllLoader: IDisposable
	{
		[DllImport("KERNEL32.DLL")]
		private static extern IntPtr LoadLibraryA(String dllName);
		
		[DllImport("KERNEL32.DLL")]
		private static extern Int32 FreeLibrary(IntPtr module);

		[DllImport("KERNEL32.DLL")]
		private static extern IntPtr GetProcAddress(IntPtr dllModule, String procName);
		
		private IntPtr mModuleHandle = IntPtr.Zero;

		public DllLoader(String dllName)
		{
			mModuleHandle = LoadLibraryA(dllName);
		}

		public Delegate getProcAddress(String procName, Type delegateType)
		{
			var address = GetProcAddress(mModuleHandle, procName);
			return Marshal.GetDelegateForFunctionPointer(address, delegateType);
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (mModuleHandle != IntPtr.Zero)
			{
				FreeLibrary(mModuleHandle);
				mModuleHandle = IntPtr.Zero;
			}
		}

		#endregion
	}
}
