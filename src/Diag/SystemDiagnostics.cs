using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NETCommon.Diag
{
	/// <summary>
	/// The Win32 MEMORYSTATUSEX struct, in its native layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MEMORYSTATUSEX
	{
		public uint dwLength;
		public uint dwMemoryLoad;
		public ulong ullTotalPhys;
		public ulong ullAvailPhys;
		public ulong ullTotalPageFile;
		public ulong ullAvailPageFile;
		public ulong ullTotalVirtual;
		public ulong ullAvailVirtual;
		public ulong ullAvailExtendedVirtual;
	}

	/// <summary>
	/// System diagnostics helpers.
	/// </summary>
	public static class SystemDiagnostics
	{
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

		/// <summary>
		/// Gets the memory status of the machine.
		/// </summary>
		/// <returns>The memory status.</returns>
		/// <exception cref="Win32Exception">The call failed.</exception>
		public static MEMORYSTATUSEX GetMemoryStatus()
		{
			MEMORYSTATUSEX ms = new MEMORYSTATUSEX();
			ms.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
			if (!GlobalMemoryStatusEx(ref ms)) throw new Win32Exception(Marshal.GetLastWin32Error());
			return ms;
		}
	}
}
