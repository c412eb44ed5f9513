using System;
using System.Runtime.InteropServices;

namespace BriraRa.util
{
	/// <summary>
	/// Informazioni sulla memoria del dispositivo.
	/// </summary>
	public class MemoryInfo
	{
		#region Structure

		// Used by CE device GlobalMemoryStatus
		// to gather memory information
		public struct MEMORYSTATUS
		{
			/// <summary>
			/// Eight 32-bit fields, 32 bytes in total, matching the dwLength set in
			/// GetMemoryStatus.
			/// </summary>
			public uint dwLength;
			public uint dwMemoryLoad;
			public uint dwTotalPhys;
			public uint dwAvailPhys;
			public uint dwTotalPageFile;
			public uint dwAvailPageFile;
			public uint dwTotalVirtual;
			public uint dwAvailVirtual;
		}

		#endregion Structure

        #region PInvoke

        /// <summary>
        /// coredll.dll is the Windows CE library (here the stubs/coredll stand-in); where it cannot
        /// be loaded the call fails and GetMemoryStatus returns false.
        /// </summary>
        [DllImport("coredll.dll")]
		private static extern void GlobalMemoryStatus(
			ref MEMORYSTATUS lpBuffer);

		#endregion PInvoke

		#region Methods		
		public static bool GetMemoryStatus(ref MEMORYSTATUS memStatus)
		{
			bool retVal = true;

			// The structure size must be set before the call; 32 is 8 uint fields of 4 bytes each.
			memStatus.dwLength = 32;

			try
			{
				GlobalMemoryStatus(ref memStatus);
			}
			catch(Exception)
			{
				retVal = false;
			}

			return retVal;
		}

		public static string GetMemoryStatusInfo()
		{
			MEMORYSTATUS memStatus = new MEMORYSTATUS();
			// The return value is ignored; on failure every field stays 0, so the string shows
			// zeros.
			MemoryInfo.GetMemoryStatus(ref memStatus);

			return  (
				"Phys: " + memStatus.dwAvailPhys.ToString().PadLeft(10) 
				+ ", Page: " + memStatus.dwAvailPageFile.ToString().PadLeft(10) 
				+ ", Virt: " + memStatus.dwAvailVirtual.ToString().PadLeft(10) 
				+ ", Load: " + memStatus.dwMemoryLoad.ToString().PadLeft(10) 
				);
		}
		
		#endregion Methods
	}
}
