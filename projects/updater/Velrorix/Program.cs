/*
 * Entry point of the updater. It parses the command-line switches and checks that the profile file
 * exists. It then stores the profile path in shared settings, reads the data for the company code,
 * runs frmUpdate on a new FormsStack and finally closes all databases. If a required switch is
 * missing, it shows the usage text and stops. Any exception from startup or the form run is shown
 * as a fatal-error message box.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BriraRa;

namespace Velrorix {
	internal class Program {
		private string[] args;
		private int codAz;
		private bool vflag;
		private string callbackexe = "";
		private string callbackargs = "";
		private string logfile = "";
		private string profilePath = "";
		private string programName = "";
		private string programVer = "";

		public Program () {
		}
		public static void Usage () {
			ShowError("Uso: Updater [-v|verbose] [-log log_filename] -codaz azienda -progrname <nome progr. da agg.> -progrver <vers del progr. da agg.> -profile profile_path -callbackexe <BusMobileFile.exe> -callbackargs <arg list>");
		}

		public static void ShowError (string err) {
			MessageBox.Show(err, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
		}

		public static void ShowMessage (string msg) {
			MessageBox.Show(msg, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		[MTAThread()]
		static void Main (string[] args) {
			Program p = new Program();
			p.Run(args);
		}

		public void Run(string[] args) {

			this.args = args;
			if (!ParseCmdLine(args)) {
				Usage();
				return;
			}

			Shared.fs = new FormsStack();
			try {
				Startup();
				Shared.fs.Run(new frmUpdate(programName, programVer, this.callbackexe, this.callbackargs));
				// This is reached only when the form run returns without throwing.
				Shared.CloseAllDatabases();
			}
			catch (Exception ex) {
				ShowError("Errore irreversibile: \r\n" + ex.Message);
			}
		}

		private void Startup() {
			if (!File.Exists(profilePath)) {
				throw new FileNotFoundException(string.Format("profile file {0} non trovato",profilePath));
			}
			Shared.Settings.SetValue("ProfilePath", profilePath);
			Shared.GetCurrentParamAz.LeggiAz(this.codAz);
		}

		// get args from command line
		private bool ParseCmdLine (string[] args) {
			int i = 0;
			// Parsing stops at the first argument that lacks a leading "-" or "/". The prefix
			// character is stripped, so "/codaz" and "-codaz" are treated alike.
			while ((i < args.Length) && (args[i].StartsWith("-") || args[i].StartsWith("/"))) {
				string arg = (args[i++]).ToString().Substring(1);

				if (arg == "verbose" || arg == "v") {
					this.vflag = true;
				} else if (arg == "profile") {
					// A value switch at the very end, with no value after it, is skipped and
					// leaves the field unchanged.
					if (i < args.Length) {
						this.profilePath = args[i++];
					}
				} else if (arg == "log") {
					if (i < args.Length) {
						this.logfile = args[i++];
					}
				}
				else if (arg == "codaz") {
					if (i < args.Length) {
						// For example, "-codaz 5" sets codAz to 5.
						this.codAz = int.Parse(args[i++]);
					}
				} else if (arg == "callbackexe") {
					if (i < args.Length) {
						this.callbackexe = args[i++];
					}
				} else if (arg == "progrname") {
					if (i < args.Length) {
						this.programName = args[i++];
					}
				} else if (arg == "progrver") {
					if (i < args.Length) {
						this.programVer = args[i++];
					}
				}  else if (arg == "callbackargs") {
					// The callbackargs switch takes every remaining argument, so it must come
					// last; "-callbackargs a b" gives "a b".
					while (i < args.Length) {
						this.callbackargs += args[i++] + " ";
					}
					this.callbackargs = this.callbackargs.Trim();
				}
			}
			// Only codaz (a zero value counts as missing), profile, progrname and progrver are
			// required; log, verbose and the callback switches are optional.
			if (codAz == 0 || this.profilePath == "" || this.programName == "" || this.programVer == "") {
				return false;
			}
			return true;
		}
	}
}
