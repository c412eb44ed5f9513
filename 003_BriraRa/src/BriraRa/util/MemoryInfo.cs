/*
 * Reads memory figures through the native GlobalMemoryStatus call and turns the available
 * physical, page-file and virtual memory plus the load into one text line. GetMemoryStatus fills a
 * caller's structure and reports whether the call threw, while GetMemoryStatusInfo builds a fresh
 * structure and pads each number to ten characters.
 */
using System;
using System.Runtime.InteropServices;

namespace BriraRa.util
{
	public class MemoryInfo
	{
		public struct MEMORYSTATUS
		{
			public uint dwLength; //State the size of the structure, in bytes. 
			public uint dwMemoryLoad;
			public uint dwTotalPhys;
			public uint dwAvailPhys;// 可用的實體記憶體
			public uint dwTotalPageFile;
			public uint dwAvailPageFile; // 可用的Page file
			public uint dwTotalVirtual;
			public uint dwAvailVirtual; // 可用的虛擬記憶體
	 
		}

		[DllImport("CoreDll.dll")]
		private extern static void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer); 

		public static bool GetMemoryStatus(ref MEMORYSTATUS memStatus)
		{
			bool OK = true;
			// The size field has to be set before the call; eight 4-byte fields give 32.
			memStatus.dwLength = 32;
			try
			{
				GlobalMemoryStatus(ref memStatus);
			}
			catch (System.Exception)
			{
				OK = false;
			}
			return OK;
		}

		public static string GetMemoryStatusInfo()
		{
			MEMORYSTATUS memStatus = new MEMORYSTATUS();
			MemoryInfo.GetMemoryStatus(ref memStatus);
			return string.Format("Phys: {0}, Page: {1}, Virt: {2}, Load: {3}", memStatus.dwAvailPhys.ToString().PadLeft(10), memStatus.dwAvailPageFile.ToString().PadLeft(10), memStatus.dwAvailVirtual.ToString().PadLeft(10), memStatus.dwMemoryLoad.ToString().PadLeft(10));
		}
	}
}
