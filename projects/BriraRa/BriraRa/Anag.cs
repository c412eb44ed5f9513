/*
 * Loads, saves and picks records of the Anag table, scoped to the current Shared.AZIENDA. An
 * instance holds one row as public fields: Leggi fills them from OneData.GetAnag, and Azzera
 * resets them whenever no row is found. Salva writes the fields back into the DataTable that Leggi
 * kept, so a save needs an earlier successful read. The static Zoom methods build a ProfileGrid
 * and a SQL query, show a selection form pushed on Shared.fs, pop it again and return the chosen
 * keys through out parameters. Decodifica turns a Tipo/Cod pair into the stored RagSoc text.
 */
using System;
using System.Data;
using LorleTec.Core;

namespace BriraRa
{
    public class Anag
    {
        /// <summary>
        /// Grid identifiers passed to ProfileGrid: PROCID for the plain list, PROCID_GIRO for the
        /// joined list in ZoomGiro and PROCID_CES for the list in ZoomCessionariArticolo.
        /// </summary>
        public const string PROCID      = "anag";
        public const string PROCID_GIRO = "anaggiro";
        public const string PROCID_CES  = "anagces";

        /* CAMPI */
        public short    Az;
        public string   Tipo;
        public Int32    Cod;
        public DateTime DataIns;
        public String   UidIns;
        public string   RagSoc;
        public string   Ind;
        public string   Cap;
        public string   Citta;
        public string   Prov;
        public string   CodFis;
        public string   ParIva;
        public Int32    Abi;
        public Int32    Cab;
        public string   MobAbiDes;
        public string   MobCabDes;
        public string   CodPag;
        public decimal  Sco1;
        public decimal  Sco2;
        public string   CodList;
        public string   CodPorto;
        public string   CodVett;
        public string   CodDest;
        public string   CodCauTra;
        public byte     CodSped;
        public string   CodIva;
        public string   CodClsSco;
        public string   CodAge;
        public string   Tel;
        public string   Fax;
        public string   Cel;
        public string   Contatto;
        public string   Email;
        public string   StaRap;
        public string   TipoBlocco;
        public byte     TipoUm;
        public byte     Starec;
        public Int32    AnaCodGrp;
        public bool     Ces;
        public string   Note;
        public byte     GiornoCons;
        public string   CodDocTipo;
        public decimal  PercValReso;
        public string   CodDocPro;
        /* CAMPI */

        bool        exist;
        /// <summary>
        /// Data source used by Leggi, Salva and the two Update methods; the parameterless
        /// constructors take OneData.Data.
        /// </summary>
        OneData     data;
        /// <summary>
        /// Table returned by the last GetAnag call in Leggi; Salva adds its new row here, so it
        /// stays null until Leggi has been called with a non-zero code.
        /// </summary>
        System.Data.DataTable    dt;
        /// <summary>
        /// Read from the Guid column by Leggi, otherwise a fresh Guid from Azzera, and written back
        /// by Salva.
        /// </summary>
        System.Guid guid;

        /// <summary>
        /// Both constructor chains end in Azzera, so a new instance starts with empty fields, a new
        /// guid and the placeholder RagSoc.
        /// </summary>
        public Anag()
            : this(OneData.Data) { }

        public Anag(OneData data)
        {
            this.data = data;
            Azzera();
        }

        /// <summary>
        /// Reads at once. If no row matches, the fields stay at their reset values and Exist is
        /// false; no exception is raised for a missing row.
        /// </summary>
        public Anag(string tipo, int cod)
            : this()
        {
            Leggi(tipo, cod);
        }

        public Anag(OneData data, string tipo, int cod)
            : this(data)
        {
            Leggi(tipo, cod);
        }

        /// <summary>
        /// Runs a lookup through AnagDest on every access, using the current Tipo and Cod, so the
        /// result is not cached.
        /// </summary>
        public bool HasDestinazioni
        {
            get { return AnagDest.HasDestinazioni(this.Tipo, this.Cod); }
        }

        /// <summary>
        /// Builds the shared grid definition and SELECT for both the modal and non-modal Zoom. The
        /// column list comes from the grid itself, so adding an AddField here also adds the column
        /// to the query.
        /// </summary>
        private static void GetProfileParams(string seltipo, bool selCes, out ProfileGrid profgrid, out string sql)
        {
            profgrid = new ProfileGrid(Anag.PROCID);
            profgrid.AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible)
                    .AddField("RagSoc", "Ragione sociale", ProfileGrid.FieldOptions.Visible)
                    .AddField("Ind", "Indirizzo", ProfileGrid.FieldOptions.Visible)
                    .AddField("Cap", "Cap", ProfileGrid.FieldOptions.Visible)
                    .AddField("Citta", "Città", ProfileGrid.FieldOptions.Visible)
                    .AddField("Prov", "Prov.", ProfileGrid.FieldOptions.Visible)                    
                    .AddField("SiglaRic", "Nome commerciale", ProfileGrid.FieldOptions.Visible)
                    .AddField("Tipo", "Tipo")
                    .AddField("CodFis", "Cod. Fiscale")
                    .AddField("ParIva", "Part. IVA")
                    .AddField("Abi", "ABI")
                    .AddField("Cab", "CAB")
                    .AddField("MobAbiDes", "Des. ABI")
                    .AddField("MobCabDes", "Des. CAB")
                    .AddField("CodPag", "Pagam.")
                    .AddField("Sco1", "Sco% 1")
                    .AddField("Sco2", "Sco% 2")
                    .AddField("CodPorto", "Porto")
                    .AddField("CodVett", "Vettore")
                    .AddField("CodDest", "Destinazione")
                    .AddField("CodCauTra", "Caus. trasp.")
                    .AddField("CodSped", "Spedizione")
                    .AddField("CodIva", "Iva")
                    .AddField("CodClsSco", "Classe Sco")
                    .AddField("CodAge", "Agente")
                    .AddField("Tel", "Telefono")
                    .AddField("Fax", "Fax")
                    .AddField("Cel", "Cellulare")
                    .AddField("Contatto", "Contatto")
                    .AddField("Email", "EMail")
                    .AddField("AnaCodGrp", "Gruppo")
                    .AddField("Ces", "Cessionario")
                    .AddField("GiornoCons", "Giorno. cons.")
                    .AddField("StaRap", "Stato rap.")
                    .AddField("TipoBlocco", "Blocco")
                    .AddField("CodDocTipo", "Tipo doc. pred.")
                    .AddField("PercValReso", "Perc. val. reso")
                    .AddField("Starec", "Stato rec.");
            // Searching and sorting both use RagSoc; ShowData is false here but true in
            // ZoomCessionariArticolo.
            profgrid.DefaultSearchField = "RagSoc";
            profgrid.SortField = "RagSoc";
            profgrid.ShowData = false;
            sql = "SELECT " + profgrid.GetFieldListForSqlSelect(ProfileGrid.FieldOptions.All);
            sql += " FROM Anag";
            // Rows of the requested type and also every row of type TipoAna.Mobile are listed. For
            // example, seltipo "C" gives Tipo = 'C' OR Tipo = 'M'.
            sql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA)
                + " AND (Tipo = " + Conversions.ToSql(seltipo) + " OR Tipo = " + Conversions.ToSql(Anag.TipoAna.Mobile) + ")";
            // coalesce turns a NULL Ces into 0, so only rows explicitly set to 1 pass this filter.
            if (selCes)
                sql += " AND coalesce(Ces, 0) = 1";
        }

        /// <summary>
        /// Shows the grid as a modal dialog. Both branches call Shared.fs.Pop, which keeps the form
        /// stack balanced whatever the user picks.
        /// </summary>
        private static bool Zoom(string seltipo, bool selCes , out string tipo, out int cod)
        {
            ProfileGrid  profgrid;
            string sql;
            GetProfileParams(seltipo, selCes , out profgrid, out sql);
            frmZoom frm = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), profgrid, sql);
            // saveFunctionName is set to "Anag" on both frmZoom instances in this class.
            frm.saveFunctionName = "Anag";
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataRow dr = frm.GetSelectedValue();
                Shared.fs.Pop();
                // Tipo is read from the row, so a caller asking for "C" can get back "M" when a
                // Mobile row is selected.
                tipo = Conversions.ToString(dr, "Tipo");
                cod = Conversions.ToInt(dr, "Cod");
                // A selection is written to the audit log with its Tipo and Cod. Cancelling is not
                // logged.
                EventLog.Audit("ANAG", "Selezionato cliente", new System.Collections.Generic.KeyValuePair<string, object>("Tipo", tipo),
                                                               new System.Collections.Generic.KeyValuePair<string, object>("Cod", cod));
                return true;
            }
            else
            {
                Shared.fs.Pop();
                // On cancel the out values are TipoAna.Cliente and 0. Callers must check the
                // return value, because Cod 0 is also what Leggi and Decodifica treat as "no
                // record".
                tipo = Anag.TipoAna.Cliente;
                cod = 0;
                return false;
            }
        }

        /// <summary>
        /// Non-modal variant: it pushes the form and returns at once, without reading a selection
        /// or popping the form.
        /// </summary>
        public static void Zoom(string seltipo)
        {
            ProfileGrid  profgrid;
            string sql;
            GetProfileParams(seltipo, false, out profgrid, out sql);
            Shared.fs.Push(typeof(frmZoom), profgrid, sql);
        }

        public static bool Zoom(string seltipo, out string tipo, out int cod)
        {
            return Zoom(seltipo, false, out tipo, out cod);
        } 
        
        /// <summary>
        /// Lists rows together with their destinations and calendar times, filtered for the current
        /// agent. It returns the row keys plus the destination code, which is empty when the chosen
        /// line has no destination.
        /// </summary>
        public static bool ZoomGiro(string seltipo, out string anaTipo, out int anaCod, out string cod )
        {
            // Every "d" column prefers the destination value and falls back to the anag value. For
            // example, when b is missing, dRagSoc equals a.ragsoc and dCod is ''.
            string startfields  = "a.Az, a.tipo as dAnaTipo, a.cod as dAnaCod, coalesce(b.cod, '') as dCod,";            
            startfields        += " coalesce(b.ragsoc, a.ragsoc) as dRagSoc, a.ragsoc as RagSocCli, coalesce(b.ragsoc, '') as RagSocDest,";
            startfields        += " coalesce(b.Ind, a.Ind) as dInd, coalesce(b.Cap, a.Cap) as dCap, coalesce(b.Citta, a.Citta) as dCitta,";
            startfields        += " coalesce(b.Prov, a.Prov) as dProv, a.CodFis, a.ParIva,";
            startfields        += " a.CodAge as CodAgeCli, coalesce(b.CodAge, '') as CodAgeDest, a.SiglaRic as SiglaRicCli,";
            startfields        += " coalesce(b.SiglaRic, a.SiglaRic) as dSiglaRic,";
            // The Recur* columns are formatted to "HH:MM" in an engine-specific way. On SQL CE,
            // style 108 yields hh:mi:ss and the nchar(5) truncation keeps the first five
            // characters. The other branch uses SQLite strftime, so both engines return the same
            // text shape.
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
            {
                startfields += " convert(nchar(5),RecurLun,108) as Lun,";
                startfields += " convert(nchar(5),RecurMar,108) as Mar,";
                startfields += " convert(nchar(5),RecurMer,108) as Mer,";
                startfields += " convert(nchar(5),RecurGio,108) as Gio,";
                startfields += " convert(nchar(5),RecurVen,108) as Ven,";
                startfields += " convert(nchar(5),RecurSab,108) as Sab,";
                startfields += " convert(nchar(5),RecurDom,108) as Dom";
            }
            else // SQLite
            {
                startfields += " strftime('%H:%M', RecurLun) as Lun,";
                startfields += " strftime('%H:%M', RecurMar) as Mar,";
                startfields += " strftime('%H:%M', RecurMer) as Mer,";
                startfields += " strftime('%H:%M', RecurGio) as Gio,";
                startfields += " strftime('%H:%M', RecurVen) as Ven,";
                startfields += " strftime('%H:%M', RecurSab) as Sab,";
                startfields += " strftime('%H:%M', RecurDom) as Dom";
            }

            // The left joins produce one row per destination, or a single row when there is none.
            // A calendar row matches when its coddest equals the destination code, or when its
            // coddest is null, '0' or ''. Without a destination, b.cod becomes '0', so only
            // calendar rows with coddest '0', null or '' attach. Several matching calendar rows
            // multiply the lines shown.
            string sqlFrom      = "select " + startfields + " from anag a left join anagdest b on"
                                    + " a.az = b.az and a.tipo = b.anatipo and a.cod = b.anacod"
                                    + " left join calend c on"
                                    + " a.az = c.az and a.tipo = c.anatipo and"
                                    + " a.cod = c.anacod and (coalesce(b.cod, '0') = c.coddest or coalesce(c.coddest,'0') = '0' or coalesce(c.coddest,'') = '')";
            // The agent test is in WHERE, not in the join. Lines with no calendar have a NULL
            // c.CodAge, which coalesce turns into '' and keeps. Lines whose calendar belongs to
            // another agent are dropped.
            string sqlWhereFilt = " WHERE a.Az = " + Conversions.ToSql(Shared.AZIENDA)
                + " AND (a.Tipo = " + Conversions.ToSql(seltipo) + " OR a.Tipo = " + Conversions.ToSql(Anag.TipoAna.Mobile) + ") AND"
                + " (c.CodAge = " + Conversions.ToSql(Shared.Agenti.Cod) + " OR coalesce(c.CodAge, '') = '' OR c.CodAge = '0')";
            ProfileGrid  profgrid = new ProfileGrid(Anag.PROCID_GIRO);
            profgrid.AddField("Az")
                    .AddField("dAnaTipo", "Tipo C/F")
                    .AddField("dAnaCod", "Cod. C/F", ProfileGrid.FieldOptions.Visible)
                    .AddField("dCod", "Cod. dest.", ProfileGrid.FieldOptions.Visible)
                    .AddField("dRagSoc", "Rag. sociale", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                    .AddField("RagSocCli", "Rag. sociale C/F")
                    .AddField("RagSocDest", "Rag. sociale dest.")
                    .AddField("dInd", "Indirizzo", ProfileGrid.FieldOptions.Visible)
                    .AddField("dCap", "CAP", ProfileGrid.FieldOptions.Visible)
                    .AddField("dCitta", "Città", ProfileGrid.FieldOptions.Visible)
                    .AddField("dProv", "Prov.", ProfileGrid.FieldOptions.Visible)
                    .AddField("CodFis", "Cod. fiscale")
                    .AddField("ParIva", "P.IVA")
                    .AddField("CodAgeCli", "Agente C/F")
                    .AddField("CodAgeDest", "Agente dest.")
                    .AddField("SiglaRicCli", "Nome commerciale C/F", ProfileGrid.FieldOptions.Visible)
                    .AddField("dSiglaRic", "Nome commerciale", ProfileGrid.FieldOptions.Visible)
                    .AddField("Lun")
                    .AddField("Mar")
                    .AddField("Mer")
                    .AddField("Gio")
                    .AddField("Ven")
                    .AddField("Sab")
                    .AddField("Dom");
            profgrid.DefaultSearchField = "dRagSoc";
            profgrid.SortField = "dRagSoc";
            profgrid.ShowData = false;
            // The FROM part and the WHERE part go to frmZoomAnag as separate arguments, rather
            // than one SQL string as frmZoom gets.
            frmZoomAnag frm = (frmZoomAnag)Shared.fs.PushForm(typeof(frmZoomAnag), profgrid, sqlFrom, sqlWhereFilt, string.Empty);
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataRow dr = frm.GetSelectedValue();
                Shared.fs.Pop();
                // anaTipo and anaCod come from the anag side (a.tipo and a.cod), not from the
                // destination row.
                anaTipo = Conversions.ToString(dr, "dAnaTipo");
                anaCod = Conversions.ToInt(dr, "dAnaCod");
                cod = Conversions.ToString(dr, "dCod");
                return true;
            }
            else
            {
                Shared.fs.Pop();
                anaTipo = Anag.TipoAna.Cliente;
                anaCod = 0;
                cod = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Lists the anag rows linked to one article through articoliRiass.AnaCodCes and returns
        /// only the chosen code.
        /// </summary>
        public static bool ZoomCessionariArticolo(string codArt, out int anaCod)
        {
            // Cod is taken from a.AnaCodCes and not from an.cod. Because of the left join, a row
            // whose AnaCodCes matches no Cliente anag with Ces = 1 still appears, with its code
            // set and every anag column NULL.
            string startfields = "an.Tipo, a.AnaCodCes as Cod, an.RagSoc, an.Ind, an.Cap, an.Citta, an.Prov, an.CodFis, an.ParIva, an.Abi, an.Cab, " + 
                                 "an.MobAbiDes, an.MobCabDes, an.CodPag, an.Sco1, an.Sco2, an.CodList, an.CodPorto, an.CodVett, an.CodDest, an.CodCauTra, " +
                                 "an.CodSped, an.CodIva, an.CodClsSco, an.CodAge, an.Tel, an.Fax, an.Cel, an.Contatto, an.Email, an.AnaCodGrp, an.GiornoCons, " +
                                 "an.StaRap, an.TipoBlocco, an.CodDocTipo, an.PercValReso, an.Starec, an.SiglaRic";

            string sql         = "select " + startfields + " from articoliRiass a";
                   sql        += " left join anag an";
                   sql        += " on a.az = an.az and";
                   // The join accepts only Tipo Cliente rows whose Ces is 1, with NULL counted as
                   // 0.
                   sql        += " an.tipo = " + Conversions.ToSql(Anag.TipoAna.Cliente) + " and";
                   sql        += " coalesce(an.ces, 0) = 1 and";
                   sql        += " a.AnaCodCes = an.cod";
                   sql        += " where a.Az = " + Conversions.ToSql(Shared.AZIENDA);
                   // Rows with code 0 are excluded, so every listed line carries a non-zero Cod.
                   sql        += " and a.AnaCodCes <> 0";
                   sql        += " and a.codart = " + Conversions.ToSql(codArt);

            ProfileGrid  profgrid = new ProfileGrid(Anag.PROCID_CES);
            profgrid.AddField("Tipo", "Tipo C/F")
                    .AddField("Cod", "Cod. C/F", ProfileGrid.FieldOptions.Visible)
                    .AddField("RagSoc", "Ragione sociale", ProfileGrid.FieldOptions.Visible)
                    .AddField("Ind", "Indirizzo", ProfileGrid.FieldOptions.Visible)
                    .AddField("Cap", "CAP", ProfileGrid.FieldOptions.Visible)
                    .AddField("Citta", "Città", ProfileGrid.FieldOptions.Visible)
                    .AddField("Prov", "Prov.", ProfileGrid.FieldOptions.Visible)
                    .AddField("CodFis", "Cod. fiscale", ProfileGrid.FieldOptions.Visible)
                    .AddField("ParIva", "P.IVA", ProfileGrid.FieldOptions.Visible)
                    .AddField("Abi", "ABI")
                    .AddField("Cab", "CAB")
                    .AddField("MobAbiDes", "Des. ABI")
                    .AddField("MobCabDes", "Des. CAB")
                    .AddField("CodPag", "Pagam.")
                    .AddField("Sco1", "Sco% 1")
                    .AddField("Sco2", "Sco% 2")
                    .AddField("CodList", "Listino")
                    .AddField("CodPorto", "Porto")
                    .AddField("CodVett", "Vettore")
                    .AddField("CodDest", "Dest. pred.")
                    .AddField("CodCauTra", "Caus. trasp.")
                    .AddField("CodSped", "Spediz.")
                    .AddField("CodIva", "IVA")
                    .AddField("CodClsSco", "Classe sco.")
                    .AddField("CodAge", "Agente")
                    .AddField("Tel", "Telefono")
                    .AddField("Fax", "Fax")
                    .AddField("Cel", "Cellulare")
                    .AddField("Contatto", "Contatto")
                    .AddField("Email", "EMail")
                    .AddField("AnaCodGrp", "Gruppo")
                    .AddField("GiornoCons", "Giorno cons.")
                    .AddField("StaRap", "Stato rappor.")
                    .AddField("TipoBlocco", "Blocco")
                    .AddField("CodDocTipo", "Tipo doc. pred.")
                    .AddField("PercValReso", "% Val. reso")
                    .AddField("Starec", "Stato rec.")
                    .AddField("SiglaRic", "Nome commerciale", ProfileGrid.FieldOptions.Visible);
            profgrid.DefaultSearchField = "RagSoc";
            profgrid.SortField = "RagSoc";
            profgrid.ShowData = true;
            frmZoom frm = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), profgrid, sql);
            frm.saveFunctionName = "Anag";
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataRow dr = frm.GetSelectedValue();                
                Shared.fs.Pop();
                // Only Cod is read back; the Tipo shown in the grid is not returned.
                anaCod = Conversions.ToInt(dr, "Cod");
                return true;
            }
            else
            {                
                Shared.fs.Pop();
                anaCod = 0;
                return false;
            }
        }
        
        /// <summary>
        /// Reuses the modal Zoom with the Cliente type and the Ces filter switched on; the returned
        /// Tipo is discarded. Mobile rows also pass the type filter if their Ces is 1.
        /// </summary>
        public static bool ZoomCessionari(out int anaCod)
        {
            string cod;
            return Zoom(Anag.TipoAna.Cliente, true, out cod, out anaCod);
        } 

        /// <summary>
        /// Code 0 returns the same placeholder text that Azzera puts in RagSoc, without querying.
        /// Any other code is resolved by OneData.Decodifica on a single-column query of RagSoc.
        /// </summary>
        public static string Decodifica(OneData data, string tipo, int cod)
        {
            if (cod == 0)
                return "<INESISTENTE>";
            string sql = "SELECT RagSoc FROM Anag WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) +
                        " AND tipo = " + Conversions.ToSql(tipo) +
                        " AND Cod = " + Conversions.ToSql(cod);
            return OneData.Decodifica(data, sql);
        }

        public static string Decodifica(string tipo, int cod)
        {
            return Decodifica(OneData.Data, tipo, cod);
        }

        /// <summary>
        /// Reloads from the current key. If the row no longer exists, Azzera also clears Tipo and
        /// Cod, so a later Aggiorna or Salva works with empty keys.
        /// </summary>
        public void Aggiorna()
        {
            Leggi(this.Tipo, this.Cod);
        }

        /// <summary>
        /// Returns the same value that Exist reports afterwards. Code 0 and a missing row both
        /// reset the fields and return false; code 0 returns before the data source is queried and
        /// before dt is assigned.
        /// </summary>
        public bool Leggi(string tipo, int cod)
        {
            try
            {
                exist = false;
                if (cod == 0) {
                    Azzera();
                    return exist;
                }
                // Only the first returned row is used; dt is kept for Salva.
                dt = data.GetAnag(tipo, cod);
                if (dt.Rows.Count == 0) {
                    Azzera();
                    return exist;
                }
                System.Data.DataRow dr = null;
                dr = dt.Rows[0];
                Az        = Conversions.ToShort(dr, "Az");
                Tipo      = Conversions.ToString(dr, "Tipo");
                Cod       = Conversions.ToInt(dr, "Cod");
                guid      = Conversions.ToGuid(dr, "Guid");
                DataIns   = Conversions.ToDate(dr, "DataIns");
                UidIns    = Conversions.ToString(dr, "UidIns");
                RagSoc    = Conversions.ToString(dr, "RagSoc");
                Ind       = Conversions.ToString(dr, "Ind");
                Cap       = Conversions.ToString(dr, "Cap");
                Citta     = Conversions.ToString(dr, "Citta");
                Prov      = Conversions.ToString(dr, "Prov");
                CodFis    = Conversions.ToString(dr, "CodFis");
                ParIva    = Conversions.ToString(dr, "ParIva");
                Abi       = Conversions.ToInt(dr, "Abi");
                Cab       = Conversions.ToInt(dr, "Cab");
                MobAbiDes = Conversions.ToString(dr, "MobAbiDes");
                MobCabDes = Conversions.ToString(dr, "MobCabDes");
                CodPag    = Conversions.ToString(dr, "CodPag");
                Sco1      = Conversions.ToDecimal(dr, "Sco1");
                Sco2      = Conversions.ToDecimal(dr, "Sco2");
                CodList   = Conversions.ToString(dr, "CodList");
                CodPorto  = Conversions.ToString(dr, "CodPorto");
                CodVett   = Conversions.ToString(dr, "CodVett");
                CodDest   = Conversions.ToString(dr, "CodDest");
                // A stored "0" in CodDest is turned into an empty string, so callers only have to
                // test for empty. ZoomGiro likewise treats '0' as "no destination".
                if (this.CodDest == "0") this.CodDest = String.Empty;
                CodCauTra = Conversions.ToString(dr, "CodCauTra");
                CodSped   = Conversions.ToByte(dr, "CodSped");
                CodIva    = Conversions.ToString(dr, "CodIva");
                CodClsSco = Conversions.ToString(dr, "CodClsSco");
                CodAge    = Conversions.ToString(dr, "CodAge");
                Tel       = Conversions.ToString(dr, "Tel");
                Fax       = Conversions.ToString(dr, "Fax");
                Cel       = Conversions.ToString(dr, "Cel");
                Contatto  = Conversions.ToString(dr, "Contatto");
                Email     = Conversions.ToString(dr, "Email");
                StaRap    = Conversions.ToString(dr, "StaRap");
                TipoBlocco= Conversions.ToString(dr, "TipoBlocco");
                TipoUm    = Conversions.ToByte(dr, "TipoUm");
                Starec    = Conversions.ToByte(dr, "Starec");
                AnaCodGrp = Conversions.ToInt(dr, "AnaCodGrp");
                Ces       = Conversions.ToBool(dr, "Ces");
                GiornoCons= Conversions.ToByte(dr, "GiornoCons");
                CodDocTipo= Conversions.ToString(dr, "CodDocTipo");
                PercValReso=Conversions.ToDecimal(dr, "PercValReso");
                CodDocPro = Conversions.ToString(dr, "CodDocPro");
                Note      = Conversions.ToString(dr, "Note");

                exist = true;
                return exist;
            }
            catch (Exception ess)
            {
                throw ess;
            }
        }

        /// <summary>
        /// Builds a new row in the table kept by Leggi and passes the whole table to SaveAnag with
        /// the current key. Az is taken from Shared.AZIENDA and not from the Az field. DataIns is
        /// always the current time and UidIns comes from the current parameters, whatever was
        /// loaded. Columns not assigned below, such as Sco1, Sco2, CodList, CodIva, Ces and Starec,
        /// keep the DataTable defaults for a new row.
        /// </summary>
        public void Salva()
        {
            try
            {
                DataRow dr = dt.NewRow();
                dr["Az"]        = Shared.AZIENDA;
                dr["Tipo"]      = Tipo;
                dr["Cod"]       = Cod;
                dr["Guid"]      = guid;
                dr["DataIns"]   = DateTime.Now;
                dr["UidIns"]    = Shared.GetCurrentParamAz.SyncUidIns;
                // Empty text is stored as DBNull and not as ''; the same rule runs through the
                // rest of the method.
                if (RagSoc == string.Empty)
                    dr["RagSoc"] = DBNull.Value;
                else
                    dr["RagSoc"] = RagSoc;
                if (Ind == string.Empty)
                    dr["Ind"] = DBNull.Value;
                else
                    dr["Ind"] = Ind;
                if (Cap == string.Empty)
                    dr["Cap"] = DBNull.Value;
                else
                    dr["Cap"] = Cap;
                if (Citta == string.Empty)
                    dr["Citta"] = DBNull.Value;
                else
                    dr["Citta"] = Citta;
                if (Prov == string.Empty)
                    dr["Prov"] = DBNull.Value;
                else
                    dr["Prov"] = Prov;
                if (CodFis == string.Empty)
                    dr["CodFis"] = DBNull.Value;
                else
                    dr["CodFis"] = CodFis;
                if (ParIva == string.Empty)
                    dr["ParIva"] = DBNull.Value;
                else
                    dr["ParIva"] = ParIva;
                if (CodAge == string.Empty)
                    dr["CodAge"] = DBNull.Value;
                else
                    dr["CodAge"] = CodAge;
                if (Tel == string.Empty)
                    dr["Tel"] = DBNull.Value;
                else
                    dr["Tel"] = Tel;
                if (Fax == string.Empty)
                    dr["Fax"] = DBNull.Value;
                else
                    dr["Fax"] = Fax;
                if (Email == string.Empty)
                    dr["Email"] = DBNull.Value;
                else
                    dr["Email"] = Email;
                if (Contatto == string.Empty)
                    dr["Contatto"] = DBNull.Value;
                else
                    dr["Contatto"] = Contatto;
                // For the numeric columns, zero is stored as DBNull. For example, Abi 0 is saved
                // as NULL; Leggi reads it back through Conversions.ToInt.
                if (Abi == 0)
                    dr["Abi"] = DBNull.Value;
                else
                    dr["Abi"] = Abi;
                if (Cab == 0)
                    dr["Cab"] = DBNull.Value;
                else
                    dr["Cab"] = Cab;
                if (MobAbiDes == string.Empty)
                    dr["MobAbiDes"] = DBNull.Value;
                else
                    dr["MobAbiDes"] = MobAbiDes;
                if (MobCabDes == string.Empty)
                    dr["MobCabDes"] = DBNull.Value;
                else
                    dr["MobCabDes"] = MobCabDes;
                if (CodPag == string.Empty)
                    dr["CodPag"] = DBNull.Value;
                else
                    dr["CodPag"] = CodPag;
                if (this.GiornoCons == 0)
                    dr["GiornoCons"] = DBNull.Value;
                else
                    dr["GiornoCons"] = this.GiornoCons;
                if (this.CodDocTipo == string.Empty)
                    dr["CodDocTipo"] = DBNull.Value;
                else
                    dr["CodDocTipo"] = this.CodDocTipo;
                if (this.PercValReso == 0)
                    dr["PercValReso"] = DBNull.Value;
                else
                    dr["PercValReso"] = this.PercValReso;
                if (this.CodDocPro == string.Empty)
                    dr["CodDocPro"] = DBNull.Value;
                else
                    dr["CodDocPro"] = this.CodDocPro;
                if (Note == string.Empty)
                    dr["Note"] = DBNull.Value;
                else
                    dr["Note"] = Note;

                // The row is added to dt before SaveAnag. dt still holds any row read by Leggi, so
                // the table can contain both the loaded row and the new one.
                dt.Rows.Add(dr);
                data.SaveAnag(this.Tipo, this.Cod, dt);
            }
            catch (Exception ess)
            {
                throw ess;
            }
        }

        /// <summary>
        /// Gives every field a neutral value: empty text, zeros, DateTime.MinValue and a new guid
        /// each time. RagSoc gets the placeholder text instead of empty, so a missing record still
        /// shows a visible name.
        /// </summary>
        private void Azzera()
        {
            Az        = 0;
            Tipo      = "";
            Cod       = 0;
            guid      = System.Guid.NewGuid();;
            DataIns   = DateTime.MinValue;
            UidIns    = "";
            RagSoc    = "<INESISTENTE>";
            Ind       = "";
            Cap       = "";
            Citta     = "";
            Prov      = "";
            CodFis    = "";
            ParIva    = "";
            Abi       = 0;
            Cab       = 0;
            MobAbiDes = "";
            MobCabDes = "";
            CodPag    = "";
            Sco1      = 0;
            Sco2      = 0;
            CodList   = "";
            CodPorto  = "";
            CodVett   = "";
            CodDest   = "";
            CodCauTra = "";
            CodSped   = 0;
            CodIva    = "";
            CodClsSco = "";
            CodAge    = "";
            Tel       = "";
            Fax       = "";
            Cel       = "";
            Contatto  = "";
            Email     = "";
            StaRap    = "";
            TipoBlocco= "";
            TipoUm    = 0;
            // Starec is reset to Shared.FlagStarec.Normale, not to 0.
            Starec    = Shared.FlagStarec.Normale;
            AnaCodGrp = 0;
            Ces       = false;
            GiornoCons= 0;
            CodDocTipo= "";
            PercValReso = 0;
            CodDocPro = "";
            Note      = "";
        }

        public bool Exist
        {
            get { return exist; }
        }

        /// <summary>
        /// Builds a code from the current clock time as hours, minutes, seconds and hundredths. For
        /// example, 14:05:09.37 gives "14050937", which becomes 14050937. The largest possible
        /// value, 23595999, fits in Int32.
        /// </summary>
        public static int GetNewMobileCod()
        {
            return Conversions.ToInt(DateTime.Now.ToString("HHmmssff"));
        }

        /// <summary>
        /// Writes only Fax and Email for the current key through a dedicated data call, without
        /// Salva and without re-reading the instance.
        /// </summary>
        public void UpdateFaxEmail()
        {
            data.UpdateAnagFaxEmail(this.Tipo, this.Cod, this.Fax, this.Email);
        }

        /// <summary>
        /// Same pattern as UpdateFaxEmail, but for the Starec column only.
        /// </summary>
        public void UpdateStaRec()
        {
            data.UpdateAnagStaRec(this.Tipo, this.Cod, this.Starec);
        }

        /* Tipo di ana */
        public class TipoAna
        {
            /// <summary>
            /// The Tipo values used in this class: Cliente is the fallback after a cancelled Zoom
            /// and the type used for the Ces lookups. Mobile rows are added to every list built by
            /// GetProfileParams and ZoomGiro.
            /// </summary>
            public static readonly string Cliente = "C";
            public static readonly string Mobile  = "M";
        }

        public class FlagTipoBlocco
        {
            public static readonly string FuoriFido  = "F";
            public static readonly string Insoluti   = "I";
            public static readonly string RDScadute  = "R";
        }
    }
}
