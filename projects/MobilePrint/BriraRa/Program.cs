/*
 * Prints one record from a command line. Run parses the positional arguments into fields and picks
 * a print engine from the template argument. It then loads the record from the SQLite database
 * into a DataSet and prints it, offering reprints until the user answers No. The three record
 * kinds, doc, pag and divers, each have a loader and a print method, and all three print methods
 * share the same engine dispatch, copy loop and error handling. ParseParams must run before
 * InitPrintEngine, and both must run before any print method, because the later steps only read
 * the fields the earlier ones fill.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.Common;
using LorleTec.Reports;
using LorleTec.Reports.Engine;
using System.IO;
using Mobile.Report;
using System.Globalization;
using BriraRa;

namespace BriraRa
{
	internal class Program
	{
		const string PRINT_LICENSE = "YOUR_LICENSE_KEY";

		/// <summary>
		/// These codes are stored in engineType and mapped back to names by DumpErrorToLogFile,
		/// where -1 means no engine is logged, so none of them may be -1.
		/// </summary>
		const int ENGINE_TYPE_FIXED_ASCII = 0;
		const int ENGINE_TYPE_TEMPLATE = 1;
		const int ENGINE_TYPE_FIXED_THERMAL = 2;
		const int ENGINE_TYPE_CUSTOM_LAYOUT = 3;

		bool setupThermal = false;
		/// <summary>
		/// Holds the number of copies for the first print pass only; each print method resets it to
		/// 1 before any reprint.
		/// </summary>
		int printCopies;
		int printPort;
		/// <summary>
		/// Path of the sync file given as the first argument; it is deleted when printing ends,
		/// whether it succeeds or fails.
		/// </summary>
		string fileSync = "";
		string pathTemplate = "";
		string pathDbOne = "";
		string pathDbProfile = "";

		/// <summary>
		/// Lower-cased seventh argument. The values doc and pag pick their own layouts, and any
		/// other value is parsed with the divers layout, but Run prints only for doc, pag and
		/// divers.
		/// </summary>
		string itemType = "";

		/// <summary>
		/// Document key taken from arguments 7 to 11 when itemType is doc.
		/// </summary>
		short docAz;
		string docTipo = "";
		short docAnno;
		string docSerie = "";
		int docNr;

		/// <summary>
		/// Payment key taken from arguments 7 to 10 when itemType is pag.
		/// </summary>
		short pagAz;
		short pagAnno;
		string pagCodAge = "";
		int pagNr;

		/// <summary>
		/// Filled from arguments 7 to 10 for the divers layout. The two amounts are parsed with the
		/// invariant culture, so the decimal separator is a dot, as in 125.50.
		/// </summary>
		short diVersAz;
		string diVersCodAge = "";
		decimal diVersImpPagDoc;
		decimal diVersImpPagSca;

		int engineType = ENGINE_TYPE_FIXED_ASCII; // 0-ascii, 1-template.
		bool useZplDriver = false; // true for manifold-x printer only, false for any other printer.
		/// <summary>
		/// Template file resolved by InitPrintEngine for the template engine.
		/// </summary>
		string pathRep = "";
		/// <summary>
		/// Report object used by the three non-template engines; it stays null for the template
		/// engine.
		/// </summary>
		IReports fixedReport = null;
		IStorage storage;
		Report xmlReport;

		/// <summary>
		/// Directories of the profile and data databases. The profile directory is searched for the
		/// custom layout assembly and for relative templates, and both directories are passed to
		/// fixedReport.Initialize.
		/// </summary>
		string profileDirName = "";
		string oneDirName = "";

		/// <summary>
		/// True only when the optional trailing argument equals debug, ignoring case and
		/// surrounding spaces.
		/// </summary>
		bool debugMode;

		static int Main(string[] args)
		{
			Program obj = new Program();
			return obj.Run(args);
		}

		/// <summary>
		/// Raw command line saved by Run; ParseParams reads it, and the error log writes it out.
		/// </summary>
		string[] args;

		/// <summary>
		/// Only writes the usage text and the received arguments to the log and the console; the
		/// sync file is left in place.
		/// </summary>
		internal static void Usage(string[] args)
		{
			string msg = "Usage: MobilePrint.exe 'File sync' 'Printer copies' 'Printer port' 'Path template xml'"
				+ "";

			DumpErrorToLogFile(msg, args);
		}

		/// <summary>
		/// Argument layout: 0 is the sync file, 1 the copies, 2 the port, 3 the template, 4 the
		/// data database, 5 the profile database and 6 the item type; type-specific values and an
		/// optional debug flag follow. Returns false when too few arguments are given. A
		/// non-numeric value in a numeric position throws FormatException out of Run instead.
		/// </summary>
		internal bool ParseParams()
		{
			if (args.Length == 0)
			{
				// Setup thermal printer.
				setupThermal = true;
				return true;
			}

			// Seven common arguments are needed before any type-specific ones, so five arguments,
			// for example, return false and make Run log the usage.
			if (args.Length < 7)
			{
				return false;
			}

			fileSync = args[0].Trim();
			printCopies = int.Parse(args[1]);
			printPort = int.Parse(args[2]);
			pathTemplate = args[3].Trim();
			pathDbOne = args[4].Trim();
			pathDbProfile = args[5].Trim();
			itemType = args[6].Trim().ToLower();

			if (itemType == "doc")
			{
				// A doc needs five more values at indexes 7 to 11, so at least 12 arguments. The
				// debug flag is read only when exactly 13 are given; with 14 or more, debug stays
				// off.
				if (args.Length < 12)
				{
					return false;
				}
				docAz = short.Parse(args[7]);
				docTipo = args[8].Trim();
				docAnno = short.Parse(args[9]);
				docSerie = args[10].Trim();
				// An empty series is passed as the placeholder <vuota> and stored as an empty
				// string.
				docSerie = (docSerie == "<vuota>") ? "" : docSerie;
				docNr = int.Parse(args[11]);
				if (args.Length == 13)
				{
					debugMode = args[12].ToLower().Trim() == "debug";
				}
			}
			else if (itemType == "pag")
			{
				// A pag needs four more values at indexes 7 to 10, so at least 11 arguments, and
				// debug is read only when exactly 12 are given.
				if (args.Length < 11)
				{
					return false;
				}
				pagAz = short.Parse(args[7]);
				pagAnno = short.Parse(args[8]);
				pagCodAge = args[9].Trim();
				pagNr = int.Parse(args[10]);
				if (args.Length == 12)
				{
					debugMode = args[11].ToLower().Trim() == "debug";
				}
			}
			else
			{
				// Every other itemType takes four values here: an az, a code later passed to
				// GetTbAgenti, and two amounts. Debug is again read only when exactly 12 arguments
				// are given.
				if (args.Length < 11)
				{
					return false;
				}
				diVersAz = short.Parse(args[7]);
				diVersCodAge = args[8].Trim();
				diVersImpPagDoc = decimal.Parse(args[9], NumberFormatInfo.InvariantInfo);
				diVersImpPagSca = decimal.Parse(args[10], NumberFormatInfo.InvariantInfo);
				if (args.Length == 12)
				{
					debugMode = args[11].ToLower().Trim() == "debug";
				}
			}

			if (debugMode)
			{
				// Fake port to use STDERR.
				printPort = -1;
			}
			return true;
		}

		void SetupThermal()
		{
			// The local variable shadows the fixedReport field, so this setup leaves the field
			// null.
			IReports fixedReport = new PrintTerm();
			fixedReport.SetupPrinter();
		}

        /// <summary>
        /// Chooses the engine from a case-insensitive prefix of the template argument:
        /// ascii_std_layout, thermal_std_layout or custom_layout, and a template file otherwise. It
        /// sets engineType, fixedReport or engine, useZplDriver and pathRep for the print methods.
        /// On any exception it logs, deletes the sync file and returns false.
        /// </summary>
        private bool InitPrintEngine()
        {
            try
            {
                try
                {
                    // GetDirectoryName yields an empty string for a bare file name, and then
                    // Path.Combine below returns just the second part.
                    profileDirName = Path.GetDirectoryName(pathDbProfile);
                    oneDirName = Path.GetDirectoryName(pathDbOne);

                    if (pathTemplate.StartsWith("ascii_std_layout", StringComparison.OrdinalIgnoreCase))
                    {
                        engineType = Program.ENGINE_TYPE_FIXED_ASCII;
                        fixedReport = new PrintAscii();
                    }
                    else if (pathTemplate.StartsWith("thermal_std_layout", StringComparison.OrdinalIgnoreCase))
                    {
                        engineType = Program.ENGINE_TYPE_FIXED_THERMAL;
                        // ZPL is chosen only for the exact value thermal_std_layout:Z in any case;
                        // thermal_std_layout:T or a plain prefix keeps the default driver.
                        useZplDriver = String.Compare(pathTemplate, "thermal_std_layout:Z", true) == 0;
                        fixedReport = new PrintTerm();
                    }
                    else if (pathTemplate.StartsWith("custom_layout", StringComparison.OrdinalIgnoreCase))
                    {
                        engineType = Program.ENGINE_TYPE_CUSTOM_LAYOUT;
                        // A missing or unloadable assembly throws here and ends in the outer
                        // handler, which returns false.
                        Assembly asCustom = Assembly.LoadFrom(Path.Combine(profileDirName, "Mobile.CustomReport.dll"));
                        Type fixedReportType = null;
                        // The suffix :T or :Z searches for a type assignable to PrintTermBase, and
                        // :A searches for one assignable to PrintAsciiBase. Any other suffix skips
                        // the search and goes straight to the name fallbacks.
                        if (String.Compare(pathTemplate, "custom_layout:T", true) == 0
                            || String.Compare(pathTemplate, "custom_layout:Z", true) == 0)
                        {
                            useZplDriver = String.Compare(pathTemplate, "custom_layout:Z", true) == 0;
                            fixedReportType = typeof(PrintTermBase);
                        }
                        else if (String.Compare(pathTemplate, "custom_layout:A", true) == 0)
                        {
                            fixedReportType = typeof(PrintAsciiBase);
                        }
                        if (fixedReportType != null)
                        {
                            // The first matching type that is created without throwing ends the
                            // loop, even if it is not an IReports and the cast gives null; the
                            // name fallbacks then run. Types whose creation throws are skipped.
                            foreach (Type t in asCustom.GetTypes())
                            {
                                if (fixedReportType.IsAssignableFrom(t))
                                {
                                    try
                                    {
                                        fixedReport = asCustom.CreateInstance(t.FullName) as IReports;
                                        break;
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                        // Assembly.CreateInstance returns null for an unknown type name, so the
                        // second name is tried next. Unlike the first attempt, the second is not
                        // guarded, so its exception reaches the outer handler.
                        if (fixedReport == null)
                        {
                            try
                            {
                                fixedReport = asCustom.CreateInstance("Mobile.CustomReport.PrintCustomLayout") as IReports;
                            }
                            catch (Exception) { }

                            // Also try for old version of custom layout.
                            if (fixedReport == null)
                            {
                                fixedReport = asCustom.CreateInstance("BriraRa.PrintCustomLayout") as IReports;
                            }
                        }
                    }
                    else
                    {
                        engine = new PrintEngineCEWindowsForms(PRINT_LICENSE); // 21/09/2006 Patch: license per reportengine scaduto.
                        engineType = Program.ENGINE_TYPE_TEMPLATE;
                        // The template is looked up first in the profile database's directory; if
                        // no file exists there, the argument is used as given. For example,
                        // rep.xml becomes the profile directory plus rep.xml when that file
                        // exists, and plain rep.xml otherwise.
                        pathRep = Path.Combine(profileDirName, pathTemplate);
                        if (!File.Exists(pathRep))
                        {
                            pathRep = pathTemplate;
                        }
                    }
                }
                catch (PrintEngineException pee)
                {
                    // A PrintEngineException is logged without engine name or arguments; anything
                    // else is rethrown to the outer handler, which logs both.
                    DumpErrorToLogFile(pee.ToString());
                    TerminateSync(fileSync);
                    return false;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                DumpErrorToLogFile(ex.ToString(), engineType, args);
                try
                {
                    TerminateSync(fileSync);
                }
                catch (Exception) { }
                return false;
            }
            return true;
        }

		/// <summary>
		/// Exit codes: 1 for bad arguments, failed engine setup or failed printing, and 0 for
		/// thermal setup, a finished print, or an item type that is not printed.
		/// </summary>
		internal int Run(string[] args)
		{
			this.args = args;
			if (!ParseParams())
			{
				Usage(args);
				return 1;
			}

			// With no arguments, only the thermal printer setup runs, and no database or sync file
			// is touched.
			if (setupThermal)
			{
				SetupThermal();
				return 0;
			}

			if (!InitPrintEngine())
			{
				return 1;
			}

			if (itemType == "doc")
			{
				if (!DoPrintDocumento())
				{
					return 1;
				}
				return 0;
			}
			else if (itemType == "pag")
			{
				if (!DoPrintPagamento())
				{
					return 1;
				}
				return 0;
			}
			else if (itemType == "divers")
			{
				if (!DoPrintDiVers())
				{
					return 1;
				}
				return 0;
			}
			else
			{
				return 0;
			}
		}

        /// <summary>
        /// Created in InitPrintEngine only when no fixed layout prefix matches; it is null for the
        /// other engines.
        /// </summary>
        LorleTec.Reports.PrintEngineCEWindowsForms engine = null;

		/// <summary>
		/// Print a doc rig.
		/// </summary>
        private bool DoPrintDocumento()
        {
            // Loads the document, prints it with the chosen engine and asks whether to reprint. A
            // PrintEngineException becomes a logged false. A DbException is wrapped in a plain
            // Exception with the same message, and like any other error reaches the outer handler,
            // which logs the engine name and arguments, deletes the sync file and returns false.
            try
            {
                try
                {
                    string dtMaster = "DocRig";

                    // Any stored value other than 0 turns lots on, and a missing option gives the
                    // default 0. Only the template engine receives the flag, while fixed engines
                    // always get false. False is the only case in which the DocRigDet table, which
                    // fixed engines are handed by name, gets loaded.
                    bool lottiEsplosi = ReadOptionValue("Gestione Lotti", "0", "Globali") != "0";

                    DataSet ds = GetPrintDataTableDoc(pathDbOne, docAz, docTipo, docAnno, docSerie, docNr, (engineType != ENGINE_TYPE_TEMPLATE ? false : lottiEsplosi));
                    // A null set means the document header had no rows. This is shown in a message
                    // box and still counts as success, returning true and exit code 0, after the
                    // sync file is deleted.
                    if (ds == null)
                    {
                        System.Windows.Forms.MessageBox.Show("Nessuna dato da stampare, il database ha restituito un oggetto vuoto", "Stampa",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Exclamation,
                            System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        TerminateSync(fileSync);
                        return true;
                    }

                    // Loop necessario per permettere la ristampa dello stesso documento.
                    int copiesPrinted;
                    // Each pass prints once and then asks a Yes/No reprint question whose default
                    // button is No; Yes runs another pass.
                    do
                    {
                        copiesPrinted = 0;
                        if (engineType == ENGINE_TYPE_TEMPLATE)
                        {
                            // template engine.
                            storage = new DataSetStorage(ds, dtMaster);
                            // Storage and report are rebuilt from the same DataSet and template
                            // path on every pass, with DocRig as the master table; the engine
                            // itself receives the copy count.
                            xmlReport = new Report(pathRep);

                            engine.Storage = storage;
                            engine.Report = xmlReport;
                            engine.Print(new PrintOptions { Destination = Destinations.Screen, Copie = printCopies });
                        }
                        else
                        {
                            // fixed engine.
                            fixedReport.Initialize(oneDirName, profileDirName, useZplDriver ? "driver:zpl" : "");
                            // Initialize runs again on every pass, with driver:zpl only when
                            // useZplDriver is set. This do-while calls PrintDoc printCopies times
                            // but at least once, so a count of 0 or below still prints one copy.
                            do
                            {
                                switch (engineType)
                                {
                                    case ENGINE_TYPE_FIXED_ASCII:
                                    case ENGINE_TYPE_FIXED_THERMAL:
                                    case ENGINE_TYPE_CUSTOM_LAYOUT:
                                        fixedReport.PrintDoc(ds, "DocRig", "DocRigDet", printPort);
                                        break;
                                }
                                ++copiesPrinted;
                            } while (copiesPrinted < printCopies);
                        }
                        // Reprints always produce a single copy: a printCopies of 3 gives three
                        // copies on the first pass, then one per Yes.
                        printCopies = 1;
                    } while (System.Windows.Forms.MessageBox.Show("Ristampare?", "Stampa", System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question,
                        System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes);

                    TerminateSync(fileSync);
                    return true;
                }
                catch (PrintEngineException pee)
                {
                    DumpErrorToLogFile(pee.ToString());
                    TerminateSync(fileSync);
                    return false;
                }
                catch (DbException dbex)
                {
                    throw new Exception(dbex.Message, dbex);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                DumpErrorToLogFile(ex.ToString(), engineType, args);
                try
                {
                    // Once parsing has succeeded, the trimmed args[0] is the same path as
                    // fileSync.
                    TerminateSync(args[0].Trim());
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

		/// <summary>
		/// Print a pagamento.
		/// </summary>
        private bool DoPrintPagamento()
        {
            // Follows the same flow as DoPrintDocumento for a payment, with Pagamenti as the
            // master table, PrintPag for fixed engines and no lots option.
            try
            {
                try
                {
                    string dtMaster = "Pagamenti";

                    DataSet ds = GetPrintDataTablePag(pathDbOne, pagAz, pagAnno, pagCodAge, pagNr);
                    if (ds == null)
                    {
                        System.Windows.Forms.MessageBox.Show("Nessuna dato da stampare, il database ha restituito un oggetto vuoto", "Stampa",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Exclamation,
                            System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        TerminateSync(fileSync);
                        return true;
                    }

                    // Loop necessario per permettere la ristampa dello stesso documento.
                    int copiesPrinted;
                    do
                    {
                        copiesPrinted = 0;
                        if (engineType == ENGINE_TYPE_TEMPLATE)
                        {
                            // template engine.
                            storage = new DataSetStorage(ds, dtMaster);
                            xmlReport = new Report(pathRep);

                            engine.Storage = storage;
                            engine.Report = xmlReport;
                            engine.Print(new PrintOptions { Destination = Destinations.Screen, Copie = printCopies });
                        }
                        else
                        {
                            // fixed engine.
                            fixedReport.Initialize(oneDirName, profileDirName, useZplDriver ? "driver:zpl" : "");
                            // Same copy rule: at least one PrintPag call per pass, printCopies
                            // calls on the first pass and one afterwards.
                            do
                            {
                                switch (engineType)
                                {
                                    case ENGINE_TYPE_FIXED_ASCII:
                                    case ENGINE_TYPE_FIXED_THERMAL:
                                    case ENGINE_TYPE_CUSTOM_LAYOUT:
                                        fixedReport.PrintPag(ds, "Pagamenti", printPort);
                                        break;
                                }
                                ++copiesPrinted;
                            } while (copiesPrinted < printCopies);
                        }
                        printCopies = 1;
                    } while (System.Windows.Forms.MessageBox.Show("Ristampare?", "Stampa", System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question,
                        System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes);

                    TerminateSync(fileSync);
                    return true;
                }
                catch (PrintEngineException pee)
                {
                    DumpErrorToLogFile(pee.ToString());
                    TerminateSync(fileSync);
                    return false;
                }
                catch (DbException dbex)
                {
                    throw new Exception(dbex.Message, dbex);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                DumpErrorToLogFile(ex.ToString(), engineType, args);
                try
                {
                    TerminateSync(args[0].Trim());
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

		/// <summary>
		/// Print a DiVerS = distinta di versamento.
		/// </summary>
        private bool DoPrintDiVers()
        {
            // Follows the same flow for the divers printout. Its master table DistintaVersamento
            // is built from the command-line amounts, and fixed engines call PrintDiVers, which
            // takes no table name.
            try
            {
                try
                {
                    string dtMaster = "DistintaVersamento";

                    DataSet ds = GetPrintDataTableDiVers(pathDbOne, diVersAz, diVersCodAge, diVersImpPagDoc, diVersImpPagSca);
                    if (ds == null)
                    {
                        System.Windows.Forms.MessageBox.Show("Nessuna dato da stampare, il database ha restituito un oggetto vuoto", "Stampa",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Exclamation,
                            System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        TerminateSync(fileSync);
                        return true;
                    }

                    // Loop necessario per permettere la ristampa dello stesso documento.
                    int copiesPrinted;
                    do
                    {
                        copiesPrinted = 0;
                        if (engineType == ENGINE_TYPE_TEMPLATE)
                        {
                            // template engine.
                            storage = new DataSetStorage(ds, dtMaster);
                            xmlReport = new Report(pathRep);

                            engine.Storage = storage;
                            engine.Report = xmlReport;
                            engine.Print(new PrintOptions { Destination = Destinations.Screen, Copie = printCopies });
                        }
                        else
                        {
                            // fixed engine.
                            fixedReport.Initialize(oneDirName, profileDirName, useZplDriver ? "driver:zpl" : "");
                            do
                            {
                                switch (engineType)
                                {
                                    case ENGINE_TYPE_FIXED_ASCII:
                                    case ENGINE_TYPE_FIXED_THERMAL:
                                    case ENGINE_TYPE_CUSTOM_LAYOUT:
                                        fixedReport.PrintDiVers(ds, printPort);
                                        break;
                                }
                                ++copiesPrinted;
                            } while (copiesPrinted < printCopies);
                        }
                        printCopies = 1;
                    } while (System.Windows.Forms.MessageBox.Show("Ristampare?", "Stampa", System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question,
                        System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes);

                    TerminateSync(fileSync);
                    return true;
                }
                catch (PrintEngineException pee)
                {
                    DumpErrorToLogFile(pee.ToString());
                    TerminateSync(fileSync);
                    return false;
                }
                catch (DbException dbex)
                {
                    throw new Exception(dbex.Message, dbex);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                DumpErrorToLogFile(ex.ToString(), engineType, args);
                try
                {
                    TerminateSync(args[0].Trim());
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

		/// <summary>
		/// Deletes the sync file if it exists and ignores any failure, so it can be called on any
		/// path. An empty path does nothing, because File.Exists returns false for it.
		/// </summary>
		internal static void TerminateSync(string fileSync)
		{
			try
			{
				if (File.Exists(fileSync))
				{
					File.Delete(fileSync);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Logs the message alone, with no engine line and no command line.
		/// </summary>
		internal static void DumpErrorToLogFile(string message)
		{
			DumpErrorToLogFile(message, -1, null);
		}

		/// <summary>
		/// Logs the message with the command line but without an engine line.
		/// </summary>
		internal static void DumpErrorToLogFile(string message, string[] args)
		{
			DumpErrorToLogFile(message, -1, args);
		}

		/// <summary>
		/// Overwrites MobilePrint.log in the executable's directory because append is false, so the
		/// file holds only the latest error. An engineType of -1 leaves out the engine line and
		/// null args leave out the command line, while an unknown code other than -1 logs an empty
		/// engine name. Args of {"s.txt","2"} add Arg[0]: s.txt and Arg[1]: 2. The message also
		/// goes to the console, and any exception is swallowed.
		/// </summary>
		internal static void DumpErrorToLogFile(string message, int engineType, string[] args)
		{
			try
			{
				using (StreamWriter sw = new StreamWriter(Path.Combine(ApplicationPath, "MobilePrint.log"), false))
				{
					sw.WriteLine(message);
					if (engineType != -1)
					{
						string engineName = "";
						switch (engineType)
						{
							case ENGINE_TYPE_FIXED_ASCII:
								engineName = "ascii standard";
								break;
							case ENGINE_TYPE_TEMPLATE:
								engineName = "template";
								break;
							case ENGINE_TYPE_FIXED_THERMAL:
								engineName = "thermal standard";
								break;
							case ENGINE_TYPE_CUSTOM_LAYOUT:
								engineName = "custom layout";
								break;
						}
						sw.WriteLine("");
						sw.WriteLine("Motore di stampa: " + engineName);
					}
					if (args != null)
					{
						sw.WriteLine("");
						sw.WriteLine("Riga di comando:");
						for (int i = 0; i < args.Length; ++i)
						{
							sw.WriteLine("Arg[{0}]: {1}", i, args[i]);
						}
					}
				}
				Console.WriteLine(message);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Collects every table one document print needs into one DataSet, returning null when the
		/// header query has no rows. The header's first row supplies AnaTipo, AnaCod, CodDest and
		/// the other Cod columns that key the follow-up queries, so the header must be loaded
		/// first. The connection is closed in finally on every path, including the null return.
		/// DataSet.Tables.Add throws when two tables share a name, so each query must return a
		/// distinctly named table.
		/// </summary>
		internal static DataSet GetPrintDataTableDoc(string pathDBOne, short az,
			string tipo, short anno, string serie, int nr,
			bool lottiEsplosi)
		{
			DataSet ds = new DataSet();
			DbConnection cn = Shared.DataProvider.CreateConnection(Shared.GetConnectionString(pathDBOne));
			{
				cn.Open();
				try
				{
					Data data = new Data(cn, az);
					// Strutture per 1 stampa.
					DataTable dt = data.GetDocTes(tipo, anno, serie, nr);
					if (dt.Rows.Count == 0)
					{
						return null;
					}
					ds.Tables.Add(dt);

					DataRow dr = dt.Rows[0];
					string anaTipo = LorleTec.Core.Conversions.ToString(dr, "AnaTipo");
					int anaCod = LorleTec.Core.Conversions.ToInt(dr, "AnaCod");

					// Anag
					DataTable dtAnag = data.GetAnag(anaTipo, anaCod);
					ds.Tables.Add(dtAnag);

					string anaTipoFat = "";
					int anaCodFat = 0;
					// The billing keys stay an empty string and 0 when the Anag lookup finds no
					// row.
					if (dtAnag.Rows.Count > 0)
					{
						anaTipoFat = LorleTec.Core.Conversions.ToString(dtAnag.Rows[0], "AnaTipoFat");
						anaCodFat = LorleTec.Core.Conversions.ToInt(dtAnag.Rows[0], "AnaCodFat");
					}

					// Anag.
					DataTable dtAnagRifat = data.GetAnagRifat(ds.Tables["Anag"]);
					ds.Tables.Add(dtAnagRifat);

					DataTable dtTot = data.GetTotali(tipo, anno, serie, nr);
					ds.Tables.Add(dtTot);

					DataTable dtRig = data.GetDocRig(tipo, anno, serie, nr, anaTipo, anaCod, anaTipoFat, anaCodFat, lottiEsplosi);
					ds.Tables.Add(dtRig);

					// With exploded lots the detail table is not added, and the rows query
					// receives the flag instead.
					if (!lottiEsplosi)
					{
						DataTable dtRigDet = data.GetDocRigDet(tipo, anno, serie, nr);
						ds.Tables.Add(dtRigDet);
					}

					// Anag dest.
					DataTable dtDest = data.GetAnagDest(anaTipo, anaCod, LorleTec.Core.Conversions.ToString(dr, "CodDest"));
					ds.Tables.Add(dtDest);

					// Tbls and their rows.
					DataTable dtAge = data.GetTbAgenti(LorleTec.Core.Conversions.ToString(dr, "CodAge"));
					ds.Tables.Add(dtAge);
					DataTable dtPag = data.GetTbPaga(LorleTec.Core.Conversions.ToString(dr, "CodPag"));
					ds.Tables.Add(dtPag);
					DataTable dtPorto = data.GetTbPorto(LorleTec.Core.Conversions.ToString(dr, "CodPorto"));
					ds.Tables.Add(dtPorto);
					DataTable dtVett = data.GetTbVett(LorleTec.Core.Conversions.ToString(dr, "CodVett"));
					ds.Tables.Add(dtVett);
					DataTable dtCauTra = data.GetTbCauTra(LorleTec.Core.Conversions.ToString(dr, "CodCauTra"));
					ds.Tables.Add(dtCauTra);
					DataTable dtDocTipo = data.GetTbDocTipo(LorleTec.Core.Conversions.ToString(dr, "Tipo"));
					ds.Tables.Add(dtDocTipo);
					DataTable dtListini = data.GetTbListini(LorleTec.Core.Conversions.ToString(dr, "CodList"));
					ds.Tables.Add(dtListini);

					return ds;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					cn.Close();
				}
			}
		}

		/// <summary>
		/// Never returns null. The payment table is added even when empty, and the totals queries
		/// then run with AnaTipo and CodDest empty and AnaCod 0. The connection is closed in
		/// finally.
		/// </summary>
		internal static DataSet GetPrintDataTablePag(string pathDBOne, short az,
			short anno, string codAge, int nr)
		{
			DataSet ds = new DataSet();
			DbConnection cn = Shared.DataProvider.CreateConnection(Shared.GetConnectionString(pathDBOne));
			{
				cn.Open();
				try
				{
					az.ToString();
					Data data = new Data(cn, az);
					// Strutture per 1 stampa.
					DataTable dt = data.GetPagamenti(anno, codAge, nr);
					ds.Tables.Add(dt);

					int anaCod = 0;
					string anaTipo = "";
					string codDest = "";
					if (dt != null && dt.Rows.Count > 0)
					{
						anaCod = LorleTec.Core.Conversions.ToInt(dt.Rows[0], "AnaCod");
						anaTipo = LorleTec.Core.Conversions.ToString(dt.Rows[0], "AnaTipo");
						codDest = LorleTec.Core.Conversions.ToString(dt.Rows[0], "CodDest");
					}
					
					ds.Tables.Add(data.GetTotDdt(anaTipo, anaCod, codDest));
					ds.Tables.Add(data.GetTotFat(anaTipo, anaCod));
					ds.Tables.Add(data.GetTotFatPag(anaTipo, anaCod));
					ds.Tables.Add(data.GetTotIns(anaTipo, anaCod));
					ds.Tables.Add(data.GetTotPagIns(anaTipo, anaCod));

					return ds;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					cn.Close();
				}
			}
		}

		/// <summary>
		/// Builds the master table DistintaVersamento in memory as a single row holding the two
		/// command-line amounts, such as 120.00 and 35.50. It then adds the table that GetTbAgenti
		/// returns for the given code.
		/// </summary>
		internal DataSet GetPrintDataTableDiVers(string pathDbOne, short az,
			string diVersCodAge, decimal diVersImpPagDoc, decimal diVersImpPagSca)
		{
			DataSet ds = new DataSet();
			DbConnection cn = Shared.DataProvider.CreateConnection(Shared.GetConnectionString(pathDbOne));
			{
				cn.Open();
				try
				{
					az.ToString();
					Data data = new Data(cn, az);
					// Strutture per 1 stampa.
					DataTable dt = new DataTable("DistintaVersamento");
					dt.Columns.Add("ImpPagDoc", typeof(decimal));
					dt.Columns.Add("ImpPagSca", typeof(decimal));
					dt.Rows.Add(new object[] { diVersImpPagDoc, diVersImpPagSca });
					ds.Tables.Add(dt);

					ds.Tables.Add(data.GetTbAgenti(diVersCodAge));
					return ds;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					cn.Close();
				}
			}
		}

		/// <summary>
		/// Gives the directory of the running assembly, where the log file is written.
		/// </summary>
		internal static string ApplicationPath
		{
			get
			{
				// CodeBase is a file: URI; its local path is a plain file name on the device and here.
				string executablePath = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
				return executablePath;
			}
		}
		
		/// <summary>
		/// Reads a global option (no user, no area) named BriraRa.category.name, for example
		/// BriraRa.Globali.Gestione Lotti.
		/// </summary>
		internal string ReadOptionValue(string name, string defaultValue, string category)
		{
			// Returns defaultValue unless a matching row exists. Query errors are swallowed and
			// also leave the default, but a failure in Open happens before the try and propagates
			// to the caller.
			string value = defaultValue;
			using (DbConnection cn = Shared.DataProvider.CreateConnection(Shared.GetConnectionString(pathDbOne)))
			{
				cn.Open();
				try
				{
					string baseName = string.Format("BriraRa.{0}.{1}", category, name);
					string sel = "SELECT Val FROM Opzioni";
					// Only rows with no user and no area match, where an empty string or NULL both
					// count as none. If several rows match, ExecuteScalar takes the first column
					// of the first row.
					sel += " WHERE Nome = @Nome"
						+ " AND (Username = '' OR Username Is NULL) AND (Area = '' OR Area Is NULL)";
					DbCommand info = Shared.DataProvider.CreateCommand(sel, cn);
					DbParameter parNome = info.CreateParameter();
					parNome.ParameterName = "@Nome";
					parNome.Value = baseName;
					info.Parameters.Add(parNome);
					object val = info.ExecuteScalar();
					// ExecuteScalar returns null when no row matches. A NULL Val comes back as
					// DBNull, whose ToString is an empty string, so the default is then replaced
					// by "".
					if (val != null)
					{
						value = val.ToString();
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					cn.Close();
				}
			}
			return value;
		}
	}
}
