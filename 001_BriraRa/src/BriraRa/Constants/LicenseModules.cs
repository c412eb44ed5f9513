/*
 * Bit flags for licensed modules that can be combined; All equals 1+2+4+8+16 = 31, every module.
 */
using System;

namespace BriraRa.Constants
{
	[Flags]
	public enum LicenseModules
	{
		OrderEntry = 1,
		TentataVendita = 2,
		Statistics = 4,
		Crm = 8,
		SuppTec = 16,
		All = 31,
	}
}
