using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace Cabby
{
	class Shared
	{
		// costanti
		public const string PROJECT_NAME = "Cab Installer";//nome dell'applicazione

		/// <summary>
		/// Returns 1 at once when waitForExit is 0; otherwise 1 if the process exits within
		/// waitForExit milliseconds and 0 if it does not. Returns 0 when Start reports that no
		/// process began.
		/// </summary>
		public static int ExecuteProcess(string fileName, string arguments, int waitForExit)
		{
			// creiamo il processo
			Process p = new Process();

			try
			{
				// check if exists first
				if (!File.Exists(fileName))
					throw new FileNotFoundException(String.Format("File '{0}' inesistente", fileName));

				ProcessStartInfo psi = p.StartInfo;
				psi.FileName = fileName;
				psi.Arguments = arguments;
				psi.UseShellExecute = false;

				if (p.Start())
				{
					// tiriamolo un po!
					return (waitForExit == 0) ? 1 : Convert.ToInt32(p.WaitForExit(waitForExit));
				}
				else
					return 0;
			}
			catch (Exception ex)
			{
				// propaghiamola su.. il chiamante e' il responsabile del log!
				throw ex;
			}
		}
		/// <summary>
		/// Shell execute hands the cab to the device's installer, wceload, as the shell does for a
		/// .cab. Blocking until it exits keeps the packages installing one at a time.
		/// </summary>
		public static bool InstallCab(string cabFile)
		{
			// creiamo il processo
			Process p = new Process();

			try
			{
				// check if exists first
				if (!File.Exists(cabFile))
					throw new FileNotFoundException(String.Format("File '{0}' inesistente", cabFile));

				ProcessStartInfo psi = p.StartInfo;
				psi.FileName = "wceload.exe";
				psi.Arguments = "\"" + cabFile + "\"";
				psi.UseShellExecute = true;

				if (p.Start())
				{
					// tiriamolo un po!
					p.WaitForExit();
					return true;
				}
				else
					return false;
			}
			catch (Exception ex)
			{
				// propaghiamola su.. il chiamante e' il responsabile del log!
				throw ex;
			}
		}
		internal static void DumpToLogFile(string logFile, bool append, string message, string[] args)
		{
			// Every write failure is swallowed, so logging never throws into the caller's catch
			// block.
			try
			{
				using (StreamWriter sw = new StreamWriter(logFile, append))
				{
					// scriviamo comunque
					sw.WriteLine(message);

					// se va.. dettagliamo
					if (args != null)
					{
						sw.WriteLine("");
						sw.WriteLine("Riga di comando:");
						for (int i = 0; i < args.Length; i++)
							sw.WriteLine("Arg[{0}]: {1}", i, args[i]);
					}
				}
			}
			catch
			{
				// uppa
			}
		}
	}
}
