/*
 * Handles the due dates (scadenze) of customers, suppliers or agents, and the payments being
 * collected against them in memory. KeyScaden holds the seven-field primary key and turns it into
 * a SQL WHERE fragment. Scaden adds the record data and reads lists through one shared SELECT
 * (SQL_P1), which joins the registry and the summed payments; it writes back only the settlement
 * fields. The user edits a grid filled by GetDataTable, then MemPag turns its marked, modified
 * rows into Scaden objects whose ImpPag holds the amount collected now. The static totals sum
 * those amounts, and SaldaScad or Update save the settled state through OneData.Data.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

using BriraRa;
using LorleTec.Core;
using BriraRa.Extensions;

namespace BriraRa
{
    /// <summary>
    /// Primary key of a due date: company, registry type and code, year, series, number and
    /// instalment. Update, the GetDataTable filters and MemPag all identify a record by these seven
    /// values together.
    /// </summary>
    public class KeyScaden
    {
        //----------------------------------------------------------------------
        ///<summary>
        ///Il codice azienda
        ///</summary>
        //----------------------------------------------------------------------
        public Int16 Az;
        //----------------------------------------------------------------------
        ///<summary>
        ///Il tipo di anagrafica(AnaTipo) ne individua una tra i Clienti,
        ///i Fornitori e gli Agenti
        ///La tabella dei pagamenti riguarda infatti scadenze di clienti, 
        ///fornitori e agenti
        ///</summary>
        //----------------------------------------------------------------------
        public string AnaTipo;
        //----------------------------------------------------------------------
        ///<summary>
        ///La decodifica di AnaTipo legata all'AnaCod ,individua il cliente,
        ///il fornitore o l'agente a cui la scadenza si riferisce
        ///</summary>
        //----------------------------------------------------------------------
        public Int32 AnaCod;
        //----------------------------------------------------------------------
        ///<summary>
        ///L'anno della scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public Int16 Anno;
        //----------------------------------------------------------------------
        ///<summary>
        ///Serie della scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public string Serie;
        //----------------------------------------------------------------------
        ///<summary>
        ///Numero  della scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public Int32 Num;
        //----------------------------------------------------------------------
        ///<summary>
        ///Rata della fattura di acquisto a cui e' riferita la scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public Int16 Rata;
       
        //----------------------------------------------------------------------
        ///<summary>
        ///Costruttore senza parametri
        ///</summary>
        //----------------------------------------------------------------------
        public KeyScaden()
        {
            
        }

        //----------------------------------------------------------------------
        ///<summary>
        ///Costruttore nel quale vengono passati come parametri i dati della 
        ///chiave primaria nampai
        ///</summary>
        //----------------------------------------------------------------------
        public KeyScaden(Int16 Az, string AnaTipo, Int32 AnaCod, Int16 Anno,
                      string Serie, Int32 Num, Int16 Rata)
        {
            this.Az = Az;
            this.AnaTipo = AnaTipo;
            this.AnaCod = AnaCod;
            this.Anno = Anno;
            this.Serie = Serie;
            this.Num = Num;
            this.Rata = Rata;
        }

        /// <summary>
        /// Compares all seven key fields one by one, with strings compared by value. This is an
        /// overload taking KeyScaden, not an override of object.Equals, so collections and hashing
        /// still use reference equality. A null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(KeyScaden otherScaden)
        {
            return Az == otherScaden.Az && AnaTipo == otherScaden.AnaTipo && AnaCod == otherScaden.AnaCod && Anno == otherScaden.Anno && Serie == otherScaden.Serie && Num == otherScaden.Num && Rata == otherScaden.Rata;
        }

        //----------------------------------------------------------------------
        ///<summary>
        ///ricava la parte WHERE di una stringa SQL 
        ///dalla chiave primaria 
        ///</summary>
        //----------------------------------------------------------------------
        public string GetSQLString()
        {
            // Conversions.ToSql turns each value into a SQL literal, and the conditions are joined
            // with ' and ' so the result can follow 'WHERE ' directly, as Update does. Every field
            // appears in the condition, so all seven must be set.
            string s = "Az = " + Conversions.ToSql(Az) + " and ";

            s += "AnaTipo = " + Conversions.ToSql(AnaTipo) + " and ";

            s += "AnaCod = " + Conversions.ToSql(AnaCod) + " and ";

            s += "Anno = " + Conversions.ToSql(Anno) + " and ";

            s += "Serie= " + Conversions.ToSql(Serie) + " and ";

            s += "Num = " + Conversions.ToSql(Num) + " and ";

            s += "Rata = " + Conversions.ToSql(Rata);

            return s;
        }
    }

    /// <summary>
    /// Full due-date record: the inherited key plus sync metadata, invoice data, the amount due and
    /// the payment amounts used while collecting.
    /// </summary>
    public class Scaden : KeyScaden
    {
        //----------------------------------------------------------------------
        ///<summary> 
        ///da usare su Pocket PC per stabilire se il record 
        ///è in inserimento su database remoto. per default il valore
        ///del campo è '0'
        ///</summary>
        //----------------------------------------------------------------------
        public Int16 StaRec;
        //----------------------------------------------------------------------
        ///<summary> 
        ///Data di inserimento record
        ///</summary>
        //----------------------------------------------------------------------
        public DateTime DataIns;
        //----------------------------------------------------------------------
        ///<summary> 
        ///Data di modifica del record
        ///</summary>
        //----------------------------------------------------------------------
        public DateTime DataMod;
        //----------------------------------------------------------------------
        ///<summary> 
        ///Syncid del device che inserisce il record
        ///</summary>
        //----------------------------------------------------------------------
        public string UidIns;
        //----------------------------------------------------------------------
        ///<summary> 
        ///Syncid del device che modifica il record
        ///</summary>
        //----------------------------------------------------------------------
        public string UidMod;
        //----------------------------------------------------------------------
        ///<summary>
        ///Tipo di contratto a cui e' riferita la scadenza
        ///-Tratta
        ///-Ricevuta bancaria
        ///-Rimessa diretta
        ///-Contanti
        ///</summary>
        //----------------------------------------------------------------------
        public byte Tipo;
        //----------------------------------------------------------------------
        ///<summary>
        ///Data della fattura di vendita a cui si riferisce la scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public DateTime DataFat;
        //----------------------------------------------------------------------
        ///<summary>
        ///Totale della fattura di vendita a cui si riferisce la scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public decimal TotFat;
        //----------------------------------------------------------------------
        ///<summary>
        ///Data della scadenza 
        ///</summary>
        //----------------------------------------------------------------------
        public DateTime DataScad;
        //----------------------------------------------------------------------
        ///<summary>
        ///Importo della scadenza
        ///</summary>
        //----------------------------------------------------------------------
        public decimal Imp;
        //----------------------------------------------------------------------
        ///<summary>
        ///Importo dell'ammontare del pagamento
        ///</summary>
        //----------------------------------------------------------------------
        public decimal ImpPag;
        //----------------------------------------------------------------------
        ///<summary>
        ///Somma degli ammontari dei pagamenti con questo rist
        ///</summary>
        //----------------------------------------------------------------------
        public decimal ImpPagSum;
        //----------------------------------------------------------------------
        ///<summary>
        ///Saldo di una scadenza.
        ///Se '1', allora la scadenza risulta pagata per intero
        ///</summary>
        //----------------------------------------------------------------------
        public string Saldo;
        //----------------------------------------------------------------------
        ///<summary>
        ///Indica se il record e' di inserimento ('1') o se e' di modifica 
        ///('0') su server
        ///</summary>
        //----------------------------------------------------------------------
        public Boolean Ins;
        //----------------------------------------------------------------------
        ///<summary>
        ///'1', il record è inserito automaticamente dal sistema da una 
        ///stampa 
        ///</summary>
        //----------------------------------------------------------------------
        public Boolean Aut;

        /// <summary>
        /// Amount still open after both the earlier payments and the one being entered now. For
        /// example, Imp 100, ImpPagSum 30 and ImpPag 20 give 50.
        /// </summary>
        public decimal Residuo
        {
            get { return this.Imp - this.ImpPagSum - this.ImpPag; }
        }

        /// <summary>
        /// Part of ImpPag not yet covered by the payments already saved in SavedScadenPag. For
        /// example, ImpPag 50 with one saved payment of 30 ImpPag plus 5 ImpAbb gives 15.
        /// </summary>
        public decimal ImpPagToBeSaved
        {
            get { return ImpPag - this.TotImpPagSaved; }
        }

        /// <summary>
        /// Starts empty on every instance; TotImpPagSaved sums its entries.
        /// </summary>
        public List<ScadenPag> SavedScadenPag = new List<ScadenPag>();

        public decimal TotImpPagSaved
        {
            get
            {
                // Adds both ImpPag and ImpAbb of each saved payment; an empty list gives 0.
                decimal retVal = 0;
                foreach (ScadenPag pag in this.SavedScadenPag)
                {
                    retVal += pag.ImpPag + pag.ImpAbb;
                }

                return retVal;
                
            }
        }
        
        /// <summary>
        /// Numeric codes stored in the byte field Tipo. Comparisons cast the member to Byte, as
        /// GetTotIncassoRDScad does.
        /// </summary>
        public enum TipoScadenza : int
        {
            Tratta = 1,
            RB = 2,
            RD = 3,
            Contanti = 4,
            AccrBanc = 5
        }

        public Scaden()
        {
        }

        /// <summary>
        /// Builds only the key from a payment row, mapping its Sca-prefixed year, series, number
        /// and instalment onto the due-date key. All other fields keep their defaults.
        /// </summary>
        public Scaden(ScadenPag pag)
        {
            this.Az = pag.Az;
            this.AnaTipo = pag.AnaTipo;
            this.AnaCod = pag.AnaCod;
            this.Anno = pag.ScaAnno;
            this.Serie = pag.ScaSerie;
            this.Num = pag.ScaNum;
            this.Rata = pag.ScaRata;
        }

        //----------------------------------------------------------------------
        // Costruttore PIENO
        //----------------------------------------------------------------------
        public Scaden(Int16 Az, string AnaTipo, Int32 AnaCod, Int16 Anno,
                      string Serie, Int32 Num, Int16 Rata,
                      Int16 StaRec, DateTime DataIns, DateTime DataMod,
                      string UidIns, string UidMod,
                      Byte Tipo, DateTime DataFat, decimal TotFat,
                      DateTime DataScad, decimal Imp,
                      string Saldo, Boolean Ins, Boolean Aut)
        {
            this.Az = Az;
            this.AnaTipo = AnaTipo;
            this.AnaCod = AnaCod;
            this.Anno = Anno;
            this.Serie = Serie;
            this.Num = Num;
            this.Rata = Rata;
            this.StaRec = StaRec;
            this.DataIns = DataIns;
            this.DataMod = DataMod;
            this.UidIns = UidIns;
            this.UidMod = UidMod;
            this.Tipo = Tipo;
            this.DataFat = DataFat;
            this.TotFat = TotFat;
            this.DataScad = DataScad;
            this.Imp = Imp;
            this.Saldo = Saldo;
            this.Ins = Ins;
            this.Aut = Aut;
        }

        /// <summary>
        /// Writes back only Saldo, UidMod and DataMod for the record matching this key. It returns
        /// true only when exactly one row changed; zero rows (key not found) or several rows give
        /// false.
        /// </summary>
        public bool Update()
        {
            string sql = "UPDATE Scaden SET ";
            sql += "Saldo=?, UidMod=?, DataMod=? ";
            sql += "WHERE " + GetSQLString();

            DbCommand cmd = OneData.Data.GetCommand();

            // Parameters are added in the same order as the question-mark placeholders in the SET
            // clause, with sizes 1 and 20 for the two strings.
            cmd.AddParameter("@p1", DbType.String, 1);   //Saldo
            cmd.AddParameter("@p2", DbType.String, 20);  //UidMod
            cmd.AddParameter("@p3", DbType.DateTime);    //DataMod

            cmd.SetParameterValue("@p1", Saldo);
            cmd.SetParameterValue("@p2", UidMod);
            cmd.SetParameterValue("@p3", DataMod);

            cmd.CommandText = sql;
            return  cmd.ExecuteNonQuery() == 1;
        }

        /// <summary>
        /// Runs the shared SELECT through ExecuteSchema to get the column layout of the list.
        /// </summary>
        public DataTable GetSchema
        {
            get
            {
                return OneData.Data.ExecuteSchema(SQL_P1);
            }
        }

        public DataTable GetDataTable(string anatipo, Int32 anacod)
        {
            // Restricts the shared SELECT to the current company (Shared.AZIENDA) and to one
            // registry type and code, with the values written as literals by Conversions.ToSql.
            string s = SQL_P1 + " WHERE Scaden.Az = " + Conversions.ToSql((int)Shared.AZIENDA) +
                        " AND Scaden.AnaTipo = " + Conversions.ToSql(anatipo) +
                        " AND Scaden.AnaCod = " + Conversions.ToSql(anacod);
            return OneData.Data.Execute(s);
        }

        public DataTable GetDataTable(string ssql) 
        {
            // The caller's text is appended right after the shared SELECT, which ends with a
            // space. It must therefore begin with a clause that can follow the joins, such as
            // WHERE or ORDER BY.
            return OneData.Data.Execute(SQL_P1 + ssql);
        }
        
        /// <summary>
        /// Shared list query. Sel is an empty column for the selection mark that MemPag reads.
        /// ImpPag is a zero with two decimals (convert on SQL Server CE, round elsewhere), which
        /// MemPag later reads back. Saldo becomes 'S' when the due date or any of its payments is
        /// 'S' (MAX over the payments), otherwise 'C'. The INNER JOIN drops due dates with no
        /// matching Anag row. The LEFT JOIN on payments summed per key keeps due dates without
        /// payments, whose ImpPagSum is then null.
        /// </summary>
        string SQL_P1 = "SELECT '' AS Sel, Scaden.AnaTipo, Scaden.AnaCod, Anag.RagSoc, " +
           "Scaden.Rata, Scaden.Serie, Scaden.Num, Scaden.Tipo, Scaden.Imp, " +
           "ScadenPag.ImpPagSum, " + (Shared.DataProvider.EngineType == DbEngineType.SqlServerCE ? "convert(numeric(18,2),0)" : "round(0,2)") + " AS ImpPag, " +
           "Scaden.Ins, Scaden.Aut, " +
           "Scaden.StaRec, Scaden.DataScad, Scaden.DataFat, Scaden.TotFat, " +
           "Scaden.UidMod, Scaden.Anno, " +
           "CASE WHEN coalesce(Scaden.Saldo,'') = 'S' OR coalesce(ScadenPag.Saldo,'') = 'S' THEN 'S' ELSE 'C' END AS Saldo, " +
           "Scaden.Az, Scaden.DataMod, Scaden.UidMod " +
           "FROM Scaden " +
           "INNER JOIN Anag ON " +
           "Scaden.Az = Anag.Az AND " +
           "Scaden.AnaTipo = Anag.Tipo AND " +
           "Scaden.AnaCod = Anag.Cod " +
           "LEFT OUTER JOIN " +
           "(SELECT " +
               "Az, ScaAnno, ScaRata, ScaNum, ScaSerie, AnaTipo, AnaCod, " +
               "COALESCE (SUM(ScadenPag.ImpPag), 0) AS ImpPagSum, " +
               "MAX(COALESCE(Saldo, '')) AS Saldo " +
               "FROM ScadenPag GROUP BY " +
               "Az, ScaAnno, ScaRata, ScaNum, ScaSerie, AnaTipo, AnaCod) ScadenPag ON " +
           "Scaden.Az = ScadenPag.Az AND " +
           "Scaden.Anno = ScadenPag.ScaAnno AND " +
           "Scaden.Rata = ScadenPag.ScaRata AND " +
           "Scaden.Num = ScadenPag.ScaNum AND " +
           "Scaden.Serie = ScadenPag.ScaSerie AND " +
           "Scaden.AnaCod = ScadenPag.AnaCod AND " +
           "Scaden.AnaTipo = ScadenPag.AnaTipo ";
           

        //----------------------------------------------------------------------
        ///<summary>
        /// imposta a 'S' il campo Saldo e la data di modifica del record
        ///</summary>
        //----------------------------------------------------------------------
        public void SaldaScad()
        {
            // Marks the due date settled and stamps the current time and this device's sync id,
            // then saves them through Update; Update's result is discarded.
            Saldo = "S";
            DataMod = DateTime.Now;
            UidMod = Shared.GetCurrentParamAz.SyncUidIns;
            Update();
        }
        //----------------------------------------------------------------------
        ///<summary>
        /// Incasso in memoria
        ///</summary>
        //----------------------------------------------------------------------
        public ArrayList MemPag(DataTable dt)
        {
            ArrayList retArray = new ArrayList();
            try
            {
                // Only rows changed since the table's last AcceptChanges are considered, in their
                // current version. Unchanged rows are skipped even if marked.
                DataRow[] rows = dt.Select("", "", DataViewRowState.ModifiedCurrent);
                string lastAnaTipo = null;
                int lastAnaCod = 0;
                foreach (DataRow dr in rows)
                {
                    string sel = Conversions.ToString(dr, "Sel");
                    // Only rows whose Sel value starts with 'S' are collected; an empty or other
                    // value skips the row.
                    if (sel.StartsWith("S"))
                    {
                        Int16 Az = Conversions.ToShort(dr, "Az");
                        string AnaTipo = Conversions.ToString(dr, "AnaTipo");
                        Int32 AnaCod = Conversions.ToInt(dr, "AnaCod");
                        Int16 Anno = Conversions.ToShort(dr, "Anno");
                        string Serie = Conversions.ToString(dr, "Serie");
                        Int32 Num = Conversions.ToInt(dr, "Num");
                        Int16 Rata = Conversions.ToShort(dr, "Rata");
                        Int16 StaRec = Conversions.ToShort(dr, "StaRec");
                        DateTime DataMod = Conversions.ToDate(dr, "DataMod");
                        string UidMod = Conversions.ToString(dr, "UidMod");
                        Byte Tipo = Conversions.ToByte(dr, "Tipo");
                        DateTime DataFat = Conversions.ToDate(dr, "DataFat");
                        decimal TotFat = Conversions.ToDecimal(dr, "TotFat");
                        DateTime DataScad = Conversions.ToDate(dr, "DataScad");
                        decimal Imp = Conversions.ToDecimal(dr, "Imp");
                        decimal ImpPag = Conversions.ToDecimal(dr, "ImpPag");
                        decimal ImpPagSum = Conversions.ToDecimal(dr, "ImpPagSum");
                        string Saldo = Conversions.ToString(dr, "Saldo");
                        Boolean Ins = Conversions.ToBool(dr, "Ins");
                        Boolean Aut = Conversions.ToBool(dr, "Aut");

                        // The first collected row fixes the registry type and code. Any later
                        // selected row for a different one empties the result and throws a
                        // WarningException, so a returned list always belongs to one customer,
                        // supplier or agent.
                        if (lastAnaTipo != null)
                        {
                            if (lastAnaTipo != AnaTipo || lastAnaCod != AnaCod)
                            {
                                retArray.Clear();
                                throw new One.Core.WarningException("Impossibile pagare scadenze di clienti diversi contemporaneamente.\r\nEliminare uno o piu' pagamenti.");
                            }
                        }
                        // DataIns and UidIns come from this instance's own fields, not from the
                        // row.
                        Scaden insPagScad = new Scaden(Az, AnaTipo, AnaCod, Anno, Serie, Num, Rata, StaRec,
                                DataIns, DataMod, UidIns, UidMod, Tipo, DataFat, TotFat,
                                DataScad, Imp, Saldo, Ins, Aut);
                        // The full constructor has no parameters for these two amounts, so they
                        // are set afterwards.
                        insPagScad.ImpPag = ImpPag;
                        insPagScad.ImpPagSum = ImpPagSum;
                        retArray.Add(insPagScad);

                        lastAnaTipo = AnaTipo;
                        lastAnaCod = AnaCod;
                    }
                }
            }
            catch (Exception tr)
            {
                throw tr;
            }

            return retArray;
        }

        //----------------------------------------------------------------------
        ///<summary>
        ///Ritorna la somma dei pagamenti
        ///</summary>
        //----------------------------------------------------------------------
        public static decimal GetTotIncasso(ArrayList incasso)
        {
            // Sums ImpPag over every element. Each element must be a Scaden or the cast throws
            // InvalidCastException; an empty list gives 0.
            decimal impPag = 0.0M;
            for (int i = 0; i < incasso.Count; i++)
            {
                impPag = impPag + ((Scaden)incasso[i]).ImpPag;
            }
            return impPag;
        }

        public static decimal GetTotIncassoRDScad(ArrayList incasso, DateTime data)
        {
            decimal impPag = 0.0M;
            for (int i = 0; i < incasso.Count; i++)
            {
                Scaden scad = ((Scaden)incasso[i]);
                // Counts only RD and Contanti due dates, and only those due strictly before data,
                // so one due on data itself is excluded. For example, RD 100 due earlier, Contanti
                // 50 due on data and RB 20 due earlier give 100.
                if (scad.Tipo == (Byte)Scaden.TipoScadenza.RD ||
                    scad.Tipo == (Byte)Scaden.TipoScadenza.Contanti)
                {
                    if (scad.DataScad < data)
                    {
                        impPag = impPag + ((Scaden)incasso[i]).ImpPag;
                    }
                }
            }
            return impPag;
        }
    }
}
