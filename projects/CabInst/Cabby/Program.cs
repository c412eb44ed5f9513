/*
 * Reads the cab list and optional callback settings from the command line, shows FormMain to
 * install the cabs, then relaunches the callback executable or just reports completion.
 * ParseCmdLine must run before the form is created, because it fills cabFiles and the callback
 * fields that Run and CallBack read afterwards. Any exception in Run or CallBack is written to
 * cabby.log together with the raw arguments.
 */
using System;
using System.Windows.Forms;
using LorleTec.Cabby;
using System.IO;
using System.Threading;

namespace Cabby
{
    class Program
    {
        string cabbyLog = "cabby.log";
        string callbackexe = "";
        string callbackexename = "";
        string callbackargs = "";
        string[] args;
        string[] cabFiles;

        static void Main(string[] args)
        {
            Program p = new Program();
            p.Run(args);
        }

        void Run(string[] args)
        {
            try
            {
                this.args = args;

                // Returns false when no cab list was given, in which case only the usage message
                // is shown.
                if (ParseCmdLine(args))
                {
                    // Blocks until FormMain calls Application.Exit after the last cab has been
                    // installed.
                    Application.Run(new FormMain(cabFiles));
                    if (!string.IsNullOrEmpty(callbackexe) && File.Exists(callbackexe))
                    {
                        // esegui il callback
                        ShowMessage(string.Format("Aggiornamento terminato. Premere OK per riavviare {0}", callbackexename));
                        CallBack();
                    }
                    else
                        ShowMessage("Aggiornamento terminato");
                }
                else
                    Usage();
            }
            catch (Exception ex)
            {
                // Passing false overwrites the log, so only the latest failure is kept.
                Shared.DumpToLogFile(cabbyLog, false, ex.ToString(), args);
            }
        }

        void Usage()
        {
            ShowError(@"Uso: CabInst -cabfiles <CabFile1.CAB, CabFile2.CAB> [-callbackexename name] [-callbackexe <BusMobileFile.exe>] [-callbackargs <arg list>]"); 
        }

        public static void ShowError(string err)
        {
            MessageBox.Show(err, Shared.PROJECT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        public static void ShowMessage(string message)
        {
            MessageBox.Show(message, Shared.PROJECT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

		void CallBack()
		{
			try
			{
				string arguments = "";
				if (!string.IsNullOrEmpty(callbackargs))
					arguments += " " + callbackargs;
                
				// Waits 15 seconds before launching. When callbackargs is set, arguments starts
				// with a space, e.g. " -x 1".
				System.Threading.Thread.Sleep(15000);
				// A wait of 0 makes ExecuteProcess return right after starting the process.
				Shared.ExecuteProcess(callbackexe, arguments, 0);
			}
			catch (Exception ex)
			{
				Shared.DumpToLogFile(cabbyLog, false, ex.ToString(), args);
			}
		}

        bool ParseCmdLine(string[] args)
        {
            // scandiamola tutta!
            int i = 0;
            // Parsing stops at the first argument that does not start with "-" or "/". A flag it
            // does not recognise is skipped, but its value is not, so that value ends the loop.
            while (i < args.Length && (args[i].StartsWith("-") || args[i].StartsWith("/")))
            {
                string flag = (args[i++].ToString()).Substring(1);

				if (flag == "cabfiles")
				{
					if (i < args.Length)
					{
						// A value of "a.cab, b.cab" becomes { "a.cab", "b.cab" } after trimming.
						string[] frame = (args[i++]).Split(',');
						cabFiles = new string[frame.Length];
						for(int j=0; j<cabFiles.Length; j++)
							cabFiles[j] = frame[j].Trim();
                    }
				}
				else if (flag == "callbackexe")
				{
					if (i < args.Length)
						callbackexe = args[i++];
				}
				else if (flag == "callbackexename")
				{
					if (i < args.Length)
						callbackexename = args[i++];
				}
				else if (flag == "callbackargs")
				{
					// Takes every remaining argument, so -callbackargs has to come last. For
					// example, "-x" "1" becomes "-x 1".
					while (i < args.Length)
						callbackargs += (args[i++]) + " ";
					callbackargs = callbackargs.Trim();
                }
            }
			// completiamo
			if (callbackexename == "")
				callbackexename = callbackexe;

			// An empty -cabfiles value still splits into one empty entry, so this returns true.
			return (cabFiles != null && cabFiles.Length > 0);
        }

    }
}
