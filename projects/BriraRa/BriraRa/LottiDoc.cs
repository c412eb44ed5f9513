/*
 * Edits the lot sub-rows of one document line in a private table that a grid binds to. The
 * constructor copies the line's rows out of the document-wide lot table, and setting
 * BindingManagerBase hooks position changes and opens a blank new row. The values of the row being
 * edited live in fields: Db2ClsRig loads them from a row, the Qta and QtaMag setters convert
 * between units, and SaveRow writes them back through Cls2DbRig. SyncLottiTo then copies the
 * result into the document table. The flags inaddnew and SuspendEventRow, the index addnewidx and
 * the counter maxSubRiga coordinate NewRow, CancelNewRow and the position-change handler.
 */
namespace BriraRa
{
    using System;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;
    using LorleTec.Core;

    public class LottiDoc : IDisposable
    {
        #region Delegates

        /// <summary>
        /// Signature of the notification raised after the bound position changes and the fields
        /// have been reloaded.
        /// </summary>
        public delegate void OnRowChanghed();

        #endregion

        #region Member variables

        /// <summary>
        /// Holds the handlers added through the RowChanghed event. bm_CurrentChanged calls it on
        /// every position change.
        /// </summary>
        private OnRowChanghed ac = null;
        private BindingManagerBase bm = null;
        private OneData data = null;
        private RigaDoc riga;
        private DataTable dtLottiRiga;
        /// <summary>
        /// True from NewRow until SaveRow, CancelNewRow or FindRow ends the pending blank row. It
        /// also blocks a second NewRow.
        /// </summary>
        private bool inaddnew = false;
        /// <summary>
        /// Set only while NewRow moves the position, so that the handler does not cancel the row
        /// just created.
        /// </summary>
        private bool SuspendEventRow = false;
        /// <summary>
        /// Table index of the pending new row. NewRow sets the binding position to it, and
        /// CancelNewRow removes the row at it.
        /// </summary>
        private int addnewidx = -1;

        private Guid guid;
        private int subRiga;
        private string codLotto = "", codAlt = "";
        private string codUm = "", codUmMag = "", codUmAnag = "";
        private decimal qta, qtaMag, qtaAnag;
        /// <summary>
        /// Part of the line quantity not yet given to lots. It starts at riga.Qta, each SaveRow
        /// subtracts the saved qta from it, and it never goes below 0. When propQta is set, NewRow
        /// uses it as the default quantity.
        /// </summary>
        private decimal qtaResidua;
        private bool propQta;
        /// <summary>
        /// Row whose values are in the fields. Cls2DbRig uses it when there is no binding manager.
        /// </summary>
        private DataRow current = null;
        /// <summary>
        /// Highest SubRiga seen. NewRow increments it and gives the result to the new row, so
        /// sub-row numbers keep rising within the line.
        /// </summary>
        private int maxSubRiga = 0;

        #endregion

        #region Costructor, Properties
        /// <summary>
        /// Copies the line's existing lots at once, so dtLottiRiga is ready before any binding is
        /// attached.
        /// </summary>
        public LottiDoc(OneData data, RigaDoc riga, bool propQta)
        {
            this.data = data;
            this.riga = riga;
            this.propQta = propQta;
            this.SyncLottiFrom(riga.ClsDocumenti.DtLotti);
        }

        /// <summary>
        /// Subscribing and then calling NewRow means the grid opens on a blank row, with its
        /// position already set through the manager.
        /// </summary>
        public BindingManagerBase BindingManagerBase
        {
            set
            {
                this.bm = value;
                bm.CurrentChanged += new EventHandler(bm_CurrentChanged);
                this.NewRow();
            }
        }
        public DataTable DtLotti
        {
            get
            {
                return this.dtLottiRiga;
            }
        }
        public string CodLotto
        {
            get
            {
                return this.codLotto;
            }
            set
            {
                this.codLotto = value;
            }
        }
        public decimal Qta
        {
            get
            {
                return this.qta;
            }
            set
            {
                // Conversion runs only when the value changes, so assigning the same quantity
                // again leaves qtaMag as it is.
                if (this.qta != value)
                {
                    this.qta = value;
                    // se le u.m. documento e magazzino coincidono, la qta' magazzino coincide con la qta' documento
                    if (string.Compare(this.riga.CodUm.Trim(), this.riga.CodUmMag.Trim(), true) == 0)
                        this.qtaMag = this.qta;
                    else if (this.qta != 0 && this.riga.CodUm.Trim() != string.Empty)
                        this.qtaMag = ArticoliUm.ConvertToMag(this.data, this.riga.CodArt, this.riga.CodUm, this.qta, this.qtaMag);
                    else
                        this.qtaMag = 0;
                }
            }
        }
        /// <summary>
        /// Converts the warehouse quantity back to the document unit only when
        /// RigaDoc.CalcFormulaInv is 0. Otherwise qta keeps its value.
        /// </summary>
        public decimal QtaMag
        {
            get
            {
                return this.qtaMag;
            }
            set
            {
                if (this.qtaMag != value)
                {
                    this.qtaMag = value;
                    if (RigaDoc.CalcFormulaInv == 0)
                    {
                        // A zero quantity, or a line with no document unit, resets qta to 0
                        // without calling the converter.
                        if (this.qtaMag != 0 && this.riga.CodUm.Trim() != string.Empty)
                            this.qta = ArticoliUm.ConvertToDoc(this.data, this.riga.CodArt, this.riga.CodUm, this.qtaMag, this.qta);
                        else
                            this.qta = 0;
                    }
                }
            }
        }
        public string CodAlt
        {
            get
            {
                return this.codAlt;
            }
            set
            {
                this.codAlt = value;
            }
        }
        #endregion

        #region General methods
        #region DataTable DtLotti
        /// <summary>
        /// Flat pairs of column name and caption: the even indexes hold names and the odd ones hold
        /// their labels.
        /// </summary>
        public static readonly string[] FieldsMetadata =
        {
            "Az", "Azienda", "Tipo", "Tipo", "Anno", "Anno", "Serie", "Serie", "Nr", "Nr", "Riga", "Riga", "SubRiga", "Sottoriga",
            "CodLotto", "Lotto", "Guid", "Guid", "Starec", "Stato rec.", "DataIns", "Data inserimento", "DataMod", "Data ult. modifica", "UidIns", "Utente inserimento", "UidMod", "Utente uld. modifica",
            "CodUm", "UM", "Qta", "Q.tà", "CodUmMag", "UM Magaz.", "QtaMag", "Q.tà Magaz.", "CodUmAnag", "UM Anag.", "QtaAnag", "Q.tà Anag.", "CodAlt", "Cod. alternativo"
        };
        private static string fieldNames = null;
        /// <summary>
        /// Built once from the even entries of FieldsMetadata and cached in a static field. The
        /// result reads "Az, Tipo, Anno, …" and the trailing ", " is removed.
        /// </summary>
        public static string FieldNames
        {
            get
            {
                if (fieldNames == null)
                {
                    StringBuilder sb = new StringBuilder();
                    int i = 0;
                    foreach (string item in LottiDoc.FieldsMetadata)
                    {
                        if ((i % 2) == 0)
                        {
                            sb.Append(item);
                            sb.Append(", ");
                        }
                        i++;
                    }
                    if (sb.Length > 0)
                        sb.Remove(sb.Length - 2, 2);
                    fieldNames = sb.ToString();
                }
                return fieldNames;
            }
        }
        public static readonly string[][] DefaultVisibleFields =
        {
            new string[]{"CodLotto", "Qta"},
            new string[]{"CodAlt", "CodLotto", "CodUm", "Qta", "CodUmMag", "QtaMag"},
            new string[]{"SubRiga", "Sottoriga"},
        };
        #endregion
        /// <summary>
        /// Looks up the lot code for an alternative code, limited to the article of this line.
        /// </summary>
        public string GetCodLottoFromCodAlt(string codAlt)
        {
            return ArticoliLotti.GetCodLotto(this.data, this.riga.CodArt, codAlt);
        }
        /// <summary>
        /// Checks whether the lot code exists for this line's article.
        /// </summary>
        public bool CheckArticoliLotti(string cod)
        {
            return ArticoliLotti.CheckIfExist(this.data, this.riga.CodArt, cod);
        }
        public bool IsInAddnew
        {
            get
            {
                return this.inaddnew;
            }
        }
        private void SyncLottiFrom(DataTable dtLotti)
        {
            // Clone copies only the schema, so the private table starts empty with the same
            // columns as the document table.
            this.dtLottiRiga = dtLotti.Clone();
            this.dtLottiRiga.Clear();
            // The residual quantity is reset to the full line quantity and is not reduced by the
            // lots already present.
            this.qtaResidua = this.riga.Qta;
            this.maxSubRiga = 0;
            if (dtLotti.Rows.Count != 0)
            {
                // sincronizza l'aggregato di questa riga con la tabella della testata
                DataRow[] dr = dtLotti.Select("Riga = " + Conversions.ToSql(this.riga.ClsDocumenti.NrRiga));
                foreach (DataRow dr1 in dr)
                {
                    this.dtLottiRiga.ImportRow(dr1);
                    int rsubRiga = Conversions.ToInt(dr1, "SubRiga");
                    if (rsubRiga > this.maxSubRiga)
                        this.maxSubRiga = rsubRiga;
                }
                // Marks every imported row Unchanged. Only rows added after this point are in the
                // Added state, and the second pass of SyncLottiTo relies on that.
                this.dtLottiRiga.AcceptChanges();
            }
        }
        /// <summary>
        /// Copies this object's edits into the document table in two passes. The first pass goes
        /// over the document rows of this line: a row with no matching SubRiga in the local table
        /// is removed or marked deleted, and a row with a match is overwritten field by field. The
        /// second pass inserts local Added rows that the document table does not have yet.
        /// </summary>
        public void SyncLottiTo(DataTable dtLotti)
        {
            // cancella dalla cache tutte le righe di questa riga che sono state eliminate in questo oggetto
            DataRow[] dr = dtLotti.Select("Riga = " + Conversions.ToSql(this.riga.ClsDocumenti.NrRiga));
            foreach (DataRow dr1 in dr)
            {
                if (dr1.RowState != DataRowState.Deleted)
                {
                    int rsubRiga = Conversions.ToInt(dr1, "SubRiga");
                    DataRow[] foundRows = this.dtLottiRiga.Select("Riga = " + Conversions.ToSql(this.riga.ClsDocumenti.NrRiga) + " AND SubRiga = " + Conversions.ToSql(rsubRiga));
                    if (foundRows.Length == 0)
                    {
                        bool isAdded = dr1.RowState == DataRowState.Added;
                        // Rows still Added have never been persisted, so they are just removed;
                        // other rows are marked Deleted and kept, so the save deletes them.
                        if (!isAdded) dr1.Delete();
                        else dtLotti.Rows.Remove(dr1);
                        continue;
                    }
                    // The key columns and the insert stamp of the document row are kept. Only the
                    // lot data, the Guid and the modification stamp are replaced.
                    DataRow dr2 = foundRows[0];
                    dr1["Guid"] = dr2["Guid"];
                    dr1["Starec"] = dr2["Starec"];
                    dr1["DataMod"] = dr2["DataMod"];
                    dr1["UidMod"] = dr2["UidMod"];
                    dr1["CodLotto"] = dr2["CodLotto"];
                    dr1["CodUm"] = dr2["CodUm"];
                    dr1["Qta"] = dr2["Qta"];
                    dr1["CodUmMag"] = dr2["CodUmMag"];
                    dr1["QtaMag"] = dr2["QtaMag"];
                    dr1["CodUmAnag"] = dr2["CodUmAnag"];
                    dr1["QtaAnag"] = dr2["QtaAnag"];
                    dr1["CodAlt"] = dr2["CodAlt"];
                }
            }
            foreach (DataRow dr1 in this.dtLottiRiga.Rows)
            {
                if (dr1.RowState == DataRowState.Deleted)
                    continue;
                // Skips the blank row that NewRow always leaves pending, so an unfilled lot is
                // never copied into the document.
                if (string.IsNullOrEmpty(Conversions.ToString(dr1, "CodLotto")))
                    continue;
                // Unchanged or modified local rows came from the document table or were copied in
                // an earlier call, so the first pass has already updated them.
                if (dr1.RowState != DataRowState.Added)
                    continue;
                int rsubRiga = Conversions.ToInt(dr1, "SubRiga");
                DataRow[] foundRows = dtLotti.Select("Riga = " + Conversions.ToSql(this.riga.ClsDocumenti.NrRiga) + " AND SubRiga = " + Conversions.ToSql(rsubRiga));
                // This check stops a row from being inserted twice when SyncLottiTo runs again
                // after an earlier sync.
                if (foundRows.Length == 0)
                {
                    // Aggiunge la riga nel caso non sia presente gia' in cache
                    DataRow row = dtLotti.NewRow();
                    row["Az"] = this.riga.ClsDocumenti.Az;
                    row["Tipo"] = this.riga.ClsDocumenti.Tipo;
                    row["Anno"] = this.riga.ClsDocumenti.Anno;
                    row["Serie"] = this.riga.ClsDocumenti.Serie;
                    row["Nr"] = this.riga.ClsDocumenti.Nr;
                    row["Riga"] = this.riga.ClsDocumenti.NrRiga;
                    row["SubRiga"] = dr1["SubRiga"];
                    row["Guid"] = dr1["Guid"];
                    row["DataIns"] = dr1["DataIns"];
                    row["UidIns"] = dr1["UidIns"];
                    row["Starec"] = dr1["Starec"];
                    row["DataMod"] = dr1["DataMod"];
                    row["UidMod"] = dr1["UidMod"];
                    row["CodLotto"] = dr1["CodLotto"];
                    row["CodUm"] = dr1["CodUm"];
                    row["Qta"] = dr1["Qta"];
                    row["CodUmMag"] = dr1["CodUmMag"];
                    row["QtaMag"] = dr1["QtaMag"];
                    row["CodUmAnag"] = dr1["CodUmAnag"];
                    row["QtaAnag"] = dr1["QtaAnag"];
                    row["CodAlt"] = dr1["CodAlt"];
                    dtLotti.Rows.Add(row);
                }
            }
        }
        public void NewRow()
        {
            // Only one pending new row is allowed at a time.
            if (this.inaddnew)
                return;
            try
            {
                // Changing bm.Position below fires bm_CurrentChanged. This flag stops that handler
                // from cancelling the new row, but it still reloads the fields from the new row.
                this.SuspendEventRow = true;
                this.inaddnew = true;
                DataRow dr = this.dtLottiRiga.NewRow();
                dr["Az"] = this.riga.ClsDocumenti.Az;
                dr["Tipo"] = this.riga.ClsDocumenti.Tipo;
                dr["Anno"] = this.riga.ClsDocumenti.Anno;
                dr["Serie"] = this.riga.ClsDocumenti.Serie;
                dr["Nr"] = this.riga.ClsDocumenti.Nr;
                dr["Riga"] = this.riga.ClsDocumenti.NrRiga;
                this.maxSubRiga++;
                dr["SubRiga"] = this.maxSubRiga;
                // Goes through the property, so qtaMag is converted as well. With propQta set and
                // a residual of 6, the row starts at 6; otherwise it starts at 1.
                this.Qta = (this.propQta) ? this.qtaResidua : 1;
                dr["Qta"] = this.Qta;
                dr["QtaMag"] = this.QtaMag;
                this.dtLottiRiga.Rows.Add(dr);
                this.current = dr;
                // Assumes the bound list shows the table rows in the same order, with the new row
                // last.
                this.addnewidx = this.dtLottiRiga.Rows.Count - 1;
                if (this.bm != null)
                    this.bm.Position = this.addnewidx;
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            finally
            {
                this.SuspendEventRow = false;
            }
        }
        /// <summary>
        /// Removes every lot of this line from the document table; rows never persisted are dropped
        /// outright, the rest are marked Deleted and kept, so the save deletes them.
        /// </summary>
        public void DeleteLotti(DataTable dtLotti)
        {
            // Works only on the table passed in. The local copy in dtLottiRiga is not touched.
            DataRow[] dr = dtLotti.Select("Riga = " + Conversions.ToSql(this.riga.ClsDocumenti.NrRiga));
            foreach (DataRow dr1 in dr)
            {
                bool isAdded = dr1.RowState == DataRowState.Added;
                if (!isAdded) dr1.Delete();
                else dtLotti.Rows.Remove(dr1);
            }
            return;
        }
        public void CancelNewRow()
        {
            // Without a binding manager, nothing is removed and inaddnew stays true.
            if (this.bm == null)
                return;
            if (this.bm.Count >= 1)
            {
                // The pending row is still Added, so RemoveAt takes it out of the table
                // completely.
                this.dtLottiRiga.Rows.RemoveAt(this.addnewidx);
            }
            this.subRiga--;
            this.inaddnew = false;
        }
        public void SaveRow(bool readdNew)
        {
            // Each save subtracts the full quantity of the saved row. For example, with a line Qta
            // of 10, saving 4 leaves 6, and then saving 8 leaves 0 instead of -2.
            this.qtaResidua -= this.qta;
            if (this.qtaResidua < 0)
                this.qtaResidua = 0;
            // The unit codes must be set before ConvertQtaToAnag, because its fallback copies
            // codUm.
            this.codUm = this.riga.CodUm;
            this.codUmMag = this.riga.CodUmMag;
            this.ConvertQtaToAnag();
            // Runs while inaddnew is still true, so a new row takes the insert branch that fills
            // in the keys, the insert stamp and a fresh Guid.
            this.Cls2DbRig();
            this.inaddnew = false;
            if (readdNew) NewRow();
        }
        private void ConvertQtaToAnag()
        {
            // se non c'e' conversione dalla magazzino definita in anagrafica, le u.m. anagrafica coincidono con quelle documento
            if (this.riga.ClsDocumenti.ClsAnag.TipoUm == 0 || !ArticoliUm.ConvertToAnag(this.data, this.riga.CodArt, this.riga.ClsDocumenti.ClsAnag.TipoUm, this.qtaMag, out this.codUmAnag, out this.qtaAnag))
            {
                this.codUmAnag = this.codUm;
                this.qtaAnag = this.qta;
            }
        }
        /// <summary>
        /// Sums Qta over live rows that have a lot code. With lots A at 3, B at 2 and the pending
        /// blank row at 1, the total is 5.
        /// </summary>
        public decimal TotQtaLottiRiga
        {
            get
            {
                decimal tot = 0;
                if (this.dtLottiRiga != null && (this.dtLottiRiga.Rows.Count != 0))
                {
                    foreach (DataRow dr in this.dtLottiRiga.Rows)
                    {
                        if (dr.RowState == DataRowState.Deleted) continue;
                        if (dr.RowState == DataRowState.Detached) continue;
                        if (Conversions.ToString(dr, "CodLotto") == "") continue;
                        tot += Conversions.ToDecimal(dr, "Qta");
                    }
                }
                return tot;
            }
        }
        /// <summary>
        /// Same sum over QtaMag. Rows with no lot code, such as the pending blank row, are left out
        /// here too.
        /// </summary>
        public decimal TotQtaMagLottiRiga
        {
            get
            {
                decimal tot = 0;
                if (this.dtLottiRiga != null && (this.dtLottiRiga.Rows.Count != 0))
                {
                    foreach (DataRow dr in this.dtLottiRiga.Rows)
                    {
                        if (dr.RowState == DataRowState.Deleted) continue;
                        if (Conversions.ToString(dr, "CodLotto") == "") continue;
                        tot += Conversions.ToDecimal(dr, "QtaMag");
                    }
                }
                return tot;
            }
        }
        /// <summary>
        /// Counts every row in the table, including the pending blank row and rows marked deleted,
        /// so it can be true when no lot is entered.
        /// </summary>
        public bool ExistRowLotti
        {
            get
            {
                if (this.dtLottiRiga != null && (this.dtLottiRiga.Rows.Count != 0))
                {
                    return true;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// The lot code is matched case-insensitively, and i counts only rows that are not deleted,
        /// so that it lines up with the position of the bound view.
        /// </summary>
        public bool FindRow(string codLotto)
        {
            string codice = string.Empty;
            int i = 0;
            foreach (DataRow dr in this.dtLottiRiga.Rows)
            {
                if (dr.RowState == DataRowState.Deleted)
                    continue;
                codice = Conversions.ToString(dr, "CodLotto");
                if (string.Compare(codice, codLotto, true) == 0)
                {
                    // Moving the position while inaddnew is still true lets the change handler
                    // cancel a pending blank row first.
                    if (this.bm != null)
                        this.bm.Position = i;
                    // Loaded directly from the row, so the fields are filled even when there is no
                    // binding manager.
                    this.Db2ClsRig(dr);
                    this.inaddnew = false;
                    return true;
                }
                i++;
            }
            return false;
        }
        public void DeleteRow()
        {
            // Deleting is refused while a new row is pending or when the list is empty.
            if (this.bm.Count != 0 && !this.inaddnew)
            {
                this.bm.RemoveAt(this.bm.Position);
                // After the last row is removed, a blank row is opened again so the grid is never
                // left empty.
                if (this.bm.Count == 0)
                    NewRow();
            }
        }
        private void Cls2DbRig()
        {
            DataRow dr = null;
            // With a binding manager, the manager's current row is the target. Otherwise the row
            // last loaded or created is used.
            if (this.bm == null && this.current != null)
            {
                dr = this.current;
            }
            else
            {
                dr = ((DataRowView)this.bm.Current).Row;
            }
            if (dr == null) throw new Exception("Impossibile determinare la riga corrente (lotti)");
            if (this.inaddnew)
            {
                dr["Az"] = this.riga.ClsDocumenti.Az;
                dr["Tipo"] = this.riga.ClsDocumenti.Tipo;
                dr["Anno"] = this.riga.ClsDocumenti.Anno;
                dr["Serie"] = this.riga.ClsDocumenti.Serie;
                dr["Nr"] = this.riga.ClsDocumenti.Nr;
                dr["Riga"] = this.riga.ClsDocumenti.NrRiga;
                // The new row receives the SubRiga number that NewRow assigned, taken from
                // maxSubRiga.
                dr["SubRiga"] = this.maxSubRiga;
                dr["DataIns"] = DateTime.Now;
                dr["UidIns"] = "Mobile";
                this.guid = Guid.NewGuid();
            }
            else
            {
                // An existing row is updated inside BeginEdit and EndEdit and keeps the Guid
                // loaded by Db2ClsRig.
                dr.BeginEdit();
            }
            dr["Guid"] = this.guid;
            dr["Starec"] = Shared.FlagStarec.Normale;
            dr["DataMod"] = DateTime.Now;
            dr["UidMod"] = "Mobile";
            dr["CodLotto"] = this.codLotto;
            dr["CodUm"] = this.codUm;
            dr["Qta"] = this.qta;
            dr["CodUmMag"] = this.codUmMag;
            dr["QtaMag"] = this.qtaMag;
            dr["CodUmAnag"] = this.codUmAnag;
            dr["QtaAnag"] = this.qtaAnag;
            dr["CodAlt"] = this.codAlt;
            if (!this.inaddnew)
                dr.EndEdit();
        }
        private void Db2ClsRig()
        {
            this.current = null;
            // Without a valid position, only current is cleared and the other fields keep their
            // last values.
            if (this.bm == null || this.bm.Count == 0 || this.bm.Position == -1)
                return;
            DataRow dr = ((DataRowView)this.bm.Current).Row;
            this.Db2ClsRig(dr);
        }
        /// <summary>
        /// Loads every field from the given row, the reverse of Cls2DbRig except for the key
        /// columns, and makes that row the save target.
        /// </summary>
        private void Db2ClsRig(DataRow dr)
        {
            this.current = dr;
            this.guid = Conversions.ToGuid(dr, "Guid");
            this.subRiga = Conversions.ToInt(dr, "SubRiga");
            this.codLotto = Conversions.ToString(dr, "CodLotto");
            this.codUm = Conversions.ToString(dr, "CodUm");
            this.qta = Conversions.ToDecimal(dr, "Qta");
            this.codUmMag = Conversions.ToString(dr, "CodUmMag");
            this.qtaMag = Conversions.ToDecimal(dr, "QtaMag");
            this.codUmAnag = Conversions.ToString(dr, "CodUmAnag");
            this.qtaAnag = Conversions.ToDecimal(dr, "QtaAnag");
            this.codAlt = Conversions.ToString(dr, "CodAlt");
        }
        /// <summary>
        /// Leaving a pending new row cancels it, unless NewRow caused the move. The fields are then
        /// reloaded from the new position and subscribers are notified. Errors go to
        /// Shared.HandleError.
        /// </summary>
        private void bm_CurrentChanged(object sender, EventArgs e)
        {
            try
            {
                if (!this.SuspendEventRow)
                {
                    if (this.inaddnew)
                        this.CancelNewRow();
                }
                this.Db2ClsRig();
                this.ac();
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }
        /// <summary>
        /// The custom accessors store the handlers in ac, which the position-change handler
        /// invokes.
        /// </summary>
        public event OnRowChanghed RowChanghed
        {
            add { ac += value; }
            remove { ac -= value; }
        }
        #endregion

        #region Dispose

        public void Dispose()
        {
            // When a binding manager was set, the handler is detached so that the manager no
            // longer keeps this object alive.
            if (this.bm != null)
                this.bm.CurrentChanged -= new EventHandler(bm_CurrentChanged);
        }
        #endregion
    }
}
