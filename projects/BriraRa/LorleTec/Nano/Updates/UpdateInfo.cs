using System;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace LorleTec.Nano.Updates
{
	public class UpdateInfo
	{
		public System.Version Version = new Version(0, 0, 0, 0);
		public string[] Filenames, MD5;
	}
}
