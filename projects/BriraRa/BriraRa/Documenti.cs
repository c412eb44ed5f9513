/*
 * Keeps one document in memory while it is edited. The DocTes header is copied into fields, the
 * DocRig rows stay in DataTables, and the current row is mirrored in a RigaDoc object. Callers set
 * Az, Tipo, Anno, Serie and Nr, call Leggi, and then change rows with NewRow, SaveRow and
 * DeleteRow, while UI handlers of MoveRow, CurrentRow and RemoveCurrentRow move through and remove
 * the rows. RicalcolaTotali and Validate derive the totals and run the customer and row checks.
 * SaveDoc and DeleteDoc write in one transaction, posting stock, customer totals, numerator and
 * budget as differences from the last saved values, and global options are read once into static
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;
using LorleTec.Core.Config;

namespace BriraRa
{
    /// <summary>
    /// Instances share state: the option fields and the kitExpanded flag are static, so every
    /// Documenti in the process sees the same values.
    /// </summary>
    public class Documenti
    {
        #region CONSTANTS
        /// <summary>
        /// Sentinel that Leggi puts in DepAliPrec. While DepAliPrec holds it, ValidateRiga skips
        /// the DepAli comparison, so the first saved row sets the value that later rows must match.
        /// </summary>
        private const string NOT_FILLED = "<NOT_FILLED>";
        #endregion CONSTANTS

        #region STATIC FIELDS
        /// <summary>
        /// Comma-and-space separated list of DocTes header column names, including the sync columns
        /// ReplUid, SyncUid and SyncSta that Cls2DbTes writes.
        /// </summary>
        public static string FieldNames = "Az, Tipo, Anno, Serie, Nr, DocTipo, Guid, Starec, DataIns, DataMod, UidIns, UidMod, AnaTipo, AnaCod, Data, Sco1, Sco2, ScoComm, ScoPag, CodBudget, ImpPag, DataPag, ImpOmag, TotOmag, TotImp, TotIva, Totale, TotMarOp, Abi, Cab, AbiDes, CabDes, CodPag, CodPorto, CodVett, CodDest, CodAge, CodList, CodSped, CodCauTra, Targa, DataCons, Note, FlgInvio, InvEmAge, NoFat, Evas, ReplUid, SyncUid, SyncSta, TotReso, TotColli, CodDocPro, StaDoc";
        /// <summary>
        /// Key columns of the header, row and row-detail tables. Each level extends the previous
        /// one by one column (Riga, then SubRiga), so a row belongs to its header through the first
        /// five values.
        /// </summary>
        public static string[] PrimaryKeyTes = new string[] { "Az", "Tipo", "Anno", "Serie", "Nr" };
        public static string[] PrimaryKeyRig = new string[] { "Az", "Tipo", "Anno", "Serie", "Nr", "Riga" };
        public static string[] PrimaryKeyRigdet = new string[] { "Az", "Tipo", "Anno", "Serie", "Nr", "Riga", "SubRiga" };

        /// <summary>
        /// Set by the first constructor after it has read every option below. Later instances skip
        /// the reads, so an option changed afterwards is only picked up if this flag goes back to
        /// false.
        /// </summary>
        public static bool OptionsInitialized = false;
        public static bool GesCodGCons = false;
        private static int gesLotti = 0;
        public static int GesKit = 0;
        private static int tipoRiord = 0; // 0 noOrdObb, 1 ordObbligatorio, 2 ordParziale
        /// <summary>
        /// True only while EsplodiKit runs. SaveRow checks it so that the component rows saved
        /// during an expansion are not expanded again. Because it is static, it is shared across
        /// instances.
        /// </summary>
        private static bool kitExpanded = false;
        private static bool propNoteCli = false;
        private static bool propQtaLotti = false;
        /// <summary>
        /// Both this default and the option default are on. When a row change has set
        /// totRowOutOfSync, CalcolaRiepilogoDatiDaRighe resets the colli count to 0 and adds up the
        /// row quantities only while this is true.
        /// </summary>
        private static bool propTotColli = true;
        private static int gestRiass = 0;
        /// <summary>
        /// Letters in this string switch on the automatic checks in ValidateCliente: 'I' for
        /// TotInsSosp, 'R' for TotRDScadDaData and 'F' for the fido check. The letters are ignored
        /// when bloccoClienteManuale is true.
        /// </summary>
        private static string bloccoCliente = "";
        /// <summary>
        /// Days subtracted from today in TotRDScadDaData, also shown in the ValidateCliente
        /// message. With 0 the cut-off is today.
        /// </summary>
        private static int ggEsposEntro = 0;
        /// <summary>
        /// The letters 'B', 'I', 'R' and 'F' here make MessageOrPassword raise UserPassword instead
        /// of UserMessage for the matching ValidateCliente check, so that check can be passed.
        /// </summary>
        private static string sbloccoCliente = "";
        /// <summary>
        /// When true, ValidateCliente takes anag.TipoBlocco as the reason for a block instead of
        /// computing insoluti, RD scadute and fido from the letters in bloccoCliente.
        /// </summary>
        private static bool bloccoClienteManuale = false;
        /// <summary>
        /// 0 turns off AssignPercResoAmmessa and ValidateResi. 2 makes an exceeded reso limit stop
        /// Validate, and any other non-zero value asks the user instead.
        /// </summary>
        private static int checkResi = 0;
        /// <summary>
        /// Copied into CodBudget of every new document by PropDatiTestata.
        /// </summary>
        private static string optionCodBudget = "";
        /// <summary>
        /// Upper-cased when read. When it is not empty, PropDatiCliente skips the destination and
        /// customer agent lookup and uses Shared.Agenti.Cod.
        /// </summary>
        private static string gesSuperAgente = "";

        /// <summary>
        /// Created on first use by GetWeekOfYear and then shared by all instances.
        /// </summary>
        private static System.Globalization.GregorianCalendar _gc = null;
        #endregion STATIC FIELDS

        #region ENUM
        /// <summary>
        /// Callback signatures for the events below. The out parameters of OnUserQuestion and
        /// OnUserPassword are how a handler passes the user's answer back to Validate and
        /// MessageOrPassword.
        /// </summary>
        public delegate void OnRowChanged(RigaDoc riga);
        public delegate void OnRowImpChanged();
        public delegate void OnTotChanged();
        public delegate void OnPagChanged();
        public delegate void OnResoChanged();
        public delegate void OnFieldChanged(string name, Object value);
        public delegate void OnUserMessage(string message);
        public delegate void OnUserQuestion(string message, out bool proceed);
        public delegate void OnUserPassword(string message, out bool valid);
        public delegate void OnHeaderChanged();
        public delegate void OnVisNoteCliente(OptionGlobal.OpzVisNoteCli tipo, string nota, string anatipo, int anacod);

        /// <summary>
        /// Result of ValidateCliente. Validate rejects anything other than Valido, while the AnaCod
        /// setter undoes the customer change only on Bloccante.
        /// </summary>
        public enum FlagValidate
        {
            Valido = 0,
            NonValido = 1,
            Bloccante = 2
        }

        /// <summary>
        /// Byte values stored in StaDoc. Cls2DbTes writes Normale as DBNull. MessageOrPassword sets
        /// Sospeso when a password is accepted, and Sospeso makes ValidateCliente skip its
        /// insoluti, RD and fido checks.
        /// </summary>
        public class FlagStatoDoc
        {
            public static readonly byte Normale = 0;
            public static readonly byte Confermato = 1;
            public static readonly byte Sospeso = 2;
        }

        /// <summary>
        /// Values combine as bits: Fax 1, EMail 2 and Stampa 4, so StampaFaxEmail is 4 + 2 + 1 = 7.
        /// Cls2DbTes stores Nessuno as DBNull.
        /// </summary>
        public class FlagInvio
        {
            public static readonly byte Nessuno = 0;
            public static readonly byte Fax = 1;
            public static readonly byte EMail = 2;
            public static readonly byte FaxEmail = 3;
            public static readonly byte Stampa = 4;
            public static readonly byte StampaFax = 5;
            public static readonly byte StampaEmail = 6;
            public static readonly byte StampaFaxEmail = 7;
        }
        #endregion ENUM

        #region Event
        /// <summary>
        /// Most events are raised only after a null check. TotChanged, PagChanged and ResoChanged,
        /// RowChanged in CurrentRowChanged and riga_RowValueChanged, and RowImpChanged in
        /// riga_RowImpChanged are invoked directly, so they need a subscriber before totals are
        /// recalculated or rows are loaded.
        /// </summary>
        public event OnRowChanged RowChanged;
        public event OnRowImpChanged RowImpChanged;
        public event OnTotChanged TotChanged;
        public event OnPagChanged PagChanged;
        public event OnResoChanged ResoChanged;
        public event OnFieldChanged FieldChanged;
        public event OnUserMessage UserMessage;
        public event OnUserQuestion UserQuestion;
        public event OnUserPassword UserPassword;
        public event OnHeaderChanged HeaderChanged;
        public event OnVisNoteCliente VisNoteCliente;
        /// <summary>
        /// Row navigation is handled by the UI. MoveRow asks the handler to reposition, CurrentRow
        /// asks it to fill CurrentPosition and CurrentDataRow in the args, and RemoveCurrentRow
        /// asks it to delete the current row. Without a CurrentRow handler the position stays -1,
        /// and Db2ClsRig and Cls2DbRig then do nothing.
        /// </summary>
        public event EventHandler<RowEventArgs> MoveRow;
        public event EventHandler<RowEventArgs> CurrentRow;
        public event EventHandler<RowEventArgs> RemoveCurrentRow;
        #endregion Event

        #region EXCEPTION
        /// <summary>
        /// Thrown by Leggi when a new document's key already has a header in DocTes.
        /// </summary>
        public class ExistDocException : Exception
        {
            public ExistDocException() : base() { }
            public ExistDocException(string message) : base(message) { }
        }

        /// <summary>
        /// Thrown by Leggi, SaveDoc and DeleteDoc when SyncSta is 2, or when a partly delivered OV
        /// document is locked by option. Leggi also throws it, with a warning text, for the
        /// non-blocking setting.
        /// </summary>
        public class LockDocException : Exception
        {
            public LockDocException() : base() { }
            public LockDocException(string message) : base(message) { }
        }

        /// <summary>
        /// Thrown by Leggi when an existing document's header is not found.
        /// </summary>
        public class NotExistDocException : Exception
        {
            public NotExistDocException() : base() { }
            public NotExistDocException(string message) : base(message) { }
        }
        #endregion EXCEPTION

        #region EVENT ARGS
        /// <summary>
        /// Carries a request to the MoveRow handler in Direction and Position. For CurrentRow it
        /// carries back the handler's answer in CurrentPosition and CurrentDataRow.
        /// </summary>
        public class RowEventArgs : EventArgs
        {
            public enum DirectionPosition
            {
                First,
                Next,
                Previous,
                Last,
                To
            }

            public int Position { get; set; }
            public int CurrentPosition { get; set; }
            public DataRow CurrentDataRow { get; set; }
            public DirectionPosition Direction { get; set; }

            public RowEventArgs() : this(0) { }

            /// <summary>
            /// A CurrentPosition of -1 means no current row; callers test for it after a CurrentRow
            /// handler has had the chance to fill it in.
            /// </summary>
            public RowEventArgs(int position)
            {
                CurrentDataRow = null;
                CurrentPosition = -1;
                Position = position;
                Direction = DirectionPosition.To;
            }

            /// <summary>
            /// Used for First, Next, Previous and Last moves; Position stays 0.
            /// </summary>
            public RowEventArgs(DirectionPosition direction)
            {
                CurrentDataRow = null;
                CurrentPosition = -1;
                Position = 0;
                Direction = direction;
            }
        }
        #endregion EVENT ARGS

        #region STRUCT
        /// <summary>
        /// Key of a document header, matching PrimaryKeyTes. Being a class, ValidateKey can change
        /// Nr in the caller's instance.
        /// </summary>
        public class KeyDoc
        {
            public Int16 Az;
            public string Tipo;
            public Int16 Anno;
            public string Serie;
            public int Nr;
        }
        #endregion STRUCT

        #region STATIC FUNCTIONS of SEARCH
        /// <summary>
        /// Shows frmZoom over DocTes left-joined to Anag and returns the key of the selected row,
        /// or null when the dialog is not closed with OK. The customer filter is added only when
        /// anatipo is non-empty and anacod is non-zero together, so passing just one of them lists
        /// every document of the company.
        /// </summary>
        public static KeyDoc Zoom(string anatipo, int anacod)
        {
            // Tipo is aliased as TipoDoc. The grid profile uses that alias, and so does the KeyDoc
            // built from the selected row.
            string select = "t.Tipo as TipoDoc, t.Anno, t.Serie, t.Nr, t.DocTipo, t.AnaTipo, t.AnaCod, a.RagSoc, t.Data,";
            select += " t.Sco1, t.Sco2, t.ScoComm, t.ScoPag, t.CodBudget, t.ImpOmag, t.ImpPag, t.DataPag, t.TotReso, t.TotOmag, t.TotImp, t.TotIva, t.Totale,";
            select += " t.TotMarOp, t.Abi, t.Cab, t.AbiDes, t.CabDes, t.CodPag, t.CodPorto, t.CodVett, t.CodDest, t.CodAge, t.CodList,";
            select += " t.CodSped, t.CodCauTra, t.Targa, t.DataCons, t.Note, t.FlgInvio, t.InvEmAge, t.NoFat, t.Evas, t.StaDoc, t.Starec";

            string from = @"SELECT " + select + " FROM DocTes t";
            // The LEFT JOIN keeps documents whose customer is missing from Anag; RagSoc is then
            // null for them.
            from += @" LEFT JOIN Anag a ON t.Az = a.Az AND t.AnaTipo = a.Tipo AND t.AnaCod = a.Cod";
            from += @" WHERE t.Az = " + Conversions.ToSql(Shared.AZIENDA);
            if (anatipo != string.Empty && anacod != 0)
            {
                from += @" AND t.AnaTipo = " + Conversions.ToSql(anatipo) + " AND t.AnaCod = " + Conversions.ToSql(anacod);
            }

            ProfileGrid pg = new ProfileGrid("DocTes");
            // Each AddField name must match an alias in the select list. Fields given without
            // FieldOptions.Visible are added but not marked visible.
            pg.AddField("TipoDoc", "Tipo", ProfileGrid.FieldOptions.Visible).AddField("Anno", "Anno", ProfileGrid.FieldOptions.Visible).AddField("Serie", "Serie", ProfileGrid.FieldOptions.Visible).AddField("Nr", "Nr", ProfileGrid.FieldOptions.Visible).AddField("DocTipo", "Doc. tipo").AddField("AnaTipo", "Tipo C/F").AddField("AnaCod", "Cod. C/F", ProfileGrid.FieldOptions.Visible).AddField("RagSoc", "Ragione sociale", ProfileGrid.FieldOptions.Visible).AddField("Data", "Data", ProfileGrid.FieldOptions.Visible).AddField("Sco1", "Sco% 1").AddField("Sco2", "Sco% 2").AddField("ScoComm", "Sco% Comm.").AddField("ScoPag", "Sco% Pag.").AddField("CodBudget", "Budget").AddField("ImpOmag", "Tot. imp. omag").AddField("ImpPag", "Tot. pag.").AddField("DataPag", "Data pag.").AddField("TotReso", "Tot. reso", ProfileGrid.FieldOptions.Visible).AddField("TotOmag", "Tot. omag.", ProfileGrid.FieldOptions.Visible).AddField("TotImp", "Tot. impon.", ProfileGrid.FieldOptions.Visible).AddField("TotIva", "Tot. Iva", ProfileGrid.FieldOptions.Visible).AddField("Totale", "Totale", ProfileGrid.FieldOptions.Visible).AddField("TotMarOp", "Tot. mar. op.", ProfileGrid.FieldOptions.Visible).AddField("Abi", "ABI").AddField("Cab", "CAB").AddField("AbiDes", "Des. ABI").AddField("CabDes", "Des. CAB").AddField("CodPag", "Pagam.").AddField("CodPorto", "Porto").AddField("CodVett", "Vettore").AddField("CodDest", "Destin.").AddField("CodAge", "Agente").AddField("CodList", "Listino").AddField("CodSped", "Spediz.").AddField("CodCauTra", "Caus. trasp.").AddField("Targa", "Targa").AddField("DataCons", "Data cons.").AddField("Note", "Note").AddField("FlgInvio", "Tipo invio").AddField("InvEmAge", "Email ag.").AddField("NoFat", "Non fatt.").AddField("Evas", "Evas").AddField("StaDoc", "Stato doc.").AddField("Starec", "Stato rec.");
            pg.DefaultSearchField = "t.Nr";
            pg.SortField = "t.Nr";

            // The last argument is the initial order: newest date first, then type, year and
            // series, then number from highest to lowest.
            frmZoom frm = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), new object[] { pg, from, "t.Data DESC, t.Tipo, t.Anno, t.Serie, t.Nr DESC" });
            frm.saveFunctionName = "Documenti";

            // Shared.fs.Pop is called on both branches, so the pushed form is removed from the
            // stack before returning.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                DataRow row = frm.GetSelectedValue();
                Shared.fs.Pop();
                // Az comes from Shared.AZIENDA rather than from the row, because the query already
                // filters on that company.
                return new KeyDoc { 
                    Az = Shared.AZIENDA, 
                    Tipo = Conversions.ToString(row, "TipoDoc"), 
                    Anno = Conversions.ToShort(row, "Anno"), 
                    Serie = Conversions.ToString(row, "Serie"), 
                    Nr = Conversions.ToInt(row, "Nr") 
                };
            }
            else
            {
                Shared.fs.Pop();
                return null;
            }
        }

        /// <summary>
        /// Searches the documents of all customers.
        /// </summary>
        public static KeyDoc Zoom()
        {
            return Zoom(string.Empty, 0);
        }
        #endregion STATIC FUNCTIONS of SEARCH

        #region PROPERTY OPTION
        public int OPT_GestioneRiass { get { return gestRiass; } }
        public string OPT_BloccoCLiente { get { return bloccoCliente; } }
        public int OPT_GestioneLotti { get { return gesLotti; } }
        public int OPT_TipoRiordine { get { return tipoRiord; } }

        /// <summary>
        /// Valori di OPT_GestioneLotti (opzione "Gestione lotti"): 1 come in Business, cioè per
        /// gli articoli a lotti; 3 sempre, con richiesta automatica.
        /// </summary>
        public static class OPZ_LOTTI
        {
            public const int Manuale = 1;
            public const int Automatica = 3;
        }
        #endregion PROPERTY OPTION
        
        #region DATA MEMBERS
        /// <summary>
        /// Key fields that Leggi uses to find the document, so they must be set before calling it.
        /// For an existing document Db2ClsTes then rewrites them from the loaded header row.
        /// </summary>
        public short Az;
        public string Tipo;
        public Int16 Anno;
        public string Serie;
        public int Nr;
        public byte Starec;
        /// <summary>
        /// Keeps the loaded value until Cls2DbTes gives a new document a fresh Guid.
        /// </summary>
        private Guid guid;
        public DateTime DataIns;
        public DateTime DataMod;
        public string UidIns;
        public string UidMod;
        /// <summary>
        /// Incasso entries whose totals Scaden.GetTotIncasso turns into ImpPagFat and ImpPagIns in
        /// CalcolaPagamenti. IncassoFatture is also subtracted in TotRDScad and TotRDScadDaData,
        /// and Leggi clears both lists.
        /// </summary>
        public ArrayList IncassoFatture = new ArrayList();
        public ArrayList IncassoInsoluto = new ArrayList();
        
        private DateTime dataDoc;
        // sconti di testata
        private decimal sco1;
        /// <summary>
        /// A public field, unlike sco1 and scoComm, so assigning it does not reprice the rows.
        /// RicalcoloImportiRighe still passes it to RigaDoc.CalcolaTotProv on the next repricing.
        /// </summary>
        public decimal Sco2;
        private decimal scoComm;

        // Pagamento
        private decimal scoPag;
        public decimal ImpPag;
        public DateTime DataPag;
        
        // Totali documento
        public decimal TotReso;
        /// <summary>
        /// Header totals: Db2ClsTes loads them and RicalcolaTotali rebuilds them from the rows.
        /// Db2ClsTes also copies the loaded values into the prec fields, so SaveDoc posts only the
        /// difference.
        /// </summary>
        public decimal ImpOmag;
        public decimal TotOmag;
        public decimal TotImp;        
        public decimal TotIva;
        public decimal TotDoc;
        public int TotColli;
        public decimal TotProv1;
        public decimal TotMarOp;

        // ABI/CAB
        public int Abi;
        public int Cab;
        public string AbiDes;
        public string CabDes;
        
        // Dati T.Tes
        private string codAge; 
        private string codPag;
        public string CodPorto;
        public string CodVett;
        public string CodList;
        public byte CodSped;
        public string CodCauTra;
        public string Note;
        public byte FlgInvio;
        public bool InvEmAge;
        public bool NoFat;
        public string Evas;
        public string Targa;
        public byte StaDoc;

        // Deperibilita'
        public string DepAliPrec;

        // Totali scadenze-incassi
        public decimal TotDocDaPag;
        /// <summary>
        /// Outputs of CalcolaPagamenti. Cls2DbTes does not write them to DocTes, but
        /// StampaAggiornaTotali passes several of them to the print totals.
        /// </summary>
        public decimal TotDdtSosp;
        public decimal TotFatSosp;
        public decimal TotInsSosp;
        public decimal TotSosp;
        public decimal ImpPagFat;
        public decimal ImpPagIns;
        public decimal TotPag;
        /// <summary>
        /// Added to ImpPag in TotImpPag. Leggi sets it to 0.
        /// </summary>
        public decimal ImpPagSosp;

        // Fido
        public decimal FidoResiduo;

        // Resi
        public decimal MaxResoAmmesso;
        public decimal ResUti;
        #endregion DATA MEMBERS

        #region PRIVATE FIELDS
        private string codDocPro;
        private string anaTipo;
        private int anaCod;
        private string codDest;
        /// <summary>
        /// Starts as "" so the IsNullOrEmpty checks in the DataCons and CodDest setters propose a
        /// code the first time.
        /// </summary>
        private string codGCons = "";
        private string codbudget;
        private DateTime dataCons;

        /// <summary>
        /// Read from TbAzienda in Db2ClsTes. RicalcolaTotali uses it for TotMarOp, and
        /// ValidateMargineOperativo skips its check when it is 0.
        /// </summary>
        private decimal percMar;
        /// <summary>
        /// budgetTot and budgetResiduo are filled through ref by Budget.GetBudget. BudgetResiduo
        /// adjusts budgetResiduo by the change in TotOmag since the last save.
        /// </summary>
        private decimal budgetTot;
        private decimal budgetResiduo;
        /// <summary>
        /// Totals as last loaded or saved. SaveDoc posts the differences against them and DeleteDoc
        /// reverses them, so they must match what the database holds.
        /// </summary>
        private decimal precTotOmag, precTot, precImpPag, precTotImp, precTotReso;
        /// <summary>
        /// Percentage from AssignPercResoAmmessa that CalcolaMaxResoAmmesso applies to the
        /// customer's totals.
        /// </summary>
        private decimal percResoAmmesso;

        // Dati operazioni precedenti
        // causale righe
        public string CodCauPrec;
        // magazzino riga
        public int CodMagPrec;
        // causale contropartita riga
        public string CodCauContrPrec;
        // magazzino codontropartita riga
        public int CodMagContrPrec;

        /// <summary>
        /// Set by PropDatiCliente just before it assigns CodDocPro, so the CodDocPro setter keeps
        /// the current customer instead of taking AnaTipo and AnaCod from tbDocPro. The setter
        /// clears it only when CodDocPro really changes outside init.
        /// </summary>
        private bool codDocProDaCliente;
        
        // IsDirty
        public bool IsDirty;
        /// <summary>
        /// Set by SaveRow and DeleteRow. While it is true, CalcolaRiepilogoDatiDaRighe recounts
        /// TotColli from row quantities and then clears it. It starts true, but Leggi clears it, so
        /// a loaded document keeps its stored TotColli until a row changes.
        /// </summary>
        private bool totRowOutOfSync = true;
        #endregion PRIVATE FIELDS

        #region PRIVATE VARS
        private OneData data;
        private Anag anag;
        private TbDocPro tbDocPro;
        private TbDocTipo tbDocTipo;
        private TbPaga tbPaga;
        
        /// <summary>
        /// After Leggi this holds exactly one header row; Db2ClsTes and Cls2DbTes read and write
        /// Rows[0].
        /// </summary>
        private DataTable dttes;
        /// <summary>
        /// Rows stay here with RowState Deleted after removal, so UpdateProgMag can reverse them.
        /// The counting and total loops therefore skip deleted rows.
        /// </summary>
        private DataTable dtrig;
        /// <summary>
        /// Filled only when gesLotti is not 0; otherwise it stays null and is passed as such to
        /// SaveMobDoc.
        /// </summary>
        private DataTable dtLotti; // se lotti

        /// <summary>
        /// RigaDoc of the current row. Db2ClsRig creates a new one each time the current row
        /// changes, and it is null until the first row is loaded.
        /// </summary>
        private RigaDoc riga;

        private bool newdoc;
        /// <summary>
        /// True while the row at addnewidx is a blank row added by NewRow and not yet saved;
        /// CancelNewRow removes it.
        /// </summary>
        private bool inaddnew;
        private bool propDefQta = true;
        /// <summary>
        /// True while NewRow or OrderCurrentRow move rows, so CurrentRowChanged and CancelAddNew do
        /// not throw away the row being added.
        /// </summary>
        private bool SuspendEventRow = false;
        /// <summary>
        /// Index in the Riga-sorted dtrig.DefaultView of the pending new row.
        /// </summary>
        private int addnewidx = 0;

        /// <summary>
        /// Riga number for the next new row. Leggi sets it one above the highest stored Riga, and
        /// SaveRow adds one for each new row saved.
        /// </summary>
        private int countrow = 0;

        /// <summary>
        /// True between BeginInit and EndInit while Db2ClsTes copies the header. The property
        /// setters then skip their lookups and side effects.
        /// </summary>
        private bool init = false;
        #endregion PRIVATE VARS

        #region CONSTRUCTORS
        /// <summary>
        /// Uses the shared OneData.Data connection.
        /// </summary>
        public Documenti() : this(OneData.Data) { }
        
        public Documenti(OneData data)
        {
            this.data = data;

            // The lookup objects share this instance's OneData, so they take part in the same data
            // access as the document.
            anag = new Anag(data);
            tbDocTipo = new TbDocTipo(data);
            tbDocPro = new TbDocPro(data);
            tbPaga = new TbPaga(data);

            // Every option comes from the Globali section of BriraRa. OptionsInitialized is set
            // only after the last read, so an exception in any read leaves it false and the next
            // instance reads all options again.
            if (!Documenti.OptionsInitialized)
            {
                Documenti.gesLotti = Shared.Options.ReadValue("Gestione Lotti", "0", "BriraRa", new string[] { "Globali" }).AsInt;
                Documenti.GesCodGCons = Shared.Options.ReadValue("Gest. gruppi cons.", "0", "BriraRa", new string[] { "Globali" }).AsInt != 0;
                Documenti.GesKit = Shared.Options.ReadValue("Abilita Kit", "0", "BriraRa", new string[] { "Globali" }).AsInt;
                Documenti.propNoteCli = Shared.Options.ReadValue("Prop. note cliente", 0, "BriraRa", new string[] { "Globali" }).AsInt != 0;
                Documenti.propQtaLotti = Shared.Options.ReadValue("Prop. qta lotti", 0, "BriraRa", new string[] { "Globali" }).AsInt != 0;
                Documenti.gestRiass = Shared.Options.ReadValue("Abilita Riass.", "0", "BriraRa", new string[] { "Globali" }).AsInt;
                Documenti.bloccoCliente = Shared.Options.ReadValue("Blocco cliente", "", "BriraRa", new string[] { "Globali" }).AsString;
                Documenti.ggEsposEntro = Shared.Options.ReadValue("GG espos entro", 0, "BriraRa", new string[] { "Globali" }).AsInt;
                Documenti.sbloccoCliente = Shared.Options.ReadValue("Blocco OTP", "", "BriraRa", new string[] { "Globali" }).AsString;
                Documenti.bloccoClienteManuale = Shared.Options.ReadValue("Blocco cliente man", 0, "BriraRa", new string[] { "Globali" }).AsInt != 0;

                Documenti.tipoRiord = Shared.Options.ReadValue("Tipo riordino", 0, "BriraRa", new string[] { "Globali" }).AsInt;
                Documenti.checkResi = Shared.Options.ReadValue("Controllo resi", 0, "BriraRa", new string[] { "Globali" }).AsInt;
                Documenti.propTotColli = Shared.Options.ReadValue("Prop. tot. colli", 1, "BriraRa", new string[] { "Globali" }).AsInt != 0;
                Documenti.optionCodBudget = Shared.Options.ReadValue("Gestione Budget", "", "BriraRa", new string[] { "Globali" }).AsString;
                Documenti.gesSuperAgente = Shared.Options.ReadValue("Gestione superagente", "", "BriraRa", new string[] { "Globali" }).AsString.ToUpper();
                Documenti.OptionsInitialized = true;
            }
        }
        #endregion CONSTRUCTORS

        #region SPECIAL PROPERTIES

        #region PROPERTIES CALCULATE
        /// <summary>
        /// The private setter is used only by PropDatiCliente, DataCons and CodDest. When a new row
        /// is pending and that row's DataCons equals the header dataCons, the new code is also
        /// copied to the row; rows with a different DataCons keep their own code.
        /// </summary>
        public string CodGCons
        {
            get { return this.codGCons; }
            private set 
            {
                if (this.codGCons != value)
                {
                    this.codGCons = value;

                    if (this.InAddNew && this.riga.DataCons == dataCons)
                    {
                        this.riga.CodGCons = this.codGCons;
                    }
                }
            }
        }

        /// <summary>
        /// A changed value reprices every live row through RicalcoloImportiRighe. Db2ClsTes writes
        /// scoComm directly, so loading a document does not reprice it.
        /// </summary>
        public decimal ScoComm
        {
            get { return this.scoComm; }
            set
            {
                if (this.scoComm != value)
                {
                    this.scoComm = value;
                    this.RicalcoloImportiRighe();
                }
            }
        }

        /// <summary>
        /// Unlike ScoComm and Sco1, a change here does not reprice the rows.
        /// </summary>
        public decimal ScoPag
        {
            get { return this.scoPag; }
            set
            {
                if (this.scoPag != value)
                {
                    this.scoPag = value;
                }
            }
        }

        /// <summary>
        /// A changed value reprices every live row; Db2ClsTes bypasses this by writing sco1
        /// directly.
        /// </summary>
        public decimal Sco1
        {
            get { return this.sco1; }
            set
            {
                if (this.sco1 != value)
                {
                    this.sco1 = value;
                    this.RicalcoloImportiRighe();
                }
            }
        }
        #endregion PROPERTIES CALCULATE
        #endregion SPECIAL PROPERTIES

        #region STATIC FUNCTION
        public static bool CheckIfExist(OneData data, KeyDoc key)
        {
            // key.Az is not passed; only type, year, series and number reach
            // OneData.CheckDocument.
            return data.CheckDocument(key.Tipo, key.Anno, key.Serie, key.Nr);
        }

        public static int GetMaxNr(OneData data, string tipo, Int16 anno, string serie)
        {
            return data.GetDocTes_MaxNr(tipo, anno, serie);
        }

        /// <summary>
        /// Reads SyncSta of the header: 2 makes the document not modifiable, and any other value
        /// allows changes. Cls2DbTes stores 2 when Shared.Agenti.PrivDoc is 0, so such a document
        /// is locked once it has been saved.
        /// </summary>
        public static bool IsModificable(KeyDoc key)
        {
            string sql = "SELECT SyncSta FROM DocTes WHERE ";
            sql += "Az = " + Conversions.ToSql(Shared.AZIENDA) + " and tipo = " + Conversions.ToSql(key.Tipo) + " and ";
            sql += "anno = " + Conversions.ToSql(key.Anno) + " and serie = " + Conversions.ToSql(key.Serie) + " and ";
            sql += "nr = " + Conversions.ToSql(key.Nr);
            int sincsta = OneData.Data.ExecuteScalarInt(sql);
            if (sincsta == 2) return false;
            return true;
        }

        public static bool IsModificable(string tipo, Int16 anno, string serie, int nr)
        {
            // Az is left unset, since the query in the KeyDoc overload filters on Shared.AZIENDA.
            KeyDoc key = new KeyDoc { Tipo = tipo, Anno = anno, Serie = serie, Nr = nr };
            return IsModificable(key);
        }

        public static bool IsPartialDelivered(string tipo, Int16 anno, string serie, int nr)
        {
            KeyDoc key = new KeyDoc { Tipo = tipo, Anno = anno, Serie = serie, Nr = nr };
            return IsPartialDelivered(key);
        }

        /// <summary>
        /// Adds up QtaEvas over all rows of the document, with COALESCE counting missing values as
        /// 0. Any non-zero sum, for example 0 + 3 = 3 or a negative total, counts as partly
        /// delivered.
        /// </summary>
        public static bool IsPartialDelivered(KeyDoc key)
        {
            string sql = "SELECT SUM(COALESCE(QtaEvas, 0)) FROM DocRig WHERE ";
            sql += "Az = " + Conversions.ToSql(Shared.AZIENDA) + " and tipo = " + Conversions.ToSql(key.Tipo) + " and ";
            sql += "anno = " + Conversions.ToSql(key.Anno) + " and serie = " + Conversions.ToSql(key.Serie) + " and ";
            sql += "nr = " + Conversions.ToSql(key.Nr);
            decimal evas = OneData.Data.ExecuteScalarDecimal(sql);
            if (evas != 0) return true;
            return false;
        }

        public static Documenti.KeyDoc NewDoc()
        {
            // Shows frmNewDoc and returns the key it built, or null if the dialog was not
            // confirmed; the form is popped on both branches.
            frmNewDoc frm = (frmNewDoc)Shared.fs.PushForm(typeof(frmNewDoc), new object[0]);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                Documenti.KeyDoc key = frm.ReturnKey;
                Shared.fs.Pop();
                return key;
            }
            else
            {
                Shared.fs.Pop();
                return null;
            }
        }

        /// <summary>
        /// Builds the key without a dialog when a type is given and the agent holds the privilege
        /// for it; otherwise it falls back to frmNewDoc. The year is the current one, the series
        /// comes from PropSerie and the number follows the numerator. Errors are reported through
        /// Shared.HandleError and give null, as does a key rejected by ValidateKey.
        /// </summary>
        public static Documenti.KeyDoc NewDoc(string codDocTipo)
        {
            if (codDocTipo == "" || !Shared.Agenti.HasPrivDocTipo(codDocTipo))
                return NewDoc();

            try
            {
                OneData data = OneData.Data;
                KeyDoc key = new KeyDoc();
                TbDocTipo tbTipoDoc = new TbDocTipo(data);
                TbNume tbNume = new TbNume(data);

                key.Az = Shared.AZIENDA;
                key.Tipo = codDocTipo;
                key.Anno = (Int16)DateTime.Now.Year;
                key.Serie = Documenti.PropSerie(data, key.Tipo);

                if (!tbTipoDoc.Leggi(key.Tipo))
                    throw new Exception("Tipo documento inesistente: " + key.Tipo);

                tbNume.Cod = tbTipoDoc.CodNume;
                tbNume.Anno = key.Anno;
                tbNume.Serie = key.Serie;
                if (!tbNume.Leggi())
                    throw new Exception(string.Format("Numeratore inesistente: tipo={0} anno={1} serie={2}", key.Tipo, key.Anno, key.Serie));

                // A numerator at 41 proposes Nr 42; ValidateKey may still raise it if 42 is
                // already used.
                key.Nr = tbNume.Nr + 1;
                if (ValidateKey(data, key, tbNume.Nr, tbNume.Data))
                    return key;
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
            return null;
        }

        // Verifico se doc e' gia' presente
        // se presente copio l' ultimo + 1 e salvo.
        // Verifico che la data odierna sia superiore a quella 
        // dell'ultimo doc, in caso contrario emetto un messaggio.
        public static bool ValidateKey(OneData data, KeyDoc key, int nrNume, DateTime dataNume)
        {
            // When the key exists and its Nr is not above the highest stored number, the user may
            // accept max + 1 and the method returns true. For example, with 42 taken and max 45
            // the key becomes 46; declining returns false. An existing key whose Nr is above max
            // is rejected with a message.
            if (CheckIfExist(data, key))
            {
                int max = GetMaxNr(data, key.Tipo, key.Anno, key.Serie);
                if (key.Nr <= max)
                {
                    if (MessageBox.Show("Documento esistente.\nPropongo il numero doc. più alto?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        key.Nr = max + 1;
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    MessageBox.Show("Documento esistente.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    return false;
                }
            }
            else if (dataNume > DateTime.Now.Date)
            {
                MessageBox.Show("La data odierna non  coerente con l'ultimo documento emesso.\nUltimo nr: " + nrNume.ToString() + "\nUltima data: " + dataNume.ToString(FormatToVideo.FORMAT_DATETIME), "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }

            return true;
        }

        // Propone la serie in questo ordine:
        // serie documento;
        // serie agente;
        // serie magazzino principale
        public static string PropSerie(OneData data, string tipoDoc)
        {
            string serie = "";
            // Each fallback applies only while the series is still empty. An exception at any step
            // is reported, and whatever series was found so far is returned.
            try
            {
                TbDocTipo tbTipoDoc = new TbDocTipo(data);
                tbTipoDoc.Leggi(tipoDoc);
                serie = tbTipoDoc.PropSerie;
                if (serie == string.Empty)
                    serie = Shared.Agenti.PropSerie;
                if (serie == string.Empty)
                    serie = Shared.Magaz.PropSerie;
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
            return serie;
        }

        #endregion STATIC FUNCTION

        #region ADDED USER FUNCTION
        private int GetMaxNr()
        {
            // Gives the number for the next row: one above the highest stored Riga, so with rows 1
            // to 5 stored it returns 6.
            return data.GetDocRig_MaxRiga(this.Tipo, this.Anno, this.Serie, this.Nr) + 1;
        }

        public int NrRiga
        {
            get 
            {
                // Returns the current row's own Riga when it has one, otherwise countrow, the
                // number the next new row receives.
                if (this.riga.Riga != 0)
                    return this.riga.Riga;
                else
                    return this.countrow;
            }
        }
        #endregion ADDED USER FUNCTION

        #region DB->OBJECT
        /// <summary>
        /// For a new key it requires that neither header nor rows exist, adds a header row holding
        /// only the key and fills in defaults. For an existing key it requires both and reads the
        /// lookup tables for the stored codes. The lock checks run last and throw LockDocException
        /// after all state is loaded, so a caller that catches it still holds a filled object.
        /// </summary>
        public void Leggi(bool newdoc, string formCallAnaTipo, int formCallAnaCod)
        {
            // Every derived total and carried-over row value is reset, so reusing an instance for
            // another document does not keep the previous document's figures.
            this.newdoc = newdoc;
            budgetTot = 0;
            budgetResiduo = 0;
            precTotOmag = 0;
            precTot = 0;
            precImpPag = 0;
            precTotImp = 0;
            precTotReso = 0;
            ImpPagSosp = 0;
            FidoResiduo = 0;
            percResoAmmesso = 0;
            MaxResoAmmesso = 0;
            ResUti = 0;
            CodCauPrec = string.Empty;
            CodMagPrec = 0;
            CodCauContrPrec = string.Empty;
            CodMagContrPrec = 0;
            DepAliPrec = NOT_FILLED;
            IncassoFatture.Clear();
            IncassoInsoluto.Clear();
            TotDocDaPag = 0;
            TotDdtSosp = 0;
            TotFatSosp = 0;
            TotInsSosp = 0;
            TotSosp = 0;
            ImpPagFat = 0;
            ImpPagIns = 0;
            TotPag = 0;
            ImpPagSosp = 0;

            dttes = data.GetDocTes(Tipo, Anno, Serie, Nr);
            tbDocTipo.Leggi(Tipo);

            if (newdoc)
            {
                if (dttes.Rows.Count > 0)
                    throw new ExistDocException();

                DataRow irow = dttes.NewRow();
                irow["Az"] = Az;
                irow["Tipo"] = Tipo;
                irow["Anno"] = Anno;
                irow["Serie"] = Serie;
                irow["Nr"] = Nr;
                dttes.Rows.Add(irow);
            }
            else
            {
                if (dttes.Rows.Count == 0)
                    throw new NotExistDocException();
            }
            // Runs under BeginInit/EndInit, so the setters called while copying do no lookups; the
            // lookups for a stored document are done further down.
            Db2ClsTes();

            dtrig = data.GetDocRig(Tipo, Anno, Serie, Nr);
            // NewRow, CancelNewRow and the UI positions all rely on this Riga ordering of the
            // default view.
            dtrig.DefaultView.Sort = "Riga ASC";

            if (newdoc)
            {
                if (dtrig.Rows.Count > 0)
                    throw new Exception("Documento esistente [righe]");
            }
            else
            {
                if (dtrig.Rows.Count == 0)
                    throw new Exception("Documento inesistente [righe]");
            }

            // LOTTI
            if (Documenti.gesLotti != 0)
            {
                // Lot details are read only when lot handling is on; otherwise dtLotti keeps its
                // previous value.
                dtLotti = data.GetDocRigDet(Tipo, Anno, Serie, Nr);
            }

            // A new document gets its defaults through the property setters, which now run with
            // init cleared. This can trigger the customer checks and events of AnaCod.
            if (newdoc)
                PropDatiTestata(formCallAnaTipo, formCallAnaCod);
            else
            {
                // These reads are needed because Db2ClsTes assigned the codes under init, and the
                // setters skipped them there.
                tbDocPro.Leggi(this.codDocPro);
                tbPaga.Leggi(this.codPag);
                anag.Leggi(this.anaTipo, this.anaCod);
                this.AssignPercResoAmmessa();
            }

            // Refreshes budgetTot and budgetResiduo for the current agent, budget code and
            // document date.
            Budget.GetBudget(data, this.CodAge, this.codbudget, this.Data, ref this.budgetTot, ref this.budgetResiduo);

            countrow = this.GetMaxNr();

            // A freshly loaded document counts as in sync and clean: the stored TotColli is kept,
            // and IsDirty becomes true only after a row is saved or deleted.
            totRowOutOfSync = false;
            IsDirty = false;

            // Both checks use the database again and run only for a stored document. The
            // synchronization hint is added to the message only when PrivDoc is 1.
            if (!newdoc && !IsModificable(Tipo, Anno, Serie, Nr))
            {
                string strRiallineare = (Shared.Agenti.PrivDoc == 1 ? "\r\nPer apportare modifiche è necessario eseguire una sincronizzazione." : "");
                throw new LockDocException("Documento bloccato." + strRiallineare);
            }

            // For an OV document with any delivered quantity, the Blocca setting and any other
            // setting except Nessuno both throw LockDocException; they differ only in the message.
            if (!newdoc && this.tbDocTipo.DocTipo == "OV" && OptionGlobal.ReadCheckOrdEva() != OptionGlobal.OpzGenericCheck.Nessuno && IsPartialDelivered(Tipo, Anno, Serie, Nr))
            {
                if (OptionGlobal.ReadCheckOrdEva() == OptionGlobal.OpzGenericCheck.Blocca)
                    throw new LockDocException("Documento bloccato poiche' parzialmente evaso.");
                else
                    throw new LockDocException("Attenzione documento parzialmente evaso.");
            }
        }
        #endregion DB->OBJECT

        #region OBJECT->DB
        /// <summary>
        /// Repeats the lock checks against the database, copies the fields into the header row, and
        /// drops any pending blank row. It then updates stock counters, customer totals, the rows
        /// and header, the numerator and the budget in one transaction. After the commit the prec
        /// values take the saved totals, so the next save posts only new differences. On any
        /// failure the transaction is rolled back and the exception rethrown.
        /// </summary>
        public void SaveDoc()
        {
            try
            {
                string strRiallineare;
                if (!newdoc && !IsModificable(Tipo, Anno, Serie, Nr))
                {
                    strRiallineare = (Shared.Agenti.PrivDoc == 1 ? "\r\nPer apportare modifiche è necessario eseguire una sincronizzazione." : "");
                    throw new LockDocException("Documento bloccato." + strRiallineare);
                }
                // Unlike Leggi, only the Blocca setting stops a save of a partly delivered OV
                // document; the warning setting lets it through.
                if (!newdoc && this.tbDocTipo.DocTipo == "OV" && 
                    OptionGlobal.ReadCheckOrdEva() == OptionGlobal.OpzGenericCheck.Blocca &&
                    IsPartialDelivered(Tipo, Anno, Serie, Nr))
                {
                        throw new LockDocException("Documento bloccato poiche' parzialmente evaso.");
                }

                // Cls2DbTes runs before the transaction, so the header row already holds the new
                // values even if the transaction later fails.
                Cls2DbTes();

                // The blank row added by NewRow must be removed before UpdateProgMag and
                // SaveMobDoc, which would otherwise treat it as an Added row.
                if (inaddnew)
                    CancelNewRow();

                DbTransaction trans = data.BeginTransaction();

                // The stock counters come first. The customer totals are posted for BV not marked
                // Evas 'S', and for FV and OV. The amount is the change in TotDoc net of TotOmag:
                // saved 100 with 10 omag and now 130 with 10 posts (130 - 100) - (10 - 10) = 30.
                // The paid amount posts TotImpPag minus precImpPag.
                try
                {
                    // Progr. magazzino
                    UpdateProgMag(trans, false);
                    // Progr. anagrafiche
                    if (this.tbDocTipo.DocTipo == "BV" && this.Evas != "S" || this.tbDocTipo.DocTipo == "FV" || this.tbDocTipo.DocTipo == "OV") 
                        ProgrAnag.UpdateMobTot(data, trans, this.tbDocTipo.DocTipo, this.AnaTipo, this.AnaCod, this.CodDest, this.TotDoc - this.precTot - (this.TotOmag - this.precTotOmag), this.TotImpPag - this.precImpPag);
                    // BV and FV also post, with the document date, the changes in TotReso and
                    // TotImp since the last save.
                    if (this.tbDocTipo.DocTipo == "BV" || this.tbDocTipo.DocTipo == "FV")
                        ProgrAnag.UpdateMobTotResi(data, trans, this.tbDocTipo.DocTipo, this.AnaTipo, this.AnaCod, this.CodDest, this.dataDoc, this.TotReso - this.precTotReso, this.TotImp - this.precTotImp);

                    // Testata e righe documento
                    data.SaveMobDoc(trans, Tipo, Anno, Serie, Nr, dttes, dtrig, dtLotti, gesLotti);

                    // Numeratori
                    TbNume tbNume = new TbNume(data);
                    // Reads the numerator of the type's CodNume for this year and series inside
                    // the same flow as the save.
                    tbNume.Leggi(tbDocTipo.CodNume, Anno, Serie);
                    // Rejects a number that breaks the date order against the numerator: a lower
                    // number with a later date, or a higher one with an earlier date. For example,
                    // with the numerator at Nr 10 dated the 5th, saving Nr 8 dated the 6th throws
                    // and rolls back everything above.
                    if ((Nr < tbNume.Nr && Data > tbNume.Data) || (Nr > tbNume.Nr && Data < tbNume.Data))
                        throw new Exception("La data documento non è coerente con l'ultimo documento emesso.\nUltimo nr: " + tbNume.Nr.ToString() + "\nUltima data: " + tbNume.Data.ToString(FormatToVideo.FORMAT_DATETIME));
                    // The numerator moves forward only for a new document above its current
                    // number. It is re-dated when the document has exactly the numerator's number
                    // with a different date.
                    if ((newdoc && Nr > tbNume.Nr) || (Nr == tbNume.Nr && Data != tbNume.Data))
                        data.UpdateTbNume(trans, tbDocTipo.CodNume, Anno, Serie, Nr, Data);

                    // Budget
                    if (!string.IsNullOrEmpty(codbudget))
                        Budget.SaveResiduo(trans, data, CodAge, codbudget, BudgetResiduo);
                    // Commit comes after the budget write, so all postings of the save succeed or
                    // fail together.
                    trans.Commit();

                    // Updated only after a successful commit, so a failed save leaves the old
                    // baseline and a retry posts the full difference again.
                    CommitPrecValues();
                    IsDirty = false;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// precImpPag takes TotImpPag, the value Cls2DbTes stored in the ImpPag column, not the
        /// ImpPag field alone.
        /// </summary>
        private void CommitPrecValues()
        {
            precImpPag = TotImpPag;
            precTotImp = TotImp;
            precTotOmag = TotOmag;
            precTotReso = TotReso;
            precTot = TotDoc;
        }

        /// <summary>
        /// Removes the document in one transaction and reverses what its last saved state
        /// contributed. Unlike SaveDoc, the SyncSta check also runs for a document that was opened
        /// as new.
        /// </summary>
        public void DeleteDoc()
        {
            try
            {
                string strRiallineare;
                if (!IsModificable(Tipo, Anno, Serie, Nr))
                {
                    strRiallineare = (Shared.Agenti.PrivDoc == 1 ? "\r\nPer apportare modifiche è necessario eseguire una sincronizzazione." : "");
                    throw new LockDocException("Documento bloccato." + strRiallineare);
                }
                if (!newdoc && this.tbDocTipo.DocTipo == "OV" &&
                    OptionGlobal.ReadCheckOrdEva() == OptionGlobal.OpzGenericCheck.Blocca &&
                    IsPartialDelivered(Tipo, Anno, Serie, Nr))
                {
                    throw new LockDocException("Documento bloccato poiche' parzialmente evaso.");
                }

                if (inaddnew)
                    CancelNewRow();

                // The pending blank row has already been removed above, so UpdateProgMag sees only
                // stored rows.
                DbTransaction trans = data.BeginTransaction();

                // UpdateProgMag with forzaStorno reverses every stored row. UpdateMobTot posts the
                // negated net total and payment from the prec values: saved 130 with 10 omag posts
                // -120. The budget gets back precTotOmag, added to budgetResiduo.
                try
                {
                    // Progr. magazzino
                    UpdateProgMag(trans, true);
                    // Progr. anagrafiche + Testata
                    if (this.tbDocTipo.DocTipo == "BV" && this.Evas != "S" || this.tbDocTipo.DocTipo == "FV" || this.tbDocTipo.DocTipo == "OV") 
                        ProgrAnag.UpdateMobTot(data, trans, this.tbDocTipo.DocTipo, this.AnaTipo, this.AnaCod, this.CodDest, -(this.precTot - this.precTotOmag), -this.precImpPag);
                    // Reverses the reso and TotImp amounts last posted for BV and FV.
                    if (this.tbDocTipo.DocTipo == "BV" || this.tbDocTipo.DocTipo == "FV")
                        ProgrAnag.UpdateMobTotResi(data, trans, this.tbDocTipo.DocTipo, this.AnaTipo, this.AnaCod, this.CodDest, this.dataDoc, -this.precTotReso, -this.precTotImp);

                    // Testata e righe documento
                    data.DeleteMobDoc(trans, Tipo, Anno, Serie, Nr, gesLotti);

                    // Budget
                    if (!string.IsNullOrEmpty(codbudget))
                        Budget.SaveResiduo(trans, data, CodAge, codbudget, budgetResiduo + precTotOmag);
                    trans.Commit();

                    IsDirty = false;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stock counters are updated by first reversing what each changed row had booked and then
        /// booking its current values. Deleted and modified rows reverse their original quantities.
        /// Modified and added rows then apply their current quantities. With forzaStorno set, every
        /// stored row is reversed and nothing is reapplied, which is how a deleted document takes back all
        /// its stock movements.
        /// </summary>
        private void UpdateProgMag(DbTransaction trans, bool forzaStorno)
        {
            try
            {
                // codcaurig and currval cache the last CodCau and its sign, and codcaucontrrig and
                // currvalcontr do the same for CodCauContr. TbCauMag.GetSign is queried only when
                // the code differs from the previous row's, and the caches are shared by the
                // reversal and reapply passes.
                string codcaurig = null, codcaucontrrig = null, currval = null, currvalcontr = null;
                // causaleDoc is read from the first row processed and reused for all rows. For OV
                // every movement goes into the qtaomag argument of UpdateMobEsis instead of qta,
                // and no causal sign is looked up.
                string causaleDoc = null;
                bool tipoDocOrd = false;
                decimal qta = 0, qtaomag = 0;
                string codcau, codcaucontr;
                
                foreach (DataRow irow in dtrig.Rows)
                {
                    // Reversal pass, using Original values, which are the last stored ones. With
                    // forzaStorno every row that already existed is reversed. Added rows have no
                    // Original version and are never reversed.
                    if ((forzaStorno && irow.RowState != DataRowState.Added) || irow.RowState == DataRowState.Deleted || irow.RowState == DataRowState.Modified)
                    {
                        if (causaleDoc == null)
                        {
                            causaleDoc = Conversions.ToString(irow, dtrig.Columns["DocTipo"], DataRowVersion.Original);
                            tipoDocOrd = string.Compare(causaleDoc, "OV", true) == 0;
                        }

                        if (tipoDocOrd)
                        {
                            qta = 0;
                            // For OV the stored QtaMag is taken back with a negative qtaomag, once
                            // for CodMag and once for CodMagContr.
                            qtaomag = -Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Original);
                        }
                        else
                        {
                            qtaomag = 0;
                            // Progr. magazzino
                            codcau = Conversions.ToString(irow, dtrig.Columns["CodCau"], DataRowVersion.Original);
                            // An empty causal code yields no sign and so a zero movement.
                            // Otherwise the cached sign is refreshed when it is unset or the code
                            // differs from the previous one.
                            if (codcau == null || codcau == "")
                                currval = "";
                            else if (currval == null || codcau != codcaurig)
                                currval = TbCauMag.GetSign(data, trans, codcau);
                            codcaurig = codcau;
                            // The reversal flips the sign. A '+' causal row with QtaMag 5 posts
                            // -5, a '-' causal row posts +5, and any other sign posts 0.
                            switch (currval)
                            {
                                case "+": qta = -Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Original); break;
                                case "-": qta = Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Original); break;
                                default: qta = 0; break;
                            }
                        }
                        // The main warehouse CodMag is adjusted here; the counterpart warehouse is
                        // adjusted in the same way below, with CodCauContr and CodMagContr.
                        ProgrMag.UpdateMobEsis(data, trans, Conversions.ToString(irow, dtrig.Columns["CodArt"], DataRowVersion.Original), 
                            Conversions.ToInt(irow, dtrig.Columns["CodMag"], DataRowVersion.Original), qta, qtaomag);

                        if (tipoDocOrd)
                        {
                            qtaomag = -Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Original);
                            qta = 0;
                        }
                        else
                        {
                            qtaomag = 0;
                            // Progr. magazzino
                            codcaucontr = Conversions.ToString(irow, dtrig.Columns["CodCauContr"], DataRowVersion.Original);
                            if (codcaucontr == null || codcaucontr == "")
                                currvalcontr = "";
                            else if (currvalcontr == null || codcaucontr != codcaucontrrig)
                                currvalcontr = TbCauMag.GetSign(data, trans, codcaucontr);
                            codcaucontrrig = codcaucontr;
                            switch (currvalcontr)
                            {
                                case "+": qta = -Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Original); break;
                                case "-": qta = Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Original); break;
                                default: qta = 0; break;
                            }
                        }
                        ProgrMag.UpdateMobEsis(data, trans, Conversions.ToString(irow, dtrig.Columns["CodArt"], DataRowVersion.Original), 
                            Conversions.ToInt(irow, dtrig.Columns["CodMagContr"], DataRowVersion.Original), qta, qtaomag);
                    }

                    // Reapply pass, using Current values of Modified and Added rows with the
                    // causal sign as it stands. A '+' row with QtaMag 5 posts +5, so a Modified
                    // row stored at 5 and now at 8 nets -5 + 8 = 3.
                    if (!forzaStorno &&
                        (irow.RowState == DataRowState.Modified || irow.RowState == DataRowState.Added))
                    {
                        if (causaleDoc == null)
                        {
                            causaleDoc = Conversions.ToString(irow, dtrig.Columns["DocTipo"], DataRowVersion.Current);
                            tipoDocOrd = string.Compare(causaleDoc, "OV", true) == 0;
                        }

                        if (tipoDocOrd)
                        {
                            qtaomag = Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Current);
                            qta = 0;
                        }
                        else
                        {
                            qtaomag = 0;
                            // Progr. magazzino
                            codcau = Conversions.ToString(irow, dtrig.Columns["CodCau"], DataRowVersion.Current);
                            if (codcau == null || codcau == "")
                                currval = "";
                            else if (currval == null || codcau != codcaurig)
                                currval = TbCauMag.GetSign(data, trans, codcau);
                            codcaurig = codcau;
                            switch (currval)
                            {
                                case "+": qta = Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Current); break;
                                case "-": qta = -Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Current); break;
                                default: qta = 0; break;
                            }
                        }
                        // Books the current quantity on the row's current main warehouse, which
                        // may differ from the warehouse reversed above if CodMag changed.
                        ProgrMag.UpdateMobEsis(data, trans, Conversions.ToString(irow, dtrig.Columns["CodArt"], DataRowVersion.Current), 
                            Conversions.ToInt(irow, dtrig.Columns["CodMag"], DataRowVersion.Current), qta, qtaomag);

                        if (tipoDocOrd)
                        {
                            qtaomag = Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Current);
                            qta = 0;
                        }
                        else
                        {
                            qtaomag = 0;
                            codcaucontr = Conversions.ToString(irow, dtrig.Columns["CodCauContr"], DataRowVersion.Current);
                            if (codcaucontr == null || codcaucontr == "")
                                currvalcontr = "";
                            else if (currvalcontr == null || codcaucontr != codcaucontrrig)
                                currvalcontr = TbCauMag.GetSign(data, trans, codcaucontr);
                            // Salvo per posizioni successive
                            codcaucontrrig = codcaucontr;
                            switch (currvalcontr)
                            {
                                case "+": qta = Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Current); break;
                                case "-": qta = -Conversions.ToDecimal(irow, dtrig.Columns["QtaMag"], DataRowVersion.Current); break;
                                default: qta = 0; break;
                            }
                        }
                        // The counterpart warehouse receives the same quantity with the sign of
                        // CodCauContr, so a row can move stock between two warehouses.
                        ProgrMag.UpdateMobEsis(data, trans, Conversions.ToString(irow, dtrig.Columns["CodArt"], DataRowVersion.Current), 
                            Conversions.ToInt(irow, dtrig.Columns["CodMagContr"], DataRowVersion.Current), qta, qtaomag);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion OBJECT->DB

        #region PUBLIC PROPERTIES
        // righe documento
        public DataTable DtRighe { get { return dtrig; } }

        // righe lotti
        public DataTable DtLotti { get { return dtLotti; } }

        // anag
        public Anag ClsAnag { get { return this.anag; } }
        
        // tipo documento
        public TbDocTipo ClsTbDocTipo { get { return this.tbDocTipo; } }

        // documento provenienza
        public TbDocPro ClsTbDocPro { get { return this.tbDocPro; } }
        
        // pagamento
        public TbPaga ClsTbPaga { get { return this.tbPaga; } }
        
        // riga doc
        public RigaDoc ClsRiga { get { return this.riga; } }

        // data accesso
        public OneData ClsOneData { get { return this.data; } }

        // nuovo doc
        public bool IsNewDoc { get { return this.newdoc; } }

        // data doc
        public DateTime Data
        {
            get { return this.dataDoc; }
            set
            {
                this.dataDoc = value;
                // DataCons is derived from the new date when it has not been set (year before
                // 1970, such as DateTime.MinValue), or while a new row is pending outside init.
                // With PropDataConsHours not 0, the date is moved by that many hours and a Sunday
                // result goes two days further: Friday plus 48 hours gives Sunday, then Tuesday.
                if ((this.dataCons.Year < 1970) || (!this.init && this.inaddnew))
                {
                    DateTime dc = this.dataDoc;
                    if (OptionGlobal.PropDataConsHours != 0)
                    {
                        dc = dc.AddHours(OptionGlobal.PropDataConsHours);
                        if (dc.DayOfWeek == DayOfWeek.Sunday)
                        {
                            dc = dc.AddDays(2);
                        }
                        else if (dc.DayOfWeek == DayOfWeek.Saturday)
                        {
                            dc = dc.AddDays(1);
                        }
                    }
                    this.DataCons = dc;
                }
            }
        }

        // cod agente
        public string CodAge
        {
            get { return this.codAge; }
            set
            {
                // Compared case-insensitively, so a change of letter case alone neither stores the
                // value nor reloads the budget. Outside init the budget figures are refreshed for
                // the new agent.
                if (string.Compare(this.codAge, value, true) != 0)
                {
                    this.codAge = value;
                    if (!this.init)
                        Budget.GetBudget(data, this.codAge, this.codbudget, this.Data, ref this.budgetTot, ref this.budgetResiduo);
                }
            }
        }

        // cod pagamento
        public string CodPag
        {
            get { return this.codPag; }
            set
            {
                // Compared case-insensitively. Outside init tbPaga is reloaded, and
                // ValidateCliente then reads its Tipo.
                if (string.Compare(this.codPag, value, true) != 0)
                {
                    this.codPag = value;
                    if (!this.init)
                    {
                        this.tbPaga.Leggi(this.codPag);                        
                    }
                }
            }
        }
        #endregion PUBLIC PROPERTIES

        #region PUBLIC VARIABLE PROPERTIES
        /// <summary>
        /// Fills the header of a new document with defaults. The customer comes from the caller,
        /// then from tbDocPro, then from tbDocTipo; each level fills only the part (AnaTipo or
        /// AnaCod) still empty or 0. AnaTipo finally defaults to Anag.TipoAna.Cliente.
        /// </summary>
        private void PropDatiTestata(string formCallAnaTipo, int formCallAnaCod)
        {
            // Assigning Data outside init also derives DataCons, since dataCons is still unset at
            // this point.
            this.Data = DateTime.Now.Date;

            if (!string.IsNullOrEmpty(tbDocTipo.CodDocPro))
            {
                // The CodDocPro setter reads tbDocPro, and the fallbacks below read the values it
                // loaded.
                this.CodDocPro = tbDocTipo.CodDocPro;
            }

            if (formCallAnaTipo == "")
            {
                formCallAnaTipo = tbDocPro.AnaTipo;
            }
            if (formCallAnaCod == 0)
            {
                formCallAnaCod = tbDocPro.AnaCod;
            }
            if (formCallAnaTipo == "")
            {
                formCallAnaTipo = tbDocTipo.AnaTipo;
            }
            if (formCallAnaCod == 0)
            {
                formCallAnaCod = tbDocTipo.AnaCod;
            }

            if (formCallAnaTipo == "")
                formCallAnaTipo = Anag.TipoAna.Cliente;

            // AnaTipo is set before AnaCod so the AnaCod setter reads Anag with the right type.
            // The AnaCod setter then validates the customer and copies its data into the header.
            AnaTipo = formCallAnaTipo;
            AnaCod = formCallAnaCod;
            CodBudget = optionCodBudget;
            Targa = Shared.Targa;
            FlgInvio = tbDocTipo.FlgInvio;
            InvEmAge = tbDocTipo.InvEmAge;
            // CodCauTra comes from tbDocPro here. PropDatiCliente may later fill it from the
            // customer when tbDocPro has none.
            CodCauTra = tbDocPro.CodCauTra;
        }

        private void RefreshDatiCliente()
        {
            if (this.FieldChanged != null)
            {
                // AnaCod_Des is a pseudo-field name that carries the customer's RagSoc rather than
                // a header column.
                this.FieldChanged("AnaCod_Des", this.anag.RagSoc);
            }
        }

        public void PropDatiCliente()
        {
            // Set before CodDocPro is assigned so the CodDocPro setter keeps the current customer
            // instead of switching to the one of tbDocPro.
            this.codDocProDaCliente = true;
            if (!string.IsNullOrEmpty(anag.CodDocPro))
            {
                this.CodDocPro = anag.CodDocPro;
            }
            this.CodDest = anag.CodDest;
            this.CodList = anag.CodList;
            this.Abi = anag.Abi;
            this.Cab = anag.Cab;
            this.AbiDes = anag.MobAbiDes;
            this.CabDes = anag.MobCabDes;
            // Agent choice: unless gesSuperAgente is set, the destination's agent is used, then
            // the customer's. When the result is still empty or "0", Shared.Agenti.Cod is used.
            string cod_age = string.Empty;
            if (Documenti.gesSuperAgente == "")
            {
                cod_age = AnagDest.GetCodAge(data, this.anaTipo, this.anaCod, this.codDest);
                if (cod_age == string.Empty || cod_age == "0")
                    cod_age = anag.CodAge;
            }
            if (cod_age == string.Empty || cod_age == "0")
                cod_age = Shared.Agenti.Cod;
            this.CodAge = cod_age;
            this.CodPag = anag.CodPag;
            // Assigned through the property, so a different value reprices every row.
            this.ScoComm = TbPaga.GetSco(CodPag);
            this.CodSped = anag.CodSped;
            this.CodVett = anag.CodVett;
            this.CodPorto = anag.CodPorto;
            // tbDocPro's CodCauTra takes precedence, and the customer's value is used only when it
            // is empty.
            this.CodCauTra = tbDocPro.CodCauTra;
            if (this.CodCauTra == "")
                this.CodCauTra = anag.CodCauTra;
            // The customer note replaces the header note only with the option on and a non-blank
            // note; otherwise the current note stays.
            if (Documenti.propNoteCli && anag.Note.Trim() != "")
            {
                this.Note = anag.Note;
            }
            if (GesCodGCons)
            {
                // Proposes the CodGCons for the header DataCons; PropDatiAnagGCons returns "" when
                // the option is off.
                this.CodGCons = PropDatiAnagGCons(dataCons);
            }
        }

        private int GetWeekOfMonth(DateTime date)
        {
            // Maps the week of the year onto a repeating 1 to 4 cycle: modulo 4, with 0 turned
            // into 4. Week 9 gives 1 and week 12 gives 4.
            int idx = GetWeekOfYear(date) % 4;
            if (idx == 0)
                return 4;
            return idx;
        }

        private int GetWeekOfYear(DateTime date)
        {
            if (Documenti._gc == null)
                Documenti._gc = new System.Globalization.GregorianCalendar();
            // Weeks start on Monday and week 1 is the first full week of the year. Days before the
            // first Monday of January therefore get the last week number of the previous year.
            return Documenti._gc.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Looks up the AnagGCons code from the four-week slot (Cod1) and the weekday (Cod2, Monday
        /// 1 to Sunday 7) of the given date. A Wednesday in week 10 looks for Cod1 2 and Cod2 3. It
        /// returns "" when the option is off or no customer is set.
        /// </summary>
        internal string PropDatiAnagGCons(DateTime dataCons)
        {
            if (!Documenti.GesCodGCons)
                return "";

            if (string.IsNullOrEmpty(anaTipo) || anaCod == 0)
                return "";

            int cod1 = GetWeekOfMonth(dataCons);
            byte cod2;
            switch (dataCons.DayOfWeek)
            {
                case DayOfWeek.Monday: cod2 = 1; break;
                case DayOfWeek.Tuesday: cod2 = 2; break;
                case DayOfWeek.Wednesday: cod2 = 3; break;
                case DayOfWeek.Thursday: cod2 = 4; break;
                case DayOfWeek.Friday: cod2 = 5; break;
                case DayOfWeek.Saturday: cod2 = 6; break;
                case DayOfWeek.Sunday: cod2 = 7; break;
                default: throw new ArgumentOutOfRangeException("dataCons", "Giorno della settimana non valido");
            }

            string codGCons = "";
            string sql = "SELECT CodGCons FROM AnagGCons WHERE Az = {0} AND AnaTipo = {1} AND AnaCod = {2} AND CodDest = {3} AND Cod1 = {4} AND Cod2 = {5}";
            // The destination-specific entry is tried first. When CodDest is empty or gives
            // nothing, the entry stored with an empty CodDest is used.
            if (!string.IsNullOrEmpty(codDest))
            {
                codGCons = data.ExecuteScalarString(string.Format(sql, new object[] { 
                    Conversions.ToSql(Az),  Conversions.ToSql(anaTipo), Conversions.ToSql(anaCod), 
                    Conversions.ToSql(codDest), Conversions.ToSql(cod1), Conversions.ToSql(cod2) }));
            }
            if (string.IsNullOrEmpty(codGCons))
            {
                codGCons = data.ExecuteScalarString(string.Format(sql, new object[] { 
                    Conversions.ToSql(Az),  Conversions.ToSql(anaTipo), Conversions.ToSql(anaCod), 
                    Conversions.ToSql(""), Conversions.ToSql(cod1), Conversions.ToSql(cod2) }));
            }

            return codGCons;
        }

        // Controllo la percentuale libera di valori reso concessa 
        // prima nella destinazione poi nell' anagrafica
        private void AssignPercResoAmmessa()
        {
            // With the check off the percentage stays as it was, which after Leggi is 0.
            if (Documenti.checkResi == 0)
                return;
            this.percResoAmmesso = AnagDest.GetPercValReso(data, anaTipo, anaCod, codDest);
            if (this.percResoAmmesso == 0)
                this.percResoAmmesso = anag.PercValReso;
        }

        #endregion PUBLIC VARIABLE PROPERTIES

        #region RECORDSET
        /// <summary>
        /// Asks the CurrentRow handler; the result is -1 without a handler or when the handler
        /// reports no row.
        /// </summary>
        public int RowPosition
        {
            get
            {
                int pos = -1;

                if (CurrentRow != null)
                {
                    RowEventArgs args = new RowEventArgs();
                    CurrentRow.Invoke(this, args);
                    pos = args.CurrentPosition;
                }

                return pos;
            }
        }

        /// <summary>
        /// Counts every live row, including a pending blank row.
        /// </summary>
        public int RowCount
        {
            get
            {
                int n = 0;
                foreach (DataRow irow in dtrig.Rows)
                {
                    if (irow.RowState != DataRowState.Deleted)
                        n++;
                }
                return n;
            }
        }

        /// <summary>
        /// Each move is only a request to the MoveRow handler; without a handler nothing happens.
        /// </summary>
        public void RowMoveFirst()
        {
            if (MoveRow != null)
            {
                MoveRow.Invoke(this, new RowEventArgs(RowEventArgs.DirectionPosition.First));
            }
        }

        public void RowMoveNext()
        {
            if (MoveRow != null)
            {
                MoveRow.Invoke(this, new RowEventArgs(RowEventArgs.DirectionPosition.Next));
            }
        }

        public void RowMovePrevious()
        {
            if (MoveRow != null)
            {
                MoveRow.Invoke(this, new RowEventArgs(RowEventArgs.DirectionPosition.Previous));
            }
        }

        public void RowMoveLast()
        {
            if (MoveRow != null)
            {
                MoveRow.Invoke(this, new RowEventArgs(RowEventArgs.DirectionPosition.Last));
            }
        }

        /// <summary>
        /// position is an index among live rows, as computed by NewRow and FindRow.
        /// </summary>
        public void RowMoveTo(int position)
        {
            if (MoveRow != null)
            {
                MoveRow.Invoke(this, new RowEventArgs(position));
            }
        }

        public bool InAddNew
        {
            get { return inaddnew; }
        }

        public bool PropDefQta
        {
            get { return propDefQta; }
        }

        /// <summary>
        /// A pending blank row does not count. One row while InAddNew means no rows yet, and three
        /// rows with one pending means rows exist.
        /// </summary>
        public bool HasRows
        {
            get
            {
                return this.RowCount > 1 || (this.RowCount == 1 && !this.InAddNew);
            }
        }
        #endregion RECORDSET

        #region CONVERSIONE DATA TABLE -> OGGETTO //CON APPROFONDIMENTI
        /// <summary>
        /// Copies header row 0 into the fields between BeginInit and EndInit, so setters skip their
        /// lookups while loading. sco1, scoComm and scoPag are written to their backing fields so
        /// the rows are not repriced. Afterwards the loaded totals become the prec baseline, and
        /// percMar is read from the company record.
        /// </summary>
        private void Db2ClsTes()
        {
            if (dttes == null)
                throw new Exception("DataTable null");

            if (dttes.Rows.Count == 0)
                throw new Exception("Testata inesiteste");

            DataRow irow = null;
            irow = dttes.Rows[0];

            this.BeginInit();

            Az = Conversions.ToShort(irow, "Az");
            Tipo = Conversions.ToString(irow, "Tipo");
            Anno = Conversions.ToShort(irow, "Anno");
            Serie = Conversions.ToString(irow, "Serie");
            Nr = Conversions.ToInt(irow, "Nr");
            this.guid = Conversions.ToGuid(irow, "Guid");
            Starec = Conversions.ToByte(irow, "Starec");
            DataIns = Conversions.ToDate(irow, "DataIns");
            DataMod = Conversions.ToDate(irow, "DataMod");
            UidIns = Conversions.ToString(irow, "UidIns");
            UidMod = Conversions.ToString(irow, "UidMod");
            this.CodDocPro = Conversions.ToString(irow, "CodDocPro");
            this.AnaTipo = Conversions.ToString(irow, "AnaTipo");
            this.AnaCod = Conversions.ToInt(irow, "AnaCod");
            // Data is assigned before DataCons. The Data setter may derive a DataCons when
            // dataCons is still unset, and the stored value assigned further down then replaces
            // it.
            Data = Conversions.ToDate(irow, "Data");
            this.sco1 = Conversions.ToDecimal(irow, "Sco1");
            Sco2 = Conversions.ToDecimal(irow, "Sco2");
            this.scoComm = Conversions.ToDecimal(irow, "ScoComm");
            this.scoPag = Conversions.ToDecimal(irow, "ScoPag");
            ImpPag = Conversions.ToDecimal(irow, "ImpPag");
            DataPag = Conversions.ToDate(irow, "DataPag");
            TotReso = Conversions.ToDecimal(irow, "TotReso");
            ImpOmag = Conversions.ToDecimal(irow, "ImpOmag");
            TotOmag = Conversions.ToDecimal(irow, "TotOmag");
            TotImp = Conversions.ToDecimal(irow, "TotImp");
            TotIva = Conversions.ToDecimal(irow, "TotIva");
            TotDoc = Conversions.ToDecimal(irow, "Totale");
            TotMarOp = Conversions.ToDecimal(irow, "TotMarOp");
            TotColli = Conversions.ToInt(irow, "TotColli");
            Abi = Conversions.ToInt(irow, "Abi");
            Cab = Conversions.ToInt(irow, "Cab");
            AbiDes = Conversions.ToString(irow, "AbiDes");
            CabDes = Conversions.ToString(irow, "CabDes");
            // Goes through the setter, which under init skips tbPaga.Leggi; Leggi reads tbPaga
            // afterwards for a stored document.
            this.CodPag = Conversions.ToString(irow, "CodPag");
            CodPorto = Conversions.ToString(irow, "CodPorto");
            CodVett = Conversions.ToString(irow, "CodVett");
            this.CodDest = Conversions.ToString(irow, "CodDest");
            this.CodBudget = Conversions.ToString(irow, "CodBudget");
            this.CodAge = Conversions.ToString(irow, "CodAge");
            this.CodList = Conversions.ToString(irow, "CodList");
            CodSped = Conversions.ToByte(irow, "CodSped");
            CodCauTra = Conversions.ToString(irow, "CodCauTra");
            Targa = Conversions.ToString(irow, "Targa");
            Note = Conversions.ToString(irow, "Note");
            FlgInvio = Conversions.ToByte(irow, "FlgInvio");
            InvEmAge = Conversions.ToBool(irow, "InvEmAge");
            NoFat = Conversions.ToBool(irow, "NoFat");
            Evas = Conversions.ToString(irow, "Evas");
            StaDoc = Conversions.ToByte(irow, "StaDoc");
            DataCons = Conversions.ToDate(irow, "DataCons");

            this.EndInit();

            // Copio i valori degli importi precedenti
            precTotOmag = TotOmag;
            // These become the baseline for SaveDoc and DeleteDoc. precImpPag takes the stored
            // ImpPag column, which Cls2DbTes fills with TotImpPag.
            precTot = TotDoc;
            precImpPag = ImpPag;
            precTotImp = TotImp;
            precTotReso = TotReso;


            TbAzienda tbAzienda = new TbAzienda();
            tbAzienda.Leggi(Shared.AZIENDA);

            percMar = tbAzienda.PercMar;

        }

        /// <summary>
        /// Writes the fields back into header row 0. Zero, empty and default values are stored as
        /// DBNull, so unset values go out as NULL. It then stamps the insert and modify data and
        /// the sync columns.
        /// </summary>
        private void Cls2DbTes()
        {
            if (dttes == null)
                throw new Exception("DataTable null");

            if (dttes.Rows.Count == 0)
                throw new Exception("Testata inesiteste");

            DataRow irow = null;
            irow = dttes.Rows[0];

            // DocTipo is taken from tbDocTipo on every save rather than kept as a field.
            irow["DocTipo"] = tbDocTipo.DocTipo;
            if (Starec == Shared.FlagStarec.Normale)
                irow["Starec"] = DBNull.Value;
            else
                irow["Starec"] = Starec;

            if (CodDocPro == string.Empty)
                irow["CodDocPro"] = DBNull.Value;
            else
                irow["CodDocPro"] = CodDocPro;

            if (AnaTipo == string.Empty)
                irow["AnaTipo"] = DBNull.Value;
            else
                irow["AnaTipo"] = AnaTipo;

            if (AnaCod == 0)
                irow["AnaCod"] = DBNull.Value;
            else
                irow["AnaCod"] = AnaCod;

            if (Data == DateTime.MinValue)
                irow["Data"] = DBNull.Value;
            else
                irow["Data"] = Data;

            if (sco1 == 0)
                irow["Sco1"] = DBNull.Value;
            else
                irow["Sco1"] = sco1;

            if (Sco2 == 0)
                irow["Sco2"] = DBNull.Value;
            else
                irow["Sco2"] = Sco2;

            if (scoComm == 0)
                irow["ScoComm"] = DBNull.Value;
            else
                irow["ScoComm"] = scoComm;

            if (scoPag == 0)
                irow["ScoPag"] = DBNull.Value;
            else
                irow["ScoPag"] = scoPag;

            if (CodBudget == string.Empty)
                irow["CodBudget"] = DBNull.Value;
            else
                irow["CodBudget"] = CodBudget;

            // The ImpPag column receives TotImpPag, that is ImpPag plus ImpPagSosp.
            if (TotImpPag == 0)
                irow["ImpPag"] = DBNull.Value;
            else
                irow["ImpPag"] = TotImpPag;

            // DataPag is stamped with the current time only when the paid amount changed since the
            // last load or save; otherwise the column keeps its loaded value.
            if (TotImpPag != precImpPag)
                irow["DataPag"] = DateTime.Now;

            if (TotReso == 0)
                irow["TotReso"] = DBNull.Value;
            else
                irow["TotReso"] = TotReso;
                
            if (ImpOmag == 0)
                irow["ImpOmag"] = DBNull.Value;
            else
                irow["ImpOmag"] = ImpOmag;

            if (TotOmag == 0)
                irow["TotOmag"] = DBNull.Value;
            else
                irow["TotOmag"] = TotOmag;

            if (TotImp == 0)
                irow["TotImp"] = DBNull.Value;
            else
                irow["TotImp"] = TotImp;

            if (TotIva == 0)
                irow["TotIva"] = DBNull.Value;
            else
                irow["TotIva"] = TotIva;

            if (TotDoc == 0)
                irow["Totale"] = DBNull.Value;
            else
                irow["Totale"] = TotDoc;

            if (TotMarOp == 0)
                irow["TotMarOp"] = DBNull.Value;
            else
                irow["TotMarOp"] = TotMarOp;

            if (TotColli == 0)
                irow["TotColli"] = DBNull.Value;
            else
                irow["TotColli"] = TotColli;

            if (Abi == 0)
                irow["Abi"] = DBNull.Value;
            else
                irow["Abi"] = Abi;

            if (Cab == 0)
                irow["Cab"] = DBNull.Value;
            else
                irow["Cab"] = Cab;

            if (AbiDes == string.Empty)
                irow["AbiDes"] = DBNull.Value;
            else
                irow["AbiDes"] = AbiDes;

            if (CabDes == string.Empty)
                irow["CabDes"] = DBNull.Value;
            else
                irow["CabDes"] = CabDes;

            if (CodPag == string.Empty)
                irow["CodPag"] = DBNull.Value;
            else
                irow["CodPag"] = CodPag;

            if (CodPorto == string.Empty)
                irow["CodPorto"] = DBNull.Value;
            else
                irow["CodPorto"] = CodPorto;

            if (CodVett == string.Empty)
                irow["CodVett"] = DBNull.Value;
            else
                irow["CodVett"] = CodVett;

            if (CodDest == string.Empty)
                irow["CodDest"] = DBNull.Value;
            else
                irow["CodDest"] = CodDest;

            if (CodList == string.Empty)
                irow["CodList"] = DBNull.Value;
            else
                irow["CodList"] = CodList;

            if (CodAge == string.Empty)
                irow["CodAge"] = DBNull.Value;
            else
                irow["CodAge"] = CodAge;

            if (CodSped == 0)
                irow["CodSped"] = DBNull.Value;
            else
                irow["CodSped"] = CodSped;

            if (CodCauTra == string.Empty)
                irow["CodCauTra"] = DBNull.Value;
            else
                irow["CodCauTra"] = CodCauTra;

            if (Targa == string.Empty)
                irow["Targa"] = DBNull.Value;
            else
                irow["Targa"] = Targa;

            if (Note == string.Empty)
                irow["Note"] = DBNull.Value;
            else
                irow["Note"] = Note;

            if (FlgInvio == FlagInvio.Nessuno)
                irow["FlgInvio"] = DBNull.Value;
            else
                irow["FlgInvio"] = FlgInvio;

            if (!InvEmAge)
                irow["InvEmAge"] = DBNull.Value;
            else
                irow["InvEmAge"] = InvEmAge;

            if (!NoFat)
                irow["NoFat"] = DBNull.Value;
            else
                irow["NoFat"] = NoFat;

            if (Evas == string.Empty)
                irow["Evas"] = DBNull.Value;
            else
                irow["Evas"] = Evas;

            if (StaDoc == Documenti.FlagStatoDoc.Normale)
                irow["StaDoc"] = DBNull.Value;
            else
                irow["StaDoc"] = StaDoc;

            if (DataCons == DateTime.MinValue)
                irow["DataCons"] = DBNull.Value;
            else
                irow["DataCons"] = DataCons;

            // Insert stamps and a fresh Guid are written while the document is marked new.
            if (newdoc)
            {
                irow["DataIns"] = DateTime.Now;
                irow["UidIns"] = "Mobile";
                this.guid = Guid.NewGuid();
            }
            irow["Guid"] = this.guid;
            irow["DataMod"] = DateTime.Now;
            irow["UidMod"] = "Mobile";

            // SyncUid is cleared. SyncSta becomes 2 when Shared.Agenti.PrivDoc is 0 and 1
            // otherwise, and IsModificable refuses documents with 2. ReplUid records the agent
            // code.
            irow["SyncUid"] = DBNull.Value;
            irow["SyncSta"] = (Shared.Agenti.PrivDoc == 0 ? 2 : 1);
            irow["ReplUid"] = Shared.Agenti.Cod;
        }

        /// <summary>
        /// Walks the live rows once. It builds castaliq, the Imp summed per rate from
        /// TbIva.GetAliq, plus the omaggi, resi, TotProv1 and ImpAcq totals, and the colli count
        /// when rows changed. Rows with TipoOmag 3 are left out of castaliq and omaggi.
        /// </summary>
        private void CalcolaRiepilogoDatiDaRighe(out Hashtable castaliq, out decimal omaggi, out decimal resi, out decimal totProvAge1, out decimal totImpAcq, ref int totColli)
        {
            castaliq = new Hashtable();
            omaggi = 0;
            resi = 0;
            totProvAge1 = 0;
            totImpAcq = 0;
            if (this.totRowOutOfSync)
                totColli = 0;
            string codcaurig = null, currval = null;
            foreach (DataRow irow in dtrig.Rows)
            {
                if (irow.RowState != DataRowState.Deleted)
                {
                    codcaurig = Conversions.ToString(irow, "CodCau");
                    byte tipoOmag = Conversions.ToByte(irow, "TipoOmag");
                    decimal imp = Conversions.ToDecimal(irow, "Imp");
                    decimal prov = Conversions.ToDecimal(irow, "TotProv1");
                    decimal impAcq = Conversions.ToDecimal(irow, "ImpAcq");
                    string codiva = Conversions.ToString(irow, "CodIva");
                    decimal aliqiva = TbIva.GetAliq(data, codiva);
                    if (tipoOmag != 3) // non omaggio
                    {
                        if (castaliq.ContainsKey(aliqiva))
                            castaliq[aliqiva] = (decimal)castaliq[aliqiva] + imp;
                        else
                            castaliq.Add(aliqiva, imp);

                        // Any other non-zero TipoOmag adds Imp to omaggi, with the rate added
                        // except for 1 and 2. Imp 100 at rate 22 with TipoOmag 4 adds 122; with
                        // TipoOmag 1 it adds 100.
                        if (tipoOmag != 0)
                        {
                            decimal tmp = imp;
                            if (tipoOmag != 1 && tipoOmag != 2)
                                tmp += (tmp * aliqiva / 100);
                            omaggi += tmp;
                        }
                    }
                    totProvAge1 += prov;
                    totImpAcq += impAcq;

                    // A row whose causal code gives '-' from TbCauMag.GetValResoCli adds the
                    // absolute Imp to resi, so a row of -30 adds 30.
                    if (codcaurig != null && codcaurig != "")
                    {
                        string valResoCli = "";
                        if (currval == null || currval != codcaurig)
                            valResoCli = TbCauMag.GetValResoCli(data, codcaurig);
                        //QUESTO E' IL CONTROLLO PER PRODOTTI RESI E NON SERVE PER LA GESTIONE RESI IN FATTURA
                        if (valResoCli == "-")
                            resi += Math.Abs(imp);
                    }

                    // Qta is rounded per row before summing, using the default banker's rounding
                    // of Math.Round: 2.5 gives 2 and 3.5 gives 4.
                    if (this.totRowOutOfSync && Documenti.propTotColli)
                    {
                        totColli += (int)Math.Round(Conversions.ToDecimal(irow, "Qta"));
                    }
                }
            }
            totRowOutOfSync = false;
        }

        /// <summary>
        /// Rebuilds the header totals from the rows. Imponibile is the sum of castaliq, and Iva is
        /// computed per rate and rounded with Shared.MoneyRound before summing. 100 at 22 and 50 at
        /// 10 give 150, 22 + 5 = 27 and TotDoc 177. It then refreshes the reso limit and the
        /// payments and raises TotChanged.
        /// </summary>
        public void RicalcolaTotali()
        {
            Hashtable castaliq = null;
            decimal omaggi = 0, resi = 0, prov = 0, impAcq = 0;
            int colli = this.TotColli;
            CalcolaRiepilogoDatiDaRighe(out castaliq, out omaggi, out resi, out prov, out impAcq, ref colli);

            decimal totaleimponibile = 0;
            decimal totaleiva = 0;

            foreach (decimal aliq in castaliq.Keys)
            {
                decimal impt = (decimal)castaliq[aliq];
                totaleimponibile += impt;
                totaleiva += Shared.MoneyRound(impt * aliq / 100);
            }

            TotReso = resi;
            TotImp = totaleimponibile;
            TotIva = totaleiva;
            TotDoc = totaleimponibile + totaleiva;
            TotColli = colli;
            // TotOmag adds the header ImpOmag to the omaggi from the rows.
            TotOmag = omaggi + ImpOmag;
            TotProv1 = prov;
            // TotMarOp is impAcq raised by percMar percent: 1000 at 5 gives 1050.
            TotMarOp = impAcq + impAcq * (percMar / 100);

            CalcolaMaxResoAmmesso();
            CalcolaPagamenti();

            TotChanged();
        }

        /// <summary>
        /// Reprices every live row with the header scoComm and sco1 through RigaDoc.CalcolaImp and
        /// CalcolaTotProv, writing PrzNetto, Imp and TotProv1 back into the DataTable. It does not
        /// recompute the header totals. RowImpChanged is raised when at least one live row exists
        /// and a handler is attached.
        /// </summary>
        private void RicalcoloImportiRighe()
        {
            bool changed = false;
            foreach (DataRow irow in dtrig.Rows)
            {
                if (irow.RowState != DataRowState.Deleted)
                {
                    changed = true;
                    decimal prz = Conversions.ToDecimal(irow, "Prz");
                    decimal qta = Conversions.ToDecimal(irow, "QtaMag");
                    decimal sco1 = Conversions.ToDecimal(irow, "Sco1");
                    decimal sco2 = Conversions.ToDecimal(irow, "Sco2");
                    decimal sco3 = Conversions.ToDecimal(irow, "Sco3");
                    decimal sco4 = Conversions.ToDecimal(irow, "Sco4");
                    decimal sco5 = Conversions.ToDecimal(irow, "Sco5");
                    decimal sco6 = Conversions.ToDecimal(irow, "Sco6");
                    decimal prov_val1 = Conversions.ToDecimal(irow, "ProvVal1");
                    decimal prov1 = Conversions.ToDecimal(irow, "Prov1");
                    decimal newimp = 0;
                    decimal prz_netto = 0, prov_tot1 = 0;

                    RigaDoc.CalcolaImp(this.scoComm, this.sco1, prz, sco1, sco2, sco3, sco4, sco5, sco6, qta, out prz_netto, out newimp);
                    RigaDoc.CalcolaTotProv(this.scoComm, this.sco1, this.Sco2, prov_val1, prov1, qta, newimp, sco1, sco2, sco3, sco4, sco5, sco6, out prov_tot1);

                    irow["PrzNetto"] = prz_netto;
                    irow["Imp"] = newimp;
                    irow["TotProv1"] = prov_tot1;
                }
            }
            if (changed && RowImpChanged != null) 
                RowImpChanged();
        }

        private void CalcolaPagamenti()
        {
            // TotDocDaPag is the document total less TotOmag.
            this.TotDocDaPag = TotDoc - TotOmag;
            // The customer's open amounts are read from the database only when AnaCod is set;
            // otherwise they are 0.
            if (this.anaCod != 0)
            {
                this.TotDdtSosp = data.GetTotImportoDocumenti(this.anaTipo, this.anaCod, this.codDest);
                this.TotFatSosp = data.GetTotImportoFatturato(this.anaTipo, this.anaCod) - data.GetTotImportoPagato(this.anaTipo, this.anaCod);
                this.TotInsSosp = data.GetTotImportoFatturatoInsoluto(this.anaTipo, this.anaCod);
            }
            else
            {
                this.TotDdtSosp = 0;
                this.TotFatSosp = 0;
                this.TotInsSosp = 0;
            }
            // The document's own last saved net amount is taken out of TotDdtSosp. Saved 120 with
            // 20 omag and 0 paid removes 100.
            this.TotDdtSosp -= this.precTot - this.precTotOmag - this.precImpPag;
            this.TotSosp = this.TotDocDaPag + TotDdtSosp + TotFatSosp + TotInsSosp;
            this.ImpPagFat = Scaden.GetTotIncasso(IncassoFatture);
            this.ImpPagIns = Scaden.GetTotIncasso(IncassoInsoluto);
            // TotPag adds the payment on this document, the ImpPagSosp amount and the incassi
            // entered for invoices and insoluti.
            this.TotPag = this.ImpPag + this.ImpPagSosp + this.ImpPagFat + this.ImpPagIns;
            PagChanged();
        }
        #endregion CONVERSIONE DATA TABLE -> OGGETTO //CON APPROFONDIMENTI

        #region INIT
        private void BeginInit()
        {
            // init makes the header setters skip lookups and events until EndInit.
            this.init = true;
        }

        private void EndInit()
        {
            this.init = false;
        }
        #endregion INIT

        #region ACCODA LETTURE
        /// <summary>
        /// Compared case-insensitively. Outside init Anag is read again with the current anaCod.
        /// </summary>
        public string AnaTipo
        {
            get { return this.anaTipo; }
            set
            {
                if (string.Compare(this.anaTipo, value, true) != 0)
                {
                    this.anaTipo = value;
                    if (!this.init)
                    {
                        this.anag.Leggi(this.anaTipo, this.anaCod);
                    }
                }
            }
        }

        /// <summary>
        /// Outside init a change reads tbDocPro. Unless the change comes from PropDatiCliente,
        /// AnaTipo and AnaCod are taken from tbDocPro when set, which can switch the customer and
        /// run the whole AnaCod logic. CodCauTra is then replaced by tbDocPro's value, the current
        /// row's CodCau is proposed again, and FieldChanged reports the code.
        /// </summary>
        public string CodDocPro
        {
            get { return this.codDocPro; }
            set
            {
                if (string.Compare(this.codDocPro, value, true) != 0)
                {
                    this.codDocPro = value;
                    if (!this.init)
                    {
                        tbDocPro.Leggi(this.codDocPro);
                        if (!codDocProDaCliente)
                        {
                            if (tbDocPro.AnaTipo != "")
                            {
                                AnaTipo = tbDocPro.AnaTipo;
                            }
                            if (tbDocPro.AnaCod != 0)
                            {
                                AnaCod = tbDocPro.AnaCod;
                            }
                        }
                        this.codDocProDaCliente = false;

                        this.CodCauTra = this.tbDocPro.CodCauTra;
                        this.PropDatiRighe();

                        if (this.FieldChanged != null)
                            this.FieldChanged("CodDocPro", this.codDocPro);
                    }
                }
            }
        }

        /// <summary>
        /// Outside init, a change with gestRiass 1 and existing rows is refused: the old code is
        /// restored and the UI is told. Otherwise, for an existing customer it refreshes the name,
        /// riass enablement, StaDoc and CodPag, and runs ValidateCliente. It then copies the
        /// defaults, raises HeaderChanged, may show notes and writes an audit entry. A missing
        /// customer only marks the name field.
        /// </summary>
        public int AnaCod
        {
            get { return this.anaCod; }
            set
            {
                if (this.anaCod != value)
                {
                    int precAnaCod = this.anaCod;
                    this.anaCod = value;
                    if (!this.init)
                    {
                        if (Documenti.gestRiass == 1 && this.HasRows)
                        {
                            this.anaCod = precAnaCod;
                            if (this.FieldChanged != null)
                                this.FieldChanged("AnaCod", this.anaCod);
                            if (this.UserMessage != null)
                                this.UserMessage("Attenzione, non è possibile cambiare il cliente quando sono presenti righe corpo.");
                        }
                        else if (this.anag.Leggi(this.anaTipo, this.anaCod))
                        {
                            this.RefreshDatiCliente();
                            bool isEnabled = false;
                            if (Documenti.gestRiass != 0)
                            {
                                isEnabled = this.data.GetArticoliRiassIsEnabled(this.anag.AnaCodGrp, this.anag.Cod);
                            } 
                            this.GestArticoliRiass = isEnabled;

                            // StaDoc goes back to Normale so that a Sospeso state from an earlier
                            // customer does not exempt the new one from the checks.
                            this.StaDoc = Documenti.FlagStatoDoc.Normale;
                            // CodPag is set before validation because the checks compare
                            // ClsTbPaga.Tipo with 4, and the CodPag setter reloads tbPaga.
                            this.CodPag = this.anag.CodPag;
                            // A hard block restores the previous customer, so PropDatiCliente
                            // below copies that customer's data again.
                            if (this.ValidateCliente() == FlagValidate.Bloccante)
                            {
                                this.anaCod = precAnaCod;
                                this.anag.Leggi(this.anaTipo, this.anaCod);
                                this.RefreshDatiCliente();
                            }
                            // The warning is shown only when a customer is replaced, not on the
                            // first selection, when precAnaCod is 0.
                            if (precAnaCod != 0 && this.UserMessage != null)
                            {
                                this.UserMessage("Attenzione, saranno aggiornati i dati del cliente (es. cod. pagamento, abi, cab, etc..)");
                            }
                            this.PropDatiCliente();

                            if (this.HeaderChanged != null)
                                this.HeaderChanged();

                            // Apertura popup note cliente
                            OptionGlobal.OpzVisNoteCli tipo = OptionGlobal.VisNoteCliente();
                            // With AnagNota and a non-blank note, the note text itself is passed.
                            // In any other enabled case the event fires with an empty text, but
                            // only when TbNote has notes for the customer.
                            if (tipo != OptionGlobal.OpzVisNoteCli.Disabilitata && this.VisNoteCliente != null)
                            {
                                if (tipo == OptionGlobal.OpzVisNoteCli.AnagNota && this.ClsAnag.Note.Trim() != "")
                                    this.VisNoteCliente(tipo, this.ClsAnag.Note, this.anaTipo, this.anaCod);
                                else if (TbNote.ExistNotes(TbNote.TipoNota.Cliente, this.AnaTipo, this.AnaCod, ""))
                                    this.VisNoteCliente(tipo, "", this.anaTipo, this.anaCod);
                            }

                            EventLog.Audit("ANAG", "Selezionato cliente", new KeyValuePair<string, object>("AnaTipo", this.anaTipo), new KeyValuePair<string, object>("AnaCod", this.anaCod));
                        }
                        else
                        {
                            if (this.FieldChanged != null)
                                this.FieldChanged("AnaCod_Des", "<INESISTENTE>");
                        }
                    }
                    // Runs for every change, also while loading and after a refused change, so
                    // percResoAmmesso follows the final anaCod.
                    this.AssignPercResoAmmessa();
                }
            }
        }

        public bool GestArticoliRiass { get; set; }

        /// <summary>
        /// Runs the customer checks in a fixed order: anag state, insoluti, RD scadute, fido. Each
        /// check that fires overwrites ris, so the value returned is that of the last check that
        /// fired.
        /// </summary>
        private FlagValidate ValidateCliente()
        {
            FlagValidate ris = FlagValidate.Valido;
            // FieldChanged re-sends AnaCod first. A password accepted through 'B' in
            // sbloccoCliente gives Valido and sets StaDoc to Sospeso.
            if (this.anag.Starec == Shared.FlagStarec.Bloccato)
            {
                if (this.FieldChanged != null)
                    this.FieldChanged("AnaCod", this.anaCod);
                if (this.MessageOrPassword("Cliente con blocco fisso in anagrafica", sbloccoCliente.IndexOf('B') != -1))
                    ris = FlagValidate.Valido;
                else
                    ris = FlagValidate.Bloccante;
            }
            else if (this.anag.Starec == Shared.FlagStarec.Annullato)
            {
                if (this.UserMessage != null)
                    this.UserMessage("Cliente annullato");
                ris = FlagValidate.NonValido;
            }

            // Skipped when ClsTbPaga.Tipo is 4 or StaDoc is Sospeso. In manual mode it fires on
            // TipoBlocco Insoluti; otherwise it fires on 'I' in bloccoCliente with TotInsSosp
            // above 0.
            if (ClsTbPaga.Tipo != 4 && (
                (bloccoClienteManuale && anag.TipoBlocco == Anag.FlagTipoBlocco.Insoluti && StaDoc != FlagStatoDoc.Sospeso) || 
                (!bloccoClienteManuale && bloccoCliente.IndexOf('I') != -1 && this.TotInsSosp > 0 && this.StaDoc != Documenti.FlagStatoDoc.Sospeso)))
            {
                if (this.MessageOrPassword("Cliente con insoluti", sbloccoCliente.IndexOf('I') != -1))
                    ris = FlagValidate.Valido;
                else
                    ris = FlagValidate.NonValido;
            }

            // Same rule with TipoBlocco RDScadute or letter 'R' and TotRDScadDaData. With
            // ggEsposEntro 30 the message ends in " (-30gg)".
            if (ClsTbPaga.Tipo != 4 && (
                (bloccoClienteManuale && anag.TipoBlocco == Anag.FlagTipoBlocco.RDScadute && StaDoc != FlagStatoDoc.Sospeso) || 
                (!bloccoClienteManuale && bloccoCliente.IndexOf('R') != -1 && this.TotRDScadDaData > 0 && this.StaDoc != Documenti.FlagStatoDoc.Sospeso)))
            {
                string mex = "Cliente con RD scadute";
                if (ggEsposEntro != 0)
                    mex += " (-" + ggEsposEntro.ToString() + "gg)";
                if (this.MessageOrPassword(mex, sbloccoCliente.IndexOf('R') != -1))
                    ris = FlagValidate.Valido;
                else
                    ris = FlagValidate.NonValido;
            }

            // In automatic mode this applies only when ProgrAnag.UnlimitedFido is false, and it
            // warns only for a negative FidoResiduo. In manual mode it always warns once the block
            // type matches.
            if (ClsTbPaga.Tipo != 4 && (
                (bloccoClienteManuale && anag.TipoBlocco == Anag.FlagTipoBlocco.FuoriFido && StaDoc != FlagStatoDoc.Sospeso) ||
                (!bloccoClienteManuale && bloccoCliente.IndexOf('F') != -1 && !ProgrAnag.UnlimitedFido(data, this.anaTipo, this.anaCod, this.codDest) && this.StaDoc != Documenti.FlagStatoDoc.Sospeso)))
            {
                this.CalcolaFidoResiduo();

                if (bloccoClienteManuale || (!bloccoClienteManuale && FidoResiduo < 0))
                {
                    if (this.MessageOrPassword("Cliente fuori fido concesso: " + this.FidoResiduo.ToString(FormatToVideo.FORMAT_IMPORTO), sbloccoCliente.IndexOf('F') != -1))
                        ris = FlagValidate.Valido;
                    else
                        ris = FlagValidate.NonValido;
                }
            }

            return ris;
        }

        /// <summary>
        /// Asks for a password only when requirePwd is true and a UserPassword handler exists; an
        /// accepted answer sets StaDoc to Sospeso and returns true. Otherwise it only shows the
        /// message and returns false, so a plain message never lets the check pass.
        /// </summary>
        private bool MessageOrPassword(string mes, bool requirePwd)
        {
            bool sospeso = false;
            if (this.UserPassword != null && requirePwd != false)
            {
                this.UserPassword(mes, out sospeso);
                if (sospeso)
                    this.StaDoc = Documenti.FlagStatoDoc.Sospeso;
            }
            else
            {
                if (this.UserMessage != null)
                    this.UserMessage(mes);
            }

            return sospeso;
        }

        public DateTime DataCons
        {
            get { return this.dataCons; }
            set
            {
                // Outside init, a change proposes CodGCons again when a row is pending or no code
                // is set yet, and copies the date to the pending row.
                if (this.dataCons != value)
                {
                    this.dataCons = value;
                    if (!this.init)
                    {
                        if (this.inaddnew || string.IsNullOrEmpty(this.CodGCons))
                        {
                            this.CodGCons = PropDatiAnagGCons(this.dataCons);
                        }
                        if (this.inaddnew)
                        {
                            this.riga.DataCons = this.dataCons;
                        }
                    }
                }
            }
        }

        public string CodDest
        {
            get { return this.codDest; }
            set
            {
                // Compared case-sensitively, unlike the other code setters. percResoAmmesso is
                // reloaded even during init, and outside init CodGCons is proposed again as in
                // DataCons.
                if (this.codDest != value)
                {
                    this.codDest = value;
                    this.AssignPercResoAmmessa();
                    if (!this.init)
                    {
                        if (this.inaddnew || string.IsNullOrEmpty(this.CodGCons))
                        {
                            this.CodGCons = PropDatiAnagGCons(this.dataCons);
                        }
                    }
                }
            }
        }

        public string CodBudget
        {
            get { return this.codbudget; }
            set
            {
                // Compared case-insensitively; outside init the budget figures are reloaded for
                // the new code.
                if (string.Compare(this.codbudget, value, true) != 0)
                {
                    this.codbudget = value;
                    if (!this.init)
                        Budget.GetBudget(data, this.CodAge, this.codbudget, this.Data, ref this.budgetTot, ref this.budgetResiduo);
                }
            }
        }

        public decimal BudgetTot
        {
            get { return this.budgetTot; }
        }

        /// <summary>
        /// The stored residual plus the omaggi last saved, minus the current TotOmag. With residual
        /// 500, saved TotOmag 40 and current 70, it gives 470, and SaveDoc stores this value.
        /// </summary>
        public decimal BudgetResiduo
        {
            get { return this.budgetResiduo + this.precTotOmag - this.TotOmag; }
        }
        
        public decimal TotRDScad
        {
            get 
            {
                // The cut-off is the current moment, and the incassi in IncassoFatture up to it
                // are subtracted.
                DateTime fineMese = DateTime.Now;
                return data.GetScadenRDScad(this.anaTipo, this.anaCod, fineMese) - Scaden.GetTotIncassoRDScad(IncassoFatture, fineMese);
            }
        }

        public decimal TotRDScadDaData
        {
            get
            {
                // The cut-off is moved back ggEsposEntro days. The local variable named data hides
                // the field, so the query goes through this.data.
                DateTime data = DateTime.Now.AddDays(-ggEsposEntro);
                return this.data.GetScadenRDScad(this.anaTipo, this.anaCod, data) - Scaden.GetTotIncassoRDScad(IncassoFatture, data);
            }
        }
        
        // tot documento + pagamenti precedenti
        public decimal TotImpPag
        {
            get { return this.ImpPag + this.ImpPagSosp; }
        }
        #endregion ACCODA LETTURE

        #region FIDO
        /// <summary>
        /// Starts from ProgrAnag.GetFidoResiduo and applies this document's unsaved changes. New
        /// payments raise it and a higher total lowers it. Residual 1000, TotPag 50 with precImpPag
        /// 0, and TotDoc 300 with precTot 100 give 1000 + 50 - 200 = 850.
        /// </summary>
        private void CalcolaFidoResiduo()
        {
            FidoResiduo = ProgrAnag.GetFidoResiduo(data, this.anaTipo, this.anaCod, this.codDest);
            FidoResiduo = FidoResiduo + (TotPag - precImpPag) - (TotDoc - precTot);
        }
        #endregion FIDO

        #region RESI
        /// <summary>
        /// The limit is percResoAmmesso percent of the year and month figures that GetTotRes
        /// returns for the document's month: 10000 + 2000 at 5 gives 600. GetTotRes also fills
        /// ResUti, and ResoChanged is raised without a null check.
        /// </summary>
        private void CalcolaMaxResoAmmesso()
        {
            decimal totfatturatoanno, totfatturatomese;
            data.GetTotRes(this.anaTipo, this.anaCod, this.codDest, this.dataDoc.Month, out totfatturatoanno, out totfatturatomese, out ResUti);
            MaxResoAmmesso = Shared.MoneyRound((totfatturatoanno + totfatturatomese) * this.percResoAmmesso / 100);
            ResoChanged();
        }
        #endregion RESI

        #region RIGHE DOCUMENTO
        public void NewRow()
        {
            // Opens a blank row without force, so nothing happens while another blank row is
            // pending, and quantities are proposed.
            NewRow(false, true);
        }

        /// <summary>
        /// Adds a blank row with the header key and Riga = countrow, finds its index in the
        /// Riga-sorted view and asks the UI to move there. Without force it does nothing while a
        /// blank row is pending. SaveRow, EsplodiKit and CreaRigaOmaggio pass force right after
        /// storing a row. SuspendEventRow stays set during the move, so CurrentRowChanged keeps the
        /// new row.
        /// </summary>
        public void NewRow(bool force, bool propDefQta)
        {
            this.propDefQta = propDefQta;
            if (force || !inaddnew)
            {
                try
                {
                    this.SuspendEventRow = true;
                    inaddnew = true;
                    DataRow irow = dtrig.NewRow();
                    irow["Az"] = Az;
                    irow["Tipo"] = Tipo;
                    irow["Anno"] = Anno;
                    irow["Serie"] = Serie;
                    irow["Nr"] = Nr;
                    irow["Riga"] = countrow;
                    dtrig.Rows.Add(irow);
                    int i = 0;
                    // DefaultView leaves out deleted rows and is sorted by Riga, so i is the
                    // position the UI works with.
                    foreach (DataRowView row in dtrig.DefaultView)
                    {
                        if (Conversions.ToInt(row.Row, "Riga") == countrow)
                        {
                            addnewidx = i;
                            break;
                        }
                        ++i;
                    }
                    RowMoveTo(addnewidx);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    this.SuspendEventRow = false;
                }
            }
        }

        /// <summary>
        /// Finds the pending row at addnewidx in the sorted view. Removing an Added row takes it
        /// out of the table entirely, so it never reaches UpdateProgMag or SaveMobDoc.
        /// </summary>
        private void CancelNewRow()
        {
            inaddnew = false;
            this.propDefQta = true;
            DataRow irow = this.dtrig.DefaultView[addnewidx].Row;
            dtrig.Rows.Remove(irow);
        }

        /// <summary>
        /// Only asks the UI to move to the last row. CurrentRowChanged discards the pending row
        /// when the current row changes and SuspendEventRow is not set.
        /// </summary>
        public void CancelAddNew()
        {
            if (!SuspendEventRow && inaddnew)
                RowMoveLast();
        }

        public bool SaveRow()
        {
            return this.SaveRow(true);
        }

        /// <summary>
        /// Validates the current row. On success it remembers its causal codes, warehouses and
        /// DepAli for later rows, syncs lots, applies the omaggio split and writes the row back
        /// with Cls2DbRig. It then expands kits, creates the split row, and opens a new blank row
        /// when addnew is set. totRowOutOfSync and IsDirty are set on every call.
        /// </summary>
        public bool SaveRow(bool addnew)
        {
            bool validate = false;

            if (this.ValidateRiga())
            {
                validate = true;
                
                // These values feed PropDatiRighe and the DepAli check of ValidateRiga for the
                // following rows.
                this.CodCauPrec = this.riga.CodCau;
                this.CodMagPrec = this.riga.CodMag;
                this.CodCauContrPrec = this.riga.CodCauContr;
                this.CodMagContrPrec = this.riga.CodMagContr;
                this.DepAliPrec = this.riga.DepAli;

                // LOTTI
                if (Documenti.gesLotti != 0)
                {
                    riga.ClsLotti.SyncLottiTo(dtLotti);
                }

                int newRiga = this.riga.Riga;
                decimal qtaOmag = this.riga.QtaOmag;
                decimal percQtaOmag = this.riga.PercQtaOmag;

                // Without kits or lots, a row with TipoOmag 0 and a QtaOmag or PercQtaOmag has
                // that share taken out of Qta, and a percentage wins over QtaOmag. Qta 12 at 25
                // gives qtaOmag 3, leaving Qta 9, and a separate row of 3 is created below.
                if (GesKit == 0 && gesLotti == 0 && this.riga.TipoOmag == 0 && (qtaOmag != 0 || percQtaOmag != 0))
                {
                    if (percQtaOmag != 0)
                    {
                        qtaOmag = this.riga.Qta * percQtaOmag / 100;
                    }
                    this.riga.Qta -= qtaOmag;
                }

                this.Cls2DbRig();
                // countrow advances only after the row is written, so a rejected row does not use
                // up a number.
                if (this.inaddnew)
                    countrow++;

                // Captured now because EsplodiKit and CreaRigaOmaggio call NewRow, which sets
                // inaddnew again.
                bool inaddnewold = this.inaddnew;

                // Expansion happens only for a new row, with GesKit 1, an article with GesKit set,
                // and no expansion already running; the components are added after the kit row.
                if (GesKit == 1 && !Documenti.kitExpanded && inaddnew && this.riga.ClsArticoli.GesKit != 0)
                {
                    this.EsplodiKit();
                }

                if (GesKit == 0 && gesLotti == 0 && this.riga.TipoOmag == 0 && qtaOmag != 0)
                {
                    this.CreaRigaOmaggio(this.riga.CodArt, this.riga.CodUm, qtaOmag);
                }

                // After a new row, a fresh blank row follows, with force because the pending flag
                // is still set. After an edited row the pending state is cleared, and a created
                // split row is placed right below the edited one by OrderCurrentRow.
                if (addnew)
                {
                    if (inaddnewold)
                    {
                        this.NewRow(true, propDefQta);
                    }
                    else
                    {
                        this.inaddnew = false;
                        this.propDefQta = true;
                        if (qtaOmag != 0)
                            this.OrderCurrentRow(newRiga);
                    }
                }
            }

            this.totRowOutOfSync = true;
            this.IsDirty = true;
            return validate;
        }

        /// <summary>
        /// For each component from ArticoliKit.GetList it opens a row and sets CodFiglio as the
        /// article, with its Des when not blank. Quantity is the component Qta, with 0 taken as 1,
        /// times the parent Qta, so parent 3 and component 2 give 6. The row gets the parent
        /// TipoOmag and a 0 price for Sintetico kits. Rejected rows are dropped through
        /// CancelAddNew.
        /// </summary>
        private void EsplodiKit()
        {
            // The flag is set first and cleared in finally, so the nested SaveRow calls never
            // expand again, even when an error is wrapped and rethrown.
            Documenti.kitExpanded = true;
            WaitCursor.Show(true);
            try
            {
                Articoli.TipoKit tipoKit = (Articoli.TipoKit)this.riga.ClsArticoli.GesKit;
                decimal qta = this.riga.Qta;
                byte tipoOmag = this.riga.TipoOmag;
                
                foreach (DataRow row in ArticoliKit.GetList(data, this.riga.CodArt).Rows)
                {
                    NewRow(true, propDefQta);
                    this.riga.CodArt = Conversions.ToString(row, "CodFiglio");

                    string des = Conversions.ToString(row, "Des");
                    if (des.Trim() != "")
                        this.riga.DesArt = des;
                    decimal tmpQta = Conversions.ToDecimal(row, "Qta");
                    if (tmpQta == 0)
                        tmpQta = 1;
                    this.riga.Qta = tmpQta * qta;
                    this.riga.TipoOmag = tipoOmag;

                    if (tipoKit == Articoli.TipoKit.Sintetico)
                        this.riga.Prz = 0;

                    if (!this.SaveRow(false))
                        this.CancelAddNew();
                }
            }
            catch(Exception ex)
            {
                throw new Exception("Errore nell'esplosione dell'articolo kit", ex);
            }
            finally
            {
                Documenti.kitExpanded = false;
                WaitCursor.Show(false);
            }
        }

        /// <summary>
        /// Adds one row with the same article and unit, quantity qtaOmag and the TipoOmag from
        /// OptionGlobal.ReadTipoOmagSdoppiaRiga. It is saved without opening another blank row, and
        /// a rejected one is dropped.
        /// </summary>
        private void CreaRigaOmaggio(string codArt, string codUm, decimal qtaOmag)
        {
            try
            {
                WaitCursor.Show(true);

                this.NewRow(true, propDefQta);
                this.riga.CodArt = codArt;
                this.riga.CodUm = codUm;
                this.riga.Qta = qtaOmag;
                this.riga.TipoOmag = OptionGlobal.ReadTipoOmagSdoppiaRiga();
                
                if (!this.SaveRow(false))
                    this.CancelAddNew();

                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                throw new Exception("Errore nella creazione della riga omaggio", ex);
            }
        }

        /// <summary>
        /// Renumbers Riga so the current row becomes newRiga + 1 and every other live row above
        /// newRiga moves up by one. With rows 1 to 4, newRiga 2 and row 4 current, row 3 becomes 4
        /// and row 4 becomes 3. RowChanged is raised only when the current row's position stayed
        /// the same.
        /// </summary>
        private void OrderCurrentRow(int newRiga)
        {
            RowEventArgs args = new RowEventArgs();
            if (this.CurrentRow != null)
            {
                this.CurrentRow(this, args);
            }
            int currRiga = Conversions.ToInt(args.CurrentDataRow, "Riga");
            int posCurrRiga = this.RowPosition;
            int posNewDataRow = 0;
            // SuspendEventRow keeps CurrentRowChanged from discarding a pending row while the
            // renumbering reorders the sorted view.
            SuspendEventRow = true;
            try
            {
                for (int i = 0; i < this.dtrig.Rows.Count; i++)
                {
                    DataRow row = this.dtrig.Rows[i];
                    if (row.RowState != DataRowState.Deleted)
                    {
                        int riga = Conversions.ToInt(row, "Riga");
                        if (riga == currRiga)
                        {
                            row["Riga"] = newRiga + 1;
                            posNewDataRow = this.RowPosition;
                        }
                        else if (riga > newRiga)
                        {
                            row["Riga"] = riga + 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                SuspendEventRow = false;
            }
            if (posCurrRiga == posNewDataRow && this.RowChanged != null)
                this.RowChanged(this.riga);
        }

        public string GetCodArt(string barcode)
        {
            return Articoli.GetCodArt(data, barcode);
        }

        /// <summary>
        /// Matches CodArt case-insensitively and moves to the first live match. The index passed is
        /// counted over live rows in dtrig.Rows order.
        /// </summary>
        public bool FindRow(string codart)
        {
            string codartrow = string.Empty;
            int i = 0;
            foreach (DataRow irow in this.dtrig.Rows)
            {
                if (irow.RowState != DataRowState.Deleted)
                {
                    codartrow = Conversions.ToString(irow, "CodArt");
                    if (string.Compare(codartrow, codart, true) == 0)
                    {
                        RowMoveTo(i);
                        return true;
                    }
                    ++i;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing while a blank row is pending. Lots of the current row are deleted first,
        /// and then the UI removes the row through RemoveCurrentRow. If no live row is left, a new
        /// blank row is opened.
        /// </summary>
        public void DeleteRow()
        {
            if (dtrig.Rows.Count != 0 && !inaddnew)
            {
                // LOTTI
                // Cancello i lotti della riga corrente
                if (Documenti.gesLotti != 0)
                {
                    riga.ClsLotti.DeleteLotti(dtLotti);
                }

                if (this.RemoveCurrentRow != null)
                    this.RemoveCurrentRow(this, null);

                this.totRowOutOfSync = true;
                if (this.RowCount == 0)
                    this.NewRow();
                this.IsDirty = true;
            }
        }
        #endregion RIGHE DOCUMENTO

        #region RICHIESTA PROPRIETA' RIGA
        /// <summary>
        /// Proposes DataCons and CodCau for the current row. CodCauPrec from the last saved row is
        /// kept only when a row is not being added and it is non-empty. Otherwise tbDocPro's causal
        /// code is used, falling back to tbDocTipo's.
        /// </summary>
        private void PropDatiRighe()
        {
            if (this.riga == null)
                return;

            this.riga.DataCons = this.DataCons;

            string CodCauRig = this.CodCauPrec;
            if (CodCauRig == string.Empty || this.InAddNew)
            {
                CodCauRig = this.tbDocPro.CodCau;
                if (CodCauRig == null || CodCauRig == string.Empty)
                {
                    CodCauRig = this.tbDocTipo.CodCau;
                }
            }
            this.riga.CodCau = CodCauRig;
        }
        #endregion RICHIESTA PROPRIETA' RIGA

        #region RIGA DOCUMENTO
        /// <summary>
        /// Builds a new RigaDoc for the row reported by CurrentRow and copies every column into it
        /// between BeginInit and EndInit. The handlers are removed from the previous RigaDoc first,
        /// so it no longer forwards events here. When no current row is reported, riga keeps the
        /// previous object.
        /// </summary>
        private void Db2ClsRig()
        {
            RowEventArgs args = new RowEventArgs();
            if (this.CurrentRow != null)
            {
                this.CurrentRow(this, args);
            }
            if (args.CurrentPosition == -1)
                return;

            DataRow irow = args.CurrentDataRow;

            #region SPECIAL DISABLE EVENT
            if (this.riga != null)
            {
                this.riga.RowValueChanged -= new RigaDoc.OnRowValueChanged(this.riga_RowValueChanged);
                this.riga.RowImpChanged -= new RigaDoc.OnRowImpChanged(this.riga_RowImpChanged);
                this.riga.FieldChanged -= new RigaDoc.OnFieldChanged(this.riga_FieldChanged);
                this.riga.UserMessage -= new RigaDoc.OnUserMessage(this.riga_UserMessage);
            }
            this.riga = new RigaDoc(data, this, Documenti.gesLotti, Documenti.propQtaLotti);
            this.riga.RowValueChanged += new RigaDoc.OnRowValueChanged(this.riga_RowValueChanged);
            this.riga.RowImpChanged += new RigaDoc.OnRowImpChanged(this.riga_RowImpChanged);
            this.riga.FieldChanged += new RigaDoc.OnFieldChanged(this.riga_FieldChanged);
            this.riga.UserMessage += new RigaDoc.OnUserMessage(this.riga_UserMessage);
            #endregion SPECIAL DISABLE EVENT
            
            riga.BeginInit();
            try
            {
                #region CONVERSIONE
                riga.Az = Conversions.ToShort(irow, "Az");
                riga.Tipo = Conversions.ToString(irow, "Tipo");
                riga.Anno = Conversions.ToShort(irow, "Anno");
                riga.Serie = Conversions.ToString(irow, "Serie");
                riga.Nr = Conversions.ToInt(irow, "Nr");
                riga.Riga = Conversions.ToInt(irow, "Riga");
                riga.DocTipo = tbDocTipo.DocTipo;
                riga.Guidrec = Conversions.ToGuid(irow, "Guid");
                riga.Starec = Conversions.ToByte(irow, "Starec");
                riga.DataIns = Conversions.ToDate(irow, "DataIns");
                riga.DataMod = Conversions.ToDate(irow, "DataMod");
                riga.UidIns = Conversions.ToString(irow, "UidIns");
                riga.UidMod = Conversions.ToString(irow, "UidMod");
                riga.CodArt = Conversions.ToString(irow, "CodArt");
                riga.DesArt = Conversions.ToString(irow, "DesArt");
                riga.DesAna = Conversions.ToString(irow, "DesAna");
                riga.CodUm = Conversions.ToString(irow, "CodUm");
                riga.Qta = Conversions.ToDecimal(irow, "Qta");
                riga.CodUmMag = Conversions.ToString(irow, "CodUmMag");
                riga.QtaMag = Conversions.ToDecimal(irow, "QtaMag");
                riga.TipoOmag = Conversions.ToByte(irow, "TipoOmag");
                riga.CodUmAnag = Conversions.ToString(irow, "CodUmAnag");
                riga.QtaAnag = Conversions.ToDecimal(irow, "QtaAnag");
                riga.Prz = Conversions.ToDecimal(irow, "Prz");
                riga.Sco1 = Conversions.ToDecimal(irow, "Sco1");
                riga.Sco2 = Conversions.ToDecimal(irow, "Sco2");
                riga.Sco3 = Conversions.ToDecimal(irow, "Sco3");
                riga.Sco4 = Conversions.ToDecimal(irow, "Sco4");
                riga.Sco5 = Conversions.ToDecimal(irow, "Sco5");
                riga.Sco6 = Conversions.ToDecimal(irow, "Sco6");
                riga.Prov1 = Conversions.ToDecimal(irow, "Prov1");
                riga.ProvVal1 = Conversions.ToDecimal(irow, "ProvVal1");
                riga.TotProv1 = Conversions.ToDecimal(irow, "TotProv1");
                riga.PrzNetto = Conversions.ToDecimal(irow, "PrzNetto");
                riga.PrzList = Conversions.ToDecimal(irow, "PrzList");
                riga.PrzNettoStd = Conversions.ToDecimal(irow, "PrzNettoStd");
                riga.Imp = Conversions.ToDecimal(irow, "Imp");
                riga.ImpAcq = Conversions.ToDecimal(irow, "ImpAcq");
                riga.CodIva = Conversions.ToString(irow, "CodIva");
                riga.CodGCons = Conversions.ToString(irow, "CodGCons");
                riga.DataCons = Conversions.ToDate(irow, "DataCons");
                riga.CodCau = Conversions.ToString(irow, "CodCau");
                riga.CodMag = Conversions.ToInt(irow, "CodMag");
                riga.CodCauContr = Conversions.ToString(irow, "CodCauContr");
                riga.CodMagContr = Conversions.ToInt(irow, "CodMagContr");
                riga.Note = Conversions.ToString(irow, "Note");
                riga.AnaCodGrp = Conversions.ToInt(irow, "AnaCodGrp");
                riga.AnaCodCes = Conversions.ToInt(irow, "AnaCodCes");
                riga.TipoVend = Conversions.ToByte(irow, "TipoVend");
                riga.GesMatr = Conversions.ToByte(irow, "GesMatr");
                riga.CodList = Conversions.ToString(irow, "CodList");
                riga.DepAli = Conversions.ToString(irow, "DepAli");
                riga.QtaOmag = Conversions.ToDecimal(irow, "QtaOmag");
                riga.PercQtaOmag = Conversions.ToDecimal(irow, "PercQtaOmag");
                #endregion CONVERSIONE
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                riga.EndInit();
            }
            // QtaOmag is reset after EndInit, so SaveRow on a reopened row sees only PercQtaOmag
            // as a split request unless QtaOmag is entered again.
            riga.QtaOmag = 0;
        }

        /// <summary>
        /// Writes the RigaDoc back into the DataRow reported by CurrentRow, storing zero or empty
        /// values as DBNull as Cls2DbTes does. Insert stamps and a new Guid are written only for a
        /// pending new row, and SyncUid is cleared on every write.
        /// </summary>
        private void Cls2DbRig()
        {
            RowEventArgs args = new RowEventArgs();
            if (this.CurrentRow != null)
            {
                this.CurrentRow(this, args);
            }
            if (args.CurrentPosition == -1)
                return;

            DataRow irow = args.CurrentDataRow;

            irow["DocTipo"] = tbDocTipo.DocTipo;
            if (riga.Starec == Shared.FlagStarec.Normale)
                irow["Starec"] = DBNull.Value;
            else
                irow["Starec"] = riga.Starec;
            if (riga.CodArt == string.Empty)
                irow["CodArt"] = DBNull.Value;
            else
                irow["CodArt"] = riga.CodArt;
            if (riga.DesArt == string.Empty)
                irow["DesArt"] = DBNull.Value;
            else
                irow["DesArt"] = riga.DesArt;
            if (riga.DesAna == string.Empty)
                irow["DesAna"] = DBNull.Value;
            else
                irow["DesAna"] = riga.DesAna;
            if (riga.CodUm == string.Empty)
                irow["CodUm"] = DBNull.Value;
            else
                irow["CodUm"] = riga.CodUm;
            if (riga.Qta == 0)
                irow["Qta"] = DBNull.Value;
            else
                irow["Qta"] = riga.Qta;
            if (riga.CodUmMag == string.Empty)
                irow["CodUmMag"] = DBNull.Value;
            else
                irow["CodUmMag"] = riga.CodUmMag;
            if (riga.QtaMag == 0)
                irow["QtaMag"] = DBNull.Value;
            else
                irow["QtaMag"] = riga.QtaMag;
            if (riga.TipoOmag == 0)
                irow["TipoOmag"] = DBNull.Value;
            else
                irow["TipoOmag"] = riga.TipoOmag;
            if (riga.CodUmAnag == string.Empty)
                irow["CodUmAnag"] = DBNull.Value;
            else
                irow["CodUmAnag"] = riga.CodUmAnag;
            if (riga.QtaAnag == 0)
                irow["QtaAnag"] = DBNull.Value;
            else
                irow["QtaAnag"] = riga.QtaAnag;
            if (riga.Prz == 0)
                irow["Prz"] = DBNull.Value;
            else
                irow["Prz"] = riga.Prz;
            if (riga.Sco1 == 0)
                irow["Sco1"] = DBNull.Value;
            else
                irow["Sco1"] = riga.Sco1;
            if (riga.Sco2 == 0)
                irow["Sco2"] = DBNull.Value;
            else
                irow["Sco2"] = riga.Sco2;
            if (riga.Sco3 == 0)
                irow["Sco3"] = DBNull.Value;
            else
                irow["Sco3"] = riga.Sco3;
            if (riga.Sco4 == 0)
                irow["Sco4"] = DBNull.Value;
            else
                irow["Sco4"] = riga.Sco4;
            if (riga.Sco5 == 0)
                irow["Sco5"] = DBNull.Value;
            else
                irow["Sco5"] = riga.Sco5;
            if (riga.Sco6 == 0)
                irow["Sco6"] = DBNull.Value;
            else
                irow["Sco6"] = riga.Sco6;
            if (riga.Prov1 == 0)
                irow["Prov1"] = DBNull.Value;
            else
                irow["Prov1"] = riga.Prov1;
            if (riga.ProvVal1 == 0)
                irow["ProvVal1"] = DBNull.Value;
            else
                irow["ProvVal1"] = riga.ProvVal1;
            if (riga.TotProv1 == 0)
                irow["TotProv1"] = DBNull.Value;
            else
                irow["TotProv1"] = riga.TotProv1;
            if (riga.Imp == 0)
                irow["Imp"] = DBNull.Value;
            else
                irow["Imp"] = riga.Imp;
            if (riga.ImpAcq == 0)
                irow["ImpAcq"] = DBNull.Value;
            else
                irow["ImpAcq"] = riga.ImpAcq;
            if (riga.PrzNetto == 0)
                irow["PrzNetto"] = DBNull.Value;
            else
                irow["PrzNetto"] = riga.PrzNetto;
            if (riga.PrzList == 0)
                irow["PrzList"] = DBNull.Value;
            else
                irow["PrzList"] = riga.PrzList;
            if (riga.PrzNettoStd == 0)
                irow["PrzNettoStd"] = DBNull.Value;
            else
                irow["PrzNettoStd"] = riga.PrzNettoStd;
            if (riga.CodIva == string.Empty)
                irow["CodIva"] = DBNull.Value;
            else
                irow["CodIva"] = riga.CodIva;
            if (riga.CodGCons == string.Empty)
                irow["CodGCons"] = DBNull.Value;
            else
                irow["CodGCons"] = riga.CodGCons;
            if (riga.DataCons == DateTime.MinValue)
                irow["DataCons"] = DBNull.Value;
            else
                irow["DataCons"] = riga.DataCons;
            if (riga.CodCau == string.Empty)
                irow["CodCau"] = DBNull.Value;
            else
                irow["CodCau"] = riga.CodCau;
            if (riga.CodMag == 0)
                irow["CodMag"] = DBNull.Value;
            else
                irow["CodMag"] = riga.CodMag;
            if (riga.CodCauContr == string.Empty)
                irow["CodCauContr"] = DBNull.Value;
            else
                irow["CodCauContr"] = riga.CodCauContr;
            if (riga.CodMagContr == 0)
                irow["CodMagContr"] = DBNull.Value;
            else
                irow["CodMagContr"] = riga.CodMagContr;
            if (riga.Note == string.Empty)
                irow["Note"] = DBNull.Value;
            else
                irow["Note"] = riga.Note;
            if (riga.AnaCodGrp == 0)
                irow["AnaCodGrp"] = DBNull.Value;
            else
                irow["AnaCodGrp"] = riga.AnaCodGrp;
            if (riga.AnaCodCes == 0)
                irow["AnaCodCes"] = DBNull.Value;
            else
                irow["AnaCodCes"] = riga.AnaCodCes;
            if (riga.TipoVend == 0)
                irow["TipoVend"] = DBNull.Value;
            else
                irow["TipoVend"] = riga.TipoVend;
            if (riga.GesMatr == 0)
                irow["GesMatr"] = DBNull.Value;
            else
                irow["GesMatr"] = riga.GesMatr;
            if (riga.CodList == string.Empty)
                irow["CodList"] = DBNull.Value;
            else
                irow["CodList"] = riga.CodList;
            if (riga.DepAli == string.Empty)
                irow["DepAli"] = DBNull.Value;
            else
                irow["DepAli"] = riga.DepAli;
            if (riga.QtaOmag == 0)
                irow["QtaOmag"] = DBNull.Value;
            else
                irow["QtaOmag"] = riga.QtaOmag;
            if (riga.PercQtaOmag == 0)
                irow["PercQtaOmag"] = DBNull.Value;
            else
                irow["PercQtaOmag"] = riga.PercQtaOmag;
            
            
            if (inaddnew)
            {
                irow["DataIns"] = DateTime.Now;
                irow["UidIns"] = "Mobile";
                riga.Guidrec = Guid.NewGuid();
            }
            irow["Guid"] = riga.Guidrec;
            irow["DataMod"] = DateTime.Now;
            irow["UidMod"] = "Mobile";

            irow["SyncUid"] = DBNull.Value;
        }

        /// <summary>
        /// After a change of current row, a pending blank row is discarded unless NewRow or
        /// OrderCurrentRow set SuspendEventRow. The new row is then loaded, and a pending row gets
        /// proposed values. Errors go to Shared.HandleError rather than to the caller.
        /// </summary>
        public void CurrentRowChanged()
        {
            try
            {
                if (!this.SuspendEventRow && inaddnew)
                    CancelNewRow();

                Db2ClsRig();

                if (inaddnew)
                    PropDatiRighe();

                this.RowChanged(this.riga);
            }
            catch(Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }
        #endregion RIGA DOCUMENTO

        #region DELEGATE FUNCTIONS RIGA
        private void riga_RowValueChanged()
        {
            // Passes RigaDoc changes on as RowChanged, invoked without a null check.
            this.RowChanged(this.riga);
        }

        private void riga_RowImpChanged()
        {
            // Passes RigaDoc amount changes on; RowImpChanged is invoked without a null check
            // here.
            RowImpChanged();
        }

        private void riga_FieldChanged(string name, object value)
        {
            if (this.FieldChanged != null)
                this.FieldChanged(name, value);
        }

        private void riga_UserMessage(string message)
        {
            if (this.UserMessage != null)
                this.UserMessage(message);
        }
        #endregion DELEGATE FUNCTIONS RIGA


        #region VALIDATE
        /// <summary>
        /// Recalculates the totals first, so every check sees current figures. It stops at the
        /// first failing check in this order: customer, ValidateCliente, rows, pending row, budget,
        /// margin, reso. Budget, margin (unless Blocca) and reso (unless checkResi is 2) ask
        /// UserQuestion and take its answer; without a handler they pass.
        /// </summary>
        public bool Validate()
        {
            bool ris = true;

            this.RicalcolaTotali();

            if (!this.anag.Exist)
            {
                if (this.UserMessage != null)
                    this.UserMessage("Indicare il cliente");
                ris = false;
            }
            else if (ValidateCliente() != FlagValidate.Valido)
            {
                ris = false;
            }
            else if (!this.HasRows)
            {
                if (this.UserMessage != null)
                    this.UserMessage("Caricare almeno una riga documento");
                ris = false;
            }
            else if (this.InAddNew && this.riga.CodArt != string.Empty)
            {
                if (this.UserMessage != null)
                    this.UserMessage("E' presente una riga doc. non confermata");
                ris = false;
            }
            else if (this.CodBudget.Trim() != string.Empty && this.BudgetResiduo <= 0)
            {
                if (this.UserQuestion != null)
                    this.UserQuestion("Attenzione è terminato il budget omaggi.\r\nProseguire ugualmente?", out ris);
            }
            else if (!this.ValidateMargineOperativo())
            {
                string mess = "Attenzione l'imponibile del documento è inferiore al margine operativo.";
                if (OptionGlobal.ReadCheckMarOp() == OptionGlobal.OpzGenericCheck.Blocca)
                {
                    if (this.UserMessage != null)
                        this.UserMessage(mess);
                    ris = false;
                }
                else
                {
                    if (this.UserQuestion != null)
                        this.UserQuestion(mess, out ris);
                }
            }
            else if (this.ValidateResi())
            {
                if (Documenti.checkResi == 2)
                {
                    if (this.UserMessage != null)
                        this.UserMessage("Attenzione è stato superato il totale reso disponibile");
                    ris = false;
                }
                else
                {
                    if (this.UserQuestion != null)
                        this.UserQuestion("Attenzione è stato superato il totale reso disponibile.\r\nProseguire ugualmente?", out ris);
                }
            }

            return ris;
        }

        /// <summary>
        /// The first group stops at the first failure: customer, existing article, article or
        /// description, duplicate article with Blocca, DepAli, non-zero Qta, known CodIva. The
        /// later checks run only while ris is still true, and a warning-only setting shows its
        /// message but keeps the row valid.
        /// </summary>
        public bool ValidateRiga()
        {
            bool ris = true;
            if (!this.anag.Exist)
            {
                if (this.UserMessage != null)
                    this.UserMessage("Indicare il cliente");
                ris = false;
            }
            else if (!this.riga.ClsArticoli.Exist)
            {
                if (this.UserMessage != null)
                    this.UserMessage(string.Format("Articolo '{0}' inesistente", this.riga.CodArt));
                ris = false;
            }
            else if (this.riga.CodArt == "" && this.riga.DesArt == "")
            {
                if (this.UserMessage != null)
                    this.UserMessage("Immettere articolo o descrizione");
                ris = false;
            }
            else if (OptionGlobal.DocArticoliDuplicati == OptionGlobal.OpzDocArtDuplicati.Blocca && this.ExistArticolo(this.riga.CodArt, this.riga.Riga))
            {
                if (this.UserMessage != null)
                    this.UserMessage("Codice articolo già presente nel documento");
                ris = false;
            }
            else if (DepAliPrec != NOT_FILLED && string.Compare(DepAliPrec, this.riga.DepAli, true) != 0)
            {
                if (this.UserMessage != null)
                    this.UserMessage(string.Format("Articolo '{0}' con deperibilità '{1}' diversa da '{2}'", this.riga.CodArt, this.riga.DepAli, this.DepAliPrec));
                ris = false;
            }
            else if (this.riga.Qta == 0)
            {
                if (this.UserMessage != null)
                    this.UserMessage("Immettere la quantità");
                ris = false;
            }
            else if (TbIva.Decodifica(this.riga.CodIva) == "<INESISTENTE>")
            {
                if (this.UserMessage != null)
                    this.UserMessage(string.Format("Codice iva '{0}' inesistente", this.riga.CodIva));
                ris = false;
            }

            // With riass handling 1, an article that is missing from or excluded in the customer's
            // list triggers the message, and it blocks only under Blocca.
            if (ris && this.OPT_GestioneRiass == 1)
            {
                if (riga.TipoRiass == ArticoliRiass.FlagTipo.Inesistente || riga.TipoRiass == ArticoliRiass.FlagTipo.Escluso)
                {
                    OptionGlobal.OpzGenericCheck optRiass = OptionGlobal.ReadCheckRiass();
                    if (optRiass != OptionGlobal.OpzGenericCheck.Nessuno)
                    {
                        if (UserMessage != null)
                            UserMessage(string.Format("L'articolo '{0}' non può essere venduto al cliente selezionato", riga.CodArt));
                        if (optRiass == OptionGlobal.OpzGenericCheck.Blocca)
                            ris = false;
                    }
                }
            }

            if (ris)
            {
                // For BA, BV and MM a row that moves stock (QtaMag not 0) needs both CodCau and
                // CodMag.
                if (this.tbDocTipo.DocTipo == "BA" || this.tbDocTipo.DocTipo == "BV" || this.tbDocTipo.DocTipo == "MM")
                {
                    if (this.riga.CodCau == "" || this.riga.CodMag == 0)
                    {
                        if (this.riga.QtaMag != 0)
                        {
                            if (this.UserMessage != null)
                                this.UserMessage("Immettere la causale e/o magazzino");
                            ris = false;
                        }
                    }
                }
            }
            if (ris && OptionGlobal.ReadCheckMatrSempl() != OptionGlobal.OpzGenericCheck.Nessuno)
            {
                // Only rows with GesMatr 2 and a '+' causal sign are checked:
                // Matricole.CheckEsiCliente must find the article at the customer.
                if (this.riga.GesMatr == 2 && TbCauMag.GetSign(data, null, this.riga.CodCau) == "+" &&
                    !Matricole.CheckEsiCliente(data, this.riga.CodArt, this.AnaTipo, this.AnaCod))
                {
                    if (this.UserMessage != null)
                        this.UserMessage("Matricola non presente presso il cliente");
                    if (OptionGlobal.ReadCheckMatrSempl() == OptionGlobal.OpzGenericCheck.Blocca)
                        ris = false;
                }
            }

            // When the type is checked and the causal Esis is '-', a QtaMag above the warehouse
            // total warns or blocks; for example QtaMag 10 against esis 7.
            if (ris && OptionGlobal.DocToCheckEsis(this.tbDocTipo.DocTipo) && OptionGlobal.ReadCheckEsis() != OptionGlobal.OpzGenericCheck.Nessuno && riga.ClsTbCauMag.Esis == "-")
            {
                decimal esis = ProgrMag.GetEsisTot(data, riga.CodMag, riga.CodArt);
                if (riga.QtaMag > esis)
                {
                    if (UserMessage != null)
                        UserMessage(string.Format("Quantità a magazzino di '{0}' non sufficiente ({1})", riga.CodArt, esis));
                    if (OptionGlobal.ReadCheckEsis() == OptionGlobal.OpzGenericCheck.Blocca)
                        ris = false;
                }
            }

            // Compares QtaMag with the article's Disponibilita for the document types that
            // OptionGlobal.DocToCheckDisp selects.
            if (ris && OptionGlobal.DocToCheckDisp(this.tbDocTipo.DocTipo) && OptionGlobal.ReadCheckDisp() != OptionGlobal.OpzGenericCheck.Nessuno && riga.QtaMag > riga.ClsArticoli.Disponibilita)
            {
                if (UserMessage != null)
                    UserMessage(string.Format("Disponibilità a magazzino di '{0}' non sufficiente ({1})", riga.CodArt, riga.ClsArticoli.Disponibilita));
                if (OptionGlobal.ReadCheckDisp() == OptionGlobal.OpzGenericCheck.Blocca)
                    ris = false;
            }

            return ris;
        }

        private bool ValidateResi()
        {
            if (Documenti.checkResi == 0)
                return false;
            // True when the limit is exceeded: TotReso plus ResUti above MaxResoAmmesso. TotReso
            // 200, ResUti 450 and limit 600 give 50, which is above 0.
            return this.TotReso - this.MaxResoAmmesso + this.ResUti > 0;
        }

        private bool ValidateMargineOperativo()
        {
            // Passes when percMar is 0 or the option is Nessuno.
            if (this.percMar == 0 || OptionGlobal.ReadCheckMarOp() == OptionGlobal.OpzGenericCheck.Nessuno)
                return true;
            // Otherwise TotMarOp must stay below TotImp minus TotProv1: 1050 against 1200 - 100 =
            // 1100 passes.
            return this.TotMarOp < this.TotImp - this.TotProv1;
        }

        private bool ExistArticolo(string codart, int nrriga)
        {
            bool ris = false;
            int riga;
            string codartRiga;
            foreach (DataRow irow in this.dtrig.Rows)
            {
                if (irow.RowState != DataRowState.Deleted)
                {
                    riga = Conversions.ToInt(irow, "Riga");
                    codartRiga = Conversions.ToString(irow, "CodArt");
                    // The row with the same Riga is skipped, so the row being checked does not
                    // match itself; the comparison ignores case.
                    if (nrriga != riga && codart.Equals(codartRiga, StringComparison.OrdinalIgnoreCase))
                    {
                        ris = true;
                        break;
                    }
                }
            }
            return ris;
        }
        #endregion VALIDATE

        #region STAMPA
        /// <summary>
        /// Rebuilds the print totals of this document. It creates the table, clears this document's
        /// entries, recomputes castaliq from the rows, and inserts it with the payment figures from
        /// the last CalcolaPagamenti. Any error is wrapped with its message.
        /// </summary>
        private void StampaAggiornaTotali()
        {
            try
            {
                data.PrintingTotalsCreateTable();
                data.PrintingTotalsDeleteData(this.Az, this.Tipo, this.Anno, this.Serie, this.Nr);

                Hashtable castaliq = null;
                decimal omaggi = 0, resi = 0, prov = 0, impAcq = 0;
                int colli = this.TotColli;
                CalcolaRiepilogoDatiDaRighe(out castaliq, out omaggi, out resi, out prov, out impAcq, ref colli);
                // The print totals accept at most five distinct rates; a sixth makes the whole
                // update fail.
                if (castaliq.Count > 5)
                    throw new Exception("Castelletto aliquote iva con più di 5 aliquote diverse non supportato");
                
                data.PrintingTotalsInsertData(this.Az, this.Tipo, this.Anno, this.Serie, this.Nr, castaliq, this.TotFatSosp, this.TotDocDaPag, this.TotInsSosp, this.TotDdtSosp, this.ImpPagFat, this.ImpPagIns);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Errore nell'aggiornamento dei totali: {0}", ex.Message), ex);
            }
        }

        public void Stampa(int printPort)
        {
            try
            {
                // Totals are written before Global.Print runs, and the number of copies comes from
                // the document type.
                this.StampaAggiornaTotali();
                Global.Print(printPort, tbDocTipo.NrCopie, "doc", this);
            }
            catch
            {
                throw;
            }
        }
        #endregion STAMPA
    }
}
