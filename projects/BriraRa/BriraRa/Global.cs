/*
 * Groups application-wide entry points: a lazily created Anag, the startup of barcode definitions,
 * the program's Main, and printing. Initialize parses two option strings into CodeDefinitions
 * appended to Barcode.Codes.Definitions, then passes OneData's barcode structure table to
 * Barcode.Initialize. Print builds a quoted argument string for MobilePrint.exe from the
 * configured report engine and the object to print. It runs that program and, if MobilePrint.log
 * exists afterwards, throws that file's text as an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using LorleTec.Core.Utils;
using LorleTec;
using LorleTec.Core;

namespace BriraRa
{
    public class Global
    {
        private static Anag anag;

        //------------------------------------------------------------------------------
        internal static Anag Anag
        {
            get
            {
                // Created on the first read and returned unchanged on later reads.
                if (anag == null)
                    anag = new Anag();

                return anag;
            }
        }

        //------------------------------------------------------------------------------
        internal static void Initialize()
        {
            // Legge le strutture per il barcó
            string bs = Shared.Options.ReadValue("Barcode 1", "", "BriraRa", "Globali").AsString;
            // Both option strings go through the same parser, and an empty value adds no
            // definition.
            ParseBarcodeStruct(bs);
            bs = Shared.Options.ReadValue("Barcode 2", "", "BriraRa", "Globali").AsString;
            ParseBarcodeStruct(bs);

            // Barcode.Initialize throws ArgumentException listing every table row it failed to
            // read.
            Barcode.Initialize(OneData.Data.GetTbStrBar());
        }

        /// <summary>
        /// Turns a header token followed by space-separated structure tokens into one
        /// CodeDefinition. For example, "V; A=1 B=2" gives variable length, separator ";" and
        /// structure "A=1B=2", while "F0 A=1" gives fixed length with pad char '0'.
        /// </summary>
        private static void ParseBarcodeStruct(string barcodeSettings)
        {
            // Questo non è lineare!
            // Analizza e legge una struttura nel seguente formato:
            // <tipo><lunghezza><sep> <struttura> 
            // <tipo><lunghezza> <struttura>
            // FF<padleft> <struttura>
            //            
            // Tipo                       Indica se la lunghezza è fissa (F) o variabile (V) o di un certo carattere (Fx)
            // Lunghezza                  Lunghezza di ogni campo - se il carattere nel campo 'Tipo' è impostato per lunghezza variabile
            //                            si deve anche specificare il carattere di separazione nel successivo campo 'Sep'
            // Sep                        Separatore di campi [Obsoleto - Resta per compatibilità]
            // struttura                   Dati corrispondenti a Codice=Descrizione per ogni codice

            // Sottoparametri
            //    padleft                 <fill char> Attiva il padleft dei parametri

            if (barcodeSettings == "" || barcodeSettings == null)
            {
                return;
            }

            string[] args = barcodeSettings.Split(' ');

            // A header with no structure after it, such as "V;", adds nothing.
            if (args.Length < 2)
            {
                return;
            }
            
            string[] sChecks = new string[2];

            sChecks[0] = args[0];

            // Prepara la struttura
            for (int i = 1; i < args.Length; i++)
            {
                // Tokens are joined with nothing between them, so their spaces are dropped; the
                // first += starts from null, which concatenation treats as empty.
                sChecks[1] += args[i];
            }

            // These values are kept when the header matches neither branch below: fixed length,
            // empty separator and pad char '\0'.
            BarcodeDefinitionTypes tipo = BarcodeDefinitionTypes.FixedLength;
            string sep = "";
            char padLeft = '\0';

            if (sChecks[0][0] == 'V')
            {
                tipo = BarcodeDefinitionTypes.VariableLength;

                // "V" alone names no separator, so the setting is ignored.
                if (sChecks[0].Length < 2)
                    return;

                // Only the header's second character is the separator, and any further characters
                // are ignored.
                sep = sChecks[0][1].ToString();
            }
            else if (sChecks[0][0] == 'F' && sChecks[0].Length > 1)
            {
                // For an 'F' header its second character becomes the pad char; "F" alone, or a
                // header starting with another letter, keeps '\0'.
                padLeft = sChecks[0][1];
            }

            CodeDefinition codeDef = new CodeDefinition(sChecks[1], tipo, sep);
            codeDef.PadLeft = padLeft;

            Barcode.Codes.Definitions.Add(codeDef);
        }

        // Punto di ingresso per l'applicazione (BusMobile.exe)
        internal static void Main(string[] args)
        {
            // Arguments and the form stack are stored in Shared before the main form runs.
            BriraRa.Shared.CommandOptions.args = args;
            BriraRa.Shared.fs = new BriraRa.FormsStack();
            try
            {
                BriraRa.Shared.fs.Run(new BriraRa.frmMain());
            }
            catch (Exception ex)
            {
                // Any exception escaping the form loop is shown with its message only, and Main
                // then returns.
                MessageBox.Show("Errore irreversibile: \r\n" + ex.Message, 
                                "Business Mobile",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Stop,
                                MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// The type of obj chooses the argument layout: Documenti, KeyScadenPag or DiVers. For any
        /// other type the argument string stays empty.
        /// </summary>
        public static void Print(int printPort, int NrCopies, string templateName, object obj)
        {
            string printerKind = "";
            string programName = "MobilePrint.exe";

            string parameters = "";

            switch (LorleTec.Core.Config.OptionGlobal.ReadReportEngine())
            {
                case LorleTec.Core.Config.OptionGlobal.OpzReportEngine.Ascii:
                    printerKind = "ascii_std_layout";
                    break;
                case LorleTec.Core.Config.OptionGlobal.OpzReportEngine.Termica:
                    printerKind = "thermal_std_layout:" + LorleTec.Core.Config.OptionGlobal.ReadReportDriver();
                    break;
                case LorleTec.Core.Config.OptionGlobal.OpzReportEngine.Engine:
                    // Tries template_<templateName>.xml in the profiles folder and then
                    // template.xml; if neither exists, the method throws before the printer
                    // program is started.
                    printerKind = Path.Combine(Shared.ProfilesRootPath, "template_" + templateName + ".xml");

                    if (!System.IO.File.Exists(printerKind))
                    {
                        printerKind = Path.Combine(Shared.ProfilesRootPath, "template.xml");
                    }

                    if (!System.IO.File.Exists(printerKind))
                    {
                        throw new Exception("File template inesistente:\n" + printerKind);
                    }

                    break;
                case LorleTec.Core.Config.OptionGlobal.OpzReportEngine.Custom:
                    printerKind = "custom_layout:" + LorleTec.Core.Config.OptionGlobal.ReadReportDriver();
                    // Only checks that the library is present; its path is not among the
                    // arguments.
                    string customDll = System.IO.Path.Combine(Shared.ProfilesRootPath, "Mobile.CustomReport.dll");

                    if (!System.IO.File.Exists(customDll))
                    {
                        throw new Exception(string.Format("Dll '{0}' inesistente", customDll));
                    }

                    break;
            }

            if (obj is Documenti)
            {
                Documenti doc = ((Documenti)obj);

                // Eleven quoted arguments: copies, port, printer kind, database path, profiles
                // path, "doc", and the document key. Copies below 1 become 1 (0 → 1), and an empty
                // Serie is sent as "<vuota>".
                parameters = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\" \"{8}\" \"{9}\" \"{10}\"",
                                            Math.Max(1, NrCopies),
                                            printPort,
                                            printerKind,
                                            Shared.GetCurrentParamAz.PathDb,
                                            Shared.ProfilesPath,
                                            "doc",
                                            doc.Az,
                                            doc.Tipo,
                                            doc.Anno,
                                            doc.Serie == "" ? "<vuota>" : doc.Serie,
                                            doc.Nr);
            }
            else if (obj is KeyScadenPag)
            {
                KeyScadenPag ksp = ((KeyScadenPag)obj);

                // Ten quoted arguments with a trailing space: after "pag" come the key's Az, Anno,
                // CodAge and Nr.
                parameters = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\" \"{8}\" \"{9}\" ",
                                            Math.Max(1, NrCopies),
                                            printPort,
                                            printerKind,
                                            Shared.GetCurrentParamAz.PathDb,
                                            Shared.ProfilesPath,
                                            "pag",
                                            ksp.Az,
                                            ksp.Anno,
                                            ksp.CodAge,
                                            ksp.Nr);
            }
            else if (obj is DiVers)
            {
                DiVers dv = ((DiVers)obj);

                // Company and CodAge come from the current company parameters. The amounts use the
                // invariant culture, so 12,5 is always sent as 12.5.
                parameters = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\" \"{8}\" \"{9}\" ",
                                            Math.Max(1, NrCopies),
                                            printPort,
                                            printerKind,
                                            Shared.GetCurrentParamAz.PathDb,
                                            Shared.ProfilesPath,
                                            "divers",
                                            Shared.GetCurrentParamAz.Cod,
                                            Shared.GetCurrentParamAz.CodAge,
                                            dv.ImpPagDoc.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                            dv.ImpPagSca.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            // A log left by an earlier run is deleted first, so any log present afterwards was
            // written during this run.
            string logPath = System.IO.Path.Combine(Shared.ApplicationPath, "MobilePrint.log");

            if (File.Exists(logPath))
            {
                File.Delete(logPath);
            }

            Shared.ExecuteProcess(Path.Combine(Shared.ApplicationPath, programName), parameters, "Stampa in corso...", true, true);

            if (File.Exists(logPath))
            {
                StreamReader sr = new StreamReader(logPath);

                using (sr)
                {
                    // The log's whole text becomes the exception message, and the using block
                    // closes the reader as the exception leaves it.
                    throw new Exception(sr.ReadToEnd());
                }
            }
        }
    }
}
