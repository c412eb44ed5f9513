/*
 * Drives a run of the sync form from the command line. Run parses the switches and shows them when
 * verbose is set. Then, inside one try block, it stores the profile path, passes codAz, codAge and
 * codMag to the Shared readers, runs frmSync through a FormsStack and finally launches the
 * callback executable with the same values. An exception before the callback ends in an error box,
 * while failures while launching the callback are written to the log file instead.
 */
namespace Velrorix 
{
    using System;
    using System.Windows.Forms;

    using BriraRa;

    class Program
    {
        /// <summary>
        /// Kept so CallBack can include the original arguments in a log entry.
        /// </summary>
        String[] args;
        bool vflag;

        int codAz;
        int codMag;
        String callbackexe = "";
        String logfile = "";
        String profilePath = "";
        String codAge = "";
        String targa = "";

        public Program ()
        {
        }

        static public void Usage()
        {
            ShowError("Uso: Synchronize [-v|verbose] [-log log_filename] -profile profile_path " +
                " -codaz azienda -codage agente -codmag magazzino [-targa targa] -callbackexe <BusMobileFile.exe>");
        }

        static public void ShowError (String err)
        {
            MessageBox.Show(err, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

        static public void ShowMessage (String msg)
        {
            MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        [MTAThread]
        static void Main(string[] args)
        {
            Program p = new Program();
            p.Run(args);
        }

        public void Run(string[] args)
        {
            this.args = args;

            // A rejected command line shows the usage text and stops before any shared state is
            // touched.
            if (!ParseCmdLine(args))
            {
                Usage();
                return;
            }

            if (vflag)
            {
                String s = String.Format("Profile={0}, Az={1}, CodAge={2}, CodMag={3}, Targa={4}, CallBackExe={5}",
                    profilePath, codAz, codAge, codMag, targa, callbackexe);
                ShowMessage (s);
            }

            BriraRa.Shared.fs = new FormsStack();

            try
            {
                // CallBack runs only if Startup and the form finish without throwing.
                Startup();
                BriraRa.Shared.fs.Run(new BriraRa.frmSync());
                CallBack();
                
            }
            catch (Exception e)
            {
                Program.ShowError("Errore irreversibile: \r\n" + e.Message);
            }
        }

        private void Startup ()
        {
            // SetValue also rewrites the shared settings file, so the profile path persists beyond
            // this run.
            Shared.Settings.SetValue(SettingKeys.ProfilePath, profilePath);
            Shared.GetCurrentParamAz.LeggiAz(codAz);
            Shared.Agenti.Leggi(codAge);
            Shared.Magaz.Leggi(codMag);
        }

        private void CallBack ()
        {
            try
            {
                int ExecTimeout = 5000;

                String cmd = "-nosplash ";
                cmd += "-profile \"{0}\" ";
                cmd += "-codaz \"{1}\" ";
                cmd += "-codage \"{2}\" ";
                cmd += "-codmag \"{3}\" ";
                if (targa != "")
                {
                    cmd += String.Format("-targa \"{0}\" ", targa);

                }

                // The four placeholders take profilePath, codAz, codAge and codMag: profile P,
                // codaz 1, codage A1 and codmag 2 give -nosplash -profile "P" -codaz "1" -codage
                // "A1" -codmag "2", followed by the optional -targa.
                String param = String.Format(cmd, profilePath, codAz, codAge, codMag);
                
                // close all local databases
                Shared.CloseAllDatabases();

                Shared.ExecuteProcess(callbackexe, param, ExecTimeout);
            }
            catch (Exception e)
            {
                // logfile may be empty when -log was not given.
                Shared.DumpToLogFile(logfile, false, e.ToString (), args);
            }
        }

        private bool ParseCmdLine (String [] args)
        {
            String s;
            int i = 0;
            bool cmdLineValid = true;

            // Parsing stops at the first argument not starting with - or /, and anything after it
            // is ignored. The prefix character is dropped and the name compared case-sensitively.
            while (i < args.Length && (args[i].StartsWith("-") || args[i].StartsWith("/")))
            {
                s = args[i++].ToString().Substring(1);

                if (s == "verbose" || s == "v")
                {
                    vflag = true;
                    continue;
                }

                if (s == "log")
                {
                    // A value switch at the very end leaves its field unchanged; codaz and codmag
                    // throw FormatException on non-numeric text.
                    if (i < args.Length)
                        logfile = args[i++];
                    continue;
                }

                if (s == "profile")
                {
                    if (i < args.Length)
                        profilePath = args[i++];
                    continue;
                }

                if (s == "codaz")
                {
                    if (i < args.Length)
                        codAz = int.Parse(args[i++]);
                    continue;
                }

                if (s == "codage")
                {
                    if (i < args.Length)
                        codAge = args[i++];
                    continue;
                }

                if (s == "codmag")
                {
                    if (i < args.Length)
                        codMag = int.Parse(args[i++]);
                    continue;
                }

                if (s == "targa")
                {
                    if (i < args.Length)
                        targa = args[i++];
                    continue;
                }

                if (s == "callbackexe")
                {
                    if (i < args.Length)
                        callbackexe = args[i++];
                    continue;
                }

                // An unknown switch marks the line invalid, but the loop goes on, so later
                // switches are still read.
                cmdLineValid = false;
            }

            // profile, codaz, codage, codmag and callbackexe are required, and a codaz or codmag
            // of 0 counts as missing; log, targa and verbose are optional.
            cmdLineValid &= (
                profilePath != "" &&
                codAz != 0 &&
                codAge != "" &&
                codMag != 0 &&
                callbackexe != ""
            );

            return cmdLineValid;
        }
    }
}
