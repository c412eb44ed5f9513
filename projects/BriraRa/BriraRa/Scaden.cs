/*
 * Data and SQL for invoice installments (Scaden) and the payments recorded against them. KeyScaden
 * holds the seven-column key and renders it as a WHERE clause, which Update uses to write back the
 * settled state. Scaden adds the installment fields, payment amounts and derived balances, plus
 * the shared SELECT in SQL_P1 that joins each installment to its customer and to its summed
 * payments. A grid filled by GetDataTable is later read back by MemPag, which turns the rows
 * marked for payment into Scaden objects. GetTotIncasso and GetTotIncassoRDScad then total those
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using BriraRa.Extensions;

namespace BriraRa
{
    public class KeyScaden
    {
        public Int16 Az;
        public String AnaTipo;
        public int AnaCod = 0;
        public Int16 Anno;
        public String Serie;
        public int Num;
        public Int16 Rata;

        public KeyScaden() { }
        public KeyScaden(Int16 Az, String AnaTipo, int AnaCod, Int16 Anno, String Serie, int Num, Int16 Rata)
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
        /// This is an overload, not an override of Object.Equals, so it runs only when called
        /// directly with a KeyScaden argument. A null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(KeyScaden otherScaden)
        {
            return
                this.Az == otherScaden.Az && this.AnaTipo == otherScaden.AnaTipo && this.AnaCod == otherScaden.AnaCod &&
                this.Anno == otherScaden.Anno && this.Serie == otherScaden.Serie && this.Num == otherScaden.Num && this.Rata == otherScaden.Rata;
        }

        /// <summary>
        /// The result joins all seven key columns with "and", for example "Az = ... and AnaTipo =
        /// ... and ... Rata = ...", with each value formatted by Conversions.ToSql. No leading
        /// WHERE is included.
        /// </summary>
        public String GetSQLString()
        {
            string Key = String.Empty;
            Key += "Az = " + LorleTec.Core.Conversions.ToSql(this.Az) + " and ";
            Key += "AnaTipo = " + LorleTec.Core.Conversions.ToSql(this.AnaTipo) + " and ";
            Key += "AnaCod = " + LorleTec.Core.Conversions.ToSql(this.AnaCod) + " and ";
            Key += "Anno = " + LorleTec.Core.Conversions.ToSql(this.Anno) + " and ";
            Key += "Serie= " + LorleTec.Core.Conversions.ToSql(this.Serie) + " and ";
            Key += "Num = " + LorleTec.Core.Conversions.ToSql(this.Num) + " and ";
            Key += "Rata = " + LorleTec.Core.Conversions.ToSql(this.Rata);
            return Key;
        }
    }

    public class Scaden : KeyScaden
    {
        public Int16 StaRec;
        public DateTime DataIns;    //	datetime(8) // data inserimento
        public DateTime DataMod;    //	datetime(8) // data modifica
        public String UidIns;       //	Numero;CHAR(20) //	utente inserimento
        public String UidMod;       //	Numero;CHAR(20) //	utente modifica

        /// <summary>
        /// The enum TipoScadenza below gives these codes names, starting at Tratta = 1 and
        /// continuing to AccrBanc = 5.
        /// </summary>
        public byte Tipo;           //	Numero;byte(1) //	tipo which stands for:1=tratta;2=rb;3=rd;4=contanti
        public DateTime DataFat;    //	Numero;datetime(8) //	data fattura
        public decimal TotFat;       //	Numero;currency(19,4) //	importo totale della fattura
        public DateTime DataScad;   //	Numero;datetime(8) //	data scadenza rata
        public decimal Imp;          //	Numero;currency(19,4) //	importo della scadenza, che può essere modificato
        /// <summary>
        /// ImpPag is the amount being paid now. ImpPagSum is the total already paid in ScadenPag
        /// rows, as loaded by SQL_P1.
        /// </summary>
        public decimal ImpPag;
        public decimal ImpPagSum;
        public String Saldo;        //	Numero;CHAR(1) //	saldo riga, '' aperto, 'S' chiuso
        public Boolean Ins;         //	Numero;BIT(1) //	inserimento utente, 1=TRUE;0=FALSE
        public Boolean Aut;         //	Numero;BIT(1) //	inserimento automatico, 1=TRUE;0=FALSE

        /// <summary>
        /// This is the part of the current payment not yet stored. For example, ImpPag 50 with
        /// saved rows ImpPag 30 and ImpAbb 5 gives 50 - 35 = 15.
        /// </summary>
        public decimal ImpPagToBeSaved { get { return ImpPag - TotImpPagSaved; } }
        
        public List<ScadenPag> SavedScadenPag = new List<ScadenPag>();
        public decimal TotImpPagSaved
        {
            get
            {
                decimal sum = new decimal(0);
                foreach (ScadenPag scpag in SavedScadenPag)
                {
                    // Each saved row counts its paid amount plus its ImpAbb amount.
                    sum += scpag.ImpPag + scpag.ImpAbb;
                }
                return sum;
            }
        }

        public decimal Residuo
        {
            get
            {
                // What remains open after past and current payments: Imp 100, ImpPagSum 30 and
                // ImpPag 20 give 50.
                return this.Imp - this.ImpPagSum - this.ImpPag;
            }
        }

        /// <summary>
        /// The shared SELECT used by GetSchema and both GetDataTable overloads, ending just after
        /// the join so callers can append WHERE or ORDER clauses. ImpPag is always selected as a
        /// zero numeric column, written per engine, ready for the user to edit. Saldo becomes 'S'
        /// if the installment or any of its payments is marked 'S', else 'C'. For installments with
        /// no payments, the LEFT OUTER JOIN leaves ImpPagSum null.
        /// </summary>
        private String SQL_P1 =
            "SELECT '' AS Sel, Scaden.AnaTipo, Scaden.AnaCod, Anag.RagSoc, Scaden.Rata, Scaden.Serie, Scaden.Num, Scaden.Tipo, Scaden.Imp, " +
            "    ScadenPag.ImpPagSum, " + (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE ? "convert(numeric(18,2),0)" : "round(0,2)") + " AS ImpPag, Scaden.Ins, Scaden.Aut, " +
            "    Scaden.StaRec, Scaden.DataScad, Scaden.DataFat, Scaden.TotFat, Scaden.UidMod, Scaden.Anno,  " +
            "    CASE WHEN coalesce(Scaden.Saldo,'') = 'S' OR coalesce(ScadenPag.Saldo,'') = 'S' THEN 'S' ELSE 'C' END AS Saldo, " +
            "    Scaden.Az, Scaden.DataMod, Scaden.UidMod " +
            "FROM Scaden INNER JOIN Anag ON " +
            "    Scaden.Az = Anag.Az AND " +
            "    Scaden.AnaTipo = Anag.Tipo AND " +
            "    Scaden.AnaCod = Anag.Cod " +
            "LEFT OUTER JOIN " +
            "(SELECT " +
            "    Az, ScaAnno, ScaRata, ScaNum, ScaSerie, AnaTipo, AnaCod, " +
            "    COALESCE (SUM(ScadenPag.ImpPag), 0) AS ImpPagSum, " +
            "    MAX(COALESCE(Saldo, '')) AS Saldo " +
            "    FROM ScadenPag GROUP BY " +
            "    Az, ScaAnno, ScaRata, ScaNum, ScaSerie, AnaTipo, AnaCod) ScadenPag " +
            "ON Scaden.Az = ScadenPag.Az AND " +
            "    Scaden.Anno = ScadenPag.ScaAnno AND " +
            "    Scaden.Rata = ScadenPag.ScaRata AND " +
            "    Scaden.Num = ScadenPag.ScaNum AND " +
            "    Scaden.Serie = ScadenPag.ScaSerie AND " +
            "    Scaden.AnaCod = ScadenPag.AnaCod AND " +
            "    Scaden.AnaTipo = ScadenPag.AnaTipo ";


        public Scaden()
        {
        }

        /// <summary>
        /// Copies only the seven key fields from the payment's Sca* columns; every other field
        /// keeps its default.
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

        public Scaden(Int16 Az, String AnaTipo, int AnaCod, Int16 Anno, String Serie, int Num, Int16 Rata, Int16 StaRec,
            DateTime DataIns, DateTime DataMod, String UidIns, String UidMod,
            byte Tipo, DateTime DataFat, decimal TotFat, DateTime DataScad, decimal Imp, String Saldo, Boolean Ins, Boolean Aut)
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
        /// The three ? markers are bound in the order the parameters are added: Saldo, UidMod,
        /// DataMod. Sizes 1 and 20 match the CHAR(1) and CHAR(20) columns. The row is located by
        /// the literal key from GetSQLString. The method returns true only when exactly one row was
        /// changed.
        /// </summary>
        public bool Update()
        {
            String SQL =
            "UPDATE Scaden SET ";
            SQL += "Saldo=?, UidMod=?, DataMod=? ";
            SQL += "WHERE " + this.GetSQLString();
            System.Data.Common.DbCommand cmd = OneData.Data.GetCommand();
            cmd.AddParameter("@p1", System.Data.DbType.String, 1);
            cmd.AddParameter("@p2", System.Data.DbType.String, 20);
            cmd.AddParameter("@p3", System.Data.DbType.DateTime);
            cmd.SetParameterValue("@p1", this.Saldo);
            cmd.SetParameterValue("@p2", this.UidMod);
            cmd.SetParameterValue("@p3", this.DataMod);
            cmd.CommandText = SQL;
            return (cmd.ExecuteNonQuery() == 1);
        }

        public System.Data.DataTable GetSchema
        {
            // The query runs each time the property is read, to get the columns of SQL_P1.
            get { return OneData.Data.ExecuteSchema(this.SQL_P1); }
        }
        public System.Data.DataTable GetDataTable(String anatipo, int anacod)
        {
            // The installments are limited to the current company Shared.AZIENDA and to one
            // customer, given by type and code.
            string SQL = this.SQL_P1 + " WHERE Scaden.Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA) + " AND Scaden.AnaTipo = " + LorleTec.Core.Conversions.ToSql(anatipo) +
                " AND Scaden.AnaCod = " + LorleTec.Core.Conversions.ToSql(anacod);
            return OneData.Data.Execute(SQL);
        }

        public System.Data.DataTable GetDataTable(String ssql)
        {
            // ssql is appended directly after the join, so it must supply its own clause keyword,
            // such as " WHERE ...".
            return OneData.Data.Execute(this.SQL_P1 + ssql);
        }

        public enum TipoScadenza : int
        {
            Tratta = 1,
            RB,
            RD,
            Contanti,
            AccrBanc
        }

        /// <summary>
        /// Marks the installment closed, stamps the time and the sync user, and writes those three
        /// fields. The boolean from Update is not passed on.
        /// </summary>
        public void SaldaScad()
        {
            this.Saldo = "S";
            this.DataMod = DateTime.Now;
            this.UidMod = Shared.GetCurrentParamAz.SyncUidIns;
            this.Update();
        }

        public ArrayList MemPag(System.Data.DataTable dt)
        {
            ArrayList memPagScad = new ArrayList();
            try
            {
                // Only rows edited in the grid are scanned, in their current version; unchanged
                // rows are skipped even when marked.
                DataRow[] drs = dt.Select("", "", DataViewRowState.ModifiedCurrent);
                string anatipo = null;
                int anacod = 0;
                foreach (DataRow dr in drs)
                {
                    string sSel = LorleTec.Core.Conversions.ToString(dr, "Sel");
                    // A row counts as selected when its Sel column starts with "S". SQL_P1 loads
                    // Sel as empty, so the mark comes from editing.
                    if (sSel.StartsWith("S"))
                    {
                        Int16 Az = LorleTec.Core.Conversions.ToShort(dr, "Az");
                        String AnaTipo = LorleTec.Core.Conversions.ToString(dr, "AnaTipo");
                        int AnaCod = LorleTec.Core.Conversions.ToInt(dr, "AnaCod");
                        Int16 Anno = LorleTec.Core.Conversions.ToShort(dr, "Anno");
                        String Serie = LorleTec.Core.Conversions.ToString(dr, "Serie");
                        int Num = LorleTec.Core.Conversions.ToInt(dr, "Num");
                        Int16 Rata = LorleTec.Core.Conversions.ToShort(dr, "Rata");
                        Int16 StaRec = LorleTec.Core.Conversions.ToShort(dr, "StaRec");
                        DateTime DataMod = LorleTec.Core.Conversions.ToDate(dr, "DataMod");
                        String UidMod = LorleTec.Core.Conversions.ToString(dr, "UidMod");

                        byte Tipo = LorleTec.Core.Conversions.ToByte(dr, "Tipo");
                        DateTime DataFat = LorleTec.Core.Conversions.ToDate(dr, "DataFat");
                        decimal TotFat = LorleTec.Core.Conversions.ToDecimal(dr, "TotFat");
                        DateTime DataScad = LorleTec.Core.Conversions.ToDate(dr, "DataScad");
                        decimal Imp = LorleTec.Core.Conversions.ToDecimal(dr, "Imp");
                        decimal ImpPag = LorleTec.Core.Conversions.ToDecimal(dr, "ImpPag");
                        decimal ImpPagSum = LorleTec.Core.Conversions.ToDecimal(dr, "ImpPagSum");
                        String Saldo = LorleTec.Core.Conversions.ToString(dr, "Saldo");
                        Boolean Ins = LorleTec.Core.Conversions.ToBool(dr, "Ins");
                        Boolean Aut = LorleTec.Core.Conversions.ToBool(dr, "Aut");
                        // The first selected row fixes the customer. Any later selected row with a
                        // different AnaTipo or AnaCod empties the list and raises a warning, so
                        // all returned installments share one customer.
                        if (anatipo != null)
                        {
                            if (anatipo != AnaTipo || anacod != AnaCod)
                            {
                                memPagScad.Clear();
                                throw new One.Core.WarningException("Impossibile pagare scadenze di clienti diversi contemporaneamente.\r\n" +
                                    "Eliminare uno o piu' pagamenti."
                                    );
                            }
                        }
                        // DataIns and UidIns come from this instance, not from the row, because
                        // SQL_P1 does not select them.
                        Scaden scad = new Scaden(Az, AnaTipo, AnaCod, Anno, Serie, Num, Rata, StaRec, this.DataIns, DataMod, this.UidIns, UidMod, Tipo, DataFat, TotFat, DataScad, Imp, Saldo, Ins, Aut);
                        scad.ImpPag = ImpPag;
                        scad.ImpPagSum = ImpPagSum;
                        memPagScad.Add(scad);
                        anatipo = AnaTipo;
                        anacod = AnaCod;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return memPagScad;
        }

        /// <summary>
        /// Sums ImpPag over the list. Every element must be a Scaden, or the cast throws.
        /// </summary>
        public static decimal GetTotIncasso(ArrayList incasso)
        {
            decimal sum = (decimal).0;
            for (int i = 0; i < incasso.Count; i++)
            {
                sum += ((Scaden)incasso[i]).ImpPag;
            }
            return sum;
        }

        public static decimal GetTotIncassoRDScad(ArrayList incasso, DateTime data)
        {
            decimal sum = (decimal).0;
            for (int i = 0; i < incasso.Count; i++)
            {
                Scaden scad = (Scaden)incasso[i];
                // Only RD and cash installments count, and only those due strictly before data. An
                // installment due exactly on data is excluded.
                if (scad.Tipo == (byte)Scaden.TipoScadenza.RD ||
                    scad.Tipo == (byte)Scaden.TipoScadenza.Contanti)
                {
                    if (scad.DataScad < data)
                    {
                        sum += ((Scaden)incasso[i]).ImpPag;
                    }
                }
            }
            return sum;
        }
    }
}
