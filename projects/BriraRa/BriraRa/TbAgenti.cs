/*
 * Reads one agent record from the TbAgenti table, filtered by Shared.AZIENDA, into public fields:
 * a description, privilege bytes, a warehouse, a day count and an allowed document-type list. It
 * also offers static lookups on the same table. Leggi(cod) and LeggiUserName set the key and call
 * the private Leggi, which queries by Cod if set and otherwise by UserName. It reads the first
 * row, or calls Azzera when there is none. Exists records whether the last read found a row, and
 * Leggi(cod) returns it without querying again when the code has not changed.
 */
namespace BriraRa
{
    using System;
    using System.Data.Common;
    using System.Collections;
    using LorleTec.Core;

    public class TbAgenti
    {
        #region Member variables

        /// <summary>
        /// Set by Leggi and LeggiUserName, and overwritten by the value read from the database. It
        /// is exposed read-only through Cod.
        /// </summary>
        private string cod;

        public string Des;
        public string Password = "";
        /// <summary>
        /// Key used only when cod is empty. LeggiUserName sets it and Leggi(cod) clears it.
        /// </summary>
        private string UserName;
        public string PropSerie;
        public string PropCodCatal;
        public byte PrivPag;
        public byte PrivPorto;
        public byte PrivVett;
        public byte PrivDest;
        public byte PrivAge;
        public byte PrivList;
        public byte PrivSped;
        public byte PrivCauTra;
        public byte PrivPrz;
        public byte PrivSco;
        public byte PrivIva;
        public byte PrivCauMag;
        public byte PrivMag;
        public byte PrivOmag;
        public byte PrivGeAnagra;
        public byte PrivGeArticoli;
        public byte PrivGeSca;
        public byte PrivDoc;
        public int CodMag;
        public short GiorniDoc;
        public string CodClsArt;
        public string CodClsDocPro;
        /// <summary>
        /// Null when the database column is empty. Otherwise it holds the comma-separated values,
        /// and HasPrivDocTipo checks against them.
        /// </summary>
        public string[] PrivTipiDoc;
        /// <summary>
        /// Result of the last read. It is set to false at the start of every query.
        /// </summary>
        public bool Exists;
        #endregion

        #region Costructor, Properties

        public TbAgenti()
        {
        }

        public string Cod
        {
            get
            {
                return this.cod;
            }
        }
        /// <summary>
        /// Always false for this class.
        /// </summary>
        public bool EnableEventLog
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region General methods

        private bool Leggi()
        {
            this.Exists = false;
            try
            {
                string sqlSelect = "SELECT Cod, Des, UserName, PropSerie, PropCodCatal, PrivPag, PrivPorto, ";
                sqlSelect += "PrivVett, PrivDest, PrivAge, PrivList, PrivSped, PrivCauTra, PrivPrz, PrivSco, ";
                sqlSelect += "PrivIva, PrivCauMag, PrivMag, PrivOmag, ";
                sqlSelect += "PrivGeAnagra, PrivGeArticoli, PrivGeSca, PrivDoc, CodMag, GiorniDoc, Starec, CodClsArt, ";
                sqlSelect += "CodClsDocPro, PrivTipiDoc, Password ";
                sqlSelect += "FROM TbAgenti ";
                // A non-empty Cod takes precedence. The UserName filter is used only when Cod is
                // null or empty.
                if (this.Cod != null && this.Cod != string.Empty)
                {
                    sqlSelect += "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(this.Cod);
                }
                else
                {
                    // With neither key, the fields are cleared and false is returned without
                    // querying.
                    if (this.UserName == null || this.UserName == string.Empty)
                    {
                        this.Azzera();
                        return this.Exists;
                    }
                    // The stored user name must equal the given one, and only the first row
                    // returned is read.
                    sqlSelect += "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND UserName = " + Conversions.ToSql(this.UserName);
                }
                // The using block disposes the reader after the single Read, including when an
                // exception is thrown.
                using (DbDataReader dr = OneData.Data.ExecuteReader(sqlSelect))
                {
                    this.Exists = dr.Read();
                    if (this.Exists)
                    {
                        this.cod = Conversions.ToString(dr, "Cod");
                        this.Des = Conversions.ToString(dr, "Des");
                        this.UserName = Conversions.ToString(dr, "UserName");
                        this.PropSerie = Conversions.ToString(dr, "PropSerie");
                        this.PropCodCatal = Conversions.ToString(dr, "PropCodCatal");
                        this.PrivPag = Conversions.ToByte(dr, "PrivPag");
                        this.PrivPorto = Conversions.ToByte(dr, "PrivPorto");
                        this.PrivVett = Conversions.ToByte(dr, "PrivVett");
                       this.PrivDest = Conversions.ToByte(dr, "PrivDest");
                        this.PrivAge = Conversions.ToByte(dr, "PrivAge");
                        this.PrivList = Conversions.ToByte(dr, "PrivList");
                        this.PrivSped = Conversions.ToByte(dr, "PrivSped");
                        this.PrivCauTra = Conversions.ToByte(dr, "PrivCauTra");
                        this.PrivPrz = Conversions.ToByte(dr, "PrivPrz");
                        this.PrivSco = Conversions.ToByte(dr, "PrivSco");
                        this.PrivIva = Conversions.ToByte(dr, "PrivIva");
                        this.PrivCauMag = Conversions.ToByte(dr, "PrivCauMag");
                        this.PrivMag = Conversions.ToByte(dr, "PrivMag");
                        this.PrivOmag = Conversions.ToByte(dr, "PrivOmag");
                        this.PrivGeAnagra = Conversions.ToByte(dr, "PrivGeAnagra");
                        this.PrivGeArticoli = Conversions.ToByte(dr, "PrivGeArticoli");
                        this.PrivGeSca = Conversions.ToByte(dr, "PrivGeSca");
                        this.PrivDoc = Conversions.ToByte(dr, "PrivDoc");
                        this.CodMag = Conversions.ToInt(dr, "CodMag");
                        this.GiorniDoc = Conversions.ToShort(dr, "GiorniDoc");
                        this.CodClsArt = Conversions.ToString(dr, "CodClsArt");
                        this.CodClsDocPro = Conversions.ToString(dr, "CodClsDocPro");
                        this.Password = Conversions.ToString(dr, "Password");
                        string privTipiDoc = Conversions.ToString(dr, "PrivTipiDoc");
                        // Split does not trim, so "X, Y" gives "X" and " Y", and the second entry
                        // would not match "Y" in HasPrivDocTipo.
                        if (privTipiDoc == null || privTipiDoc == string.Empty)
                            this.PrivTipiDoc = null;
                        else
                            this.PrivTipiDoc = privTipiDoc.Split(',');
                    } 
                    else
                    {
                        // No matching row: the fields are cleared, but cod, UserName and
                        // PrivTipiDoc keep their previous values.
                        this.Azzera();
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            return this.Exists;
        }

        /// <summary>
        /// Resets the description, codes, privilege bytes, warehouse, day count and password to
        /// empty or zero.
        /// </summary>
        private void Azzera()
        {
            this.Des = String.Empty;
            this.PropSerie = string.Empty;
            this.PropCodCatal = string.Empty;
            this.PrivPag = 0;
            this.PrivPorto = 0;
            this.PrivVett = 0;
            this.PrivDest = 0;
            this.PrivAge = 0;
            this.PrivList = 0;
            this.PrivSped = 0;
            this.PrivCauTra = 0;
            this.PrivPrz = 0;
            this.PrivSco = 0;
            this.PrivIva = 0;
            this.PrivCauMag = 0;
            this.PrivMag = 0;
            this.PrivOmag = 0;
            this.PrivGeAnagra = 0;
            this.PrivGeArticoli = 0;
            this.PrivGeSca = 0;
            this.PrivDoc = 0;
            this.CodMag = 0;
            this.GiorniDoc = 0;
            this.CodClsArt = string.Empty;
            this.CodClsDocPro = string.Empty;
            this.Password = string.Empty;
        }

        /// <summary>
        /// Uses the shared OneData.Data connection and takes the agent code from it.
        /// </summary>
        public static string GetCod()
        {
            OneData data = OneData.Data;
            return TbAgenti.GetCod(data);
        }
        public static string GetCod(OneData data)
        {
            return data.GetCodAge();
        }
        /// <summary>
        /// Same query as the overload below, run on the given connection instead of the shared one.
        /// </summary>
        public static int GetCodMag(OneData data, string cod)
        {
            string sqlSelect = "SELECT CodMag FROM TbAgenti";
            sqlSelect += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(cod);
            return data.ExecuteScalarInt(sqlSelect);
        }

        public static int GetCodMag(string cod)
        {
            string sqlSelect = "SELECT CodMag FROM TbAgenti";
            sqlSelect += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(cod);
            return OneData.Data.ExecuteScalarInt(sqlSelect);
        }
        /// <summary>
        /// Uses the company from Shared.AZIENDA, cast to int.
        /// </summary>
        public static ArrayList GetList(OneData data)
        {
            return TbAgenti.GetList((int)Shared.AZIENDA, data);
        }
        /// <summary>
        /// Returns Cod and Des pairs ordered by Cod, as combo-box items. On error, the items read
        /// so far are returned after the error has been passed to Shared.HandleError.
        /// </summary>
        public static ArrayList GetList(int az, OneData data)
        {
            ArrayList elenco = new ArrayList();
            try
            {
                string sqlSelect = "SELECT Cod, Des FROM TbAgenti ";
                sqlSelect += "WHERE Az = " + Conversions.ToSql(az);
                sqlSelect += " ORDER BY Cod";
                using (DbDataReader dr = data.ExecuteReader(sqlSelect))
                {
                    while (dr.Read())
                    {
                        Shared.ComboBoxClass combo  = new Shared.ComboBoxClass();
                        combo.Cod = Conversions.ToString(dr, "Cod");
                        combo.Des = Conversions.ToString(dr, "Des");
                        elenco.Add(combo);
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
            return elenco;
        }

        public static string Decodifica(OneData data, string cod)
        {
            return OneData.Decodifica(data, "TBAGENTI", "Cod", cod);
        }
        public static string Decodifica(string cod)
        {
            return OneData.Decodifica("TBAGENTI", "Cod", cod);
        }
        [Obsolete("usato solo per compatibilita' pre 8.0")]
        public bool LeggiUserName(string username)
        {
            // Emptying cod makes the private Leggi filter by UserName.
            this.cod = String.Empty;
            this.UserName = username;
            return this.Leggi();
        }
        public bool Leggi(string cod)
        {
            // Cached: asking again for the code last read returns the stored Exists with no query.
            // The field starts as null, so a first call with null returns false without reading.
            if (this.cod == cod)
                return this.Exists;
            this.cod = cod;
            // Clears the user name so that only Cod is used. An empty cod then leads to the no-key
            // branch, which returns false.
            this.UserName = string.Empty;
            return this.Leggi();
        }
        #endregion

        public enum LockDocument
        {
            OnSave, Never, Always
        }

        internal bool HasPrivDocTipo(string cod)
        {
            // With no list, every document type is allowed. Otherwise the code must match an entry
            // case-insensitively, so with entries "X" and "Y", "x" passes and "Z" does not.
            if (this.PrivTipiDoc == null || this.PrivTipiDoc.Length == 0)
                return true;
            foreach(string p in this.PrivTipiDoc)
                if (String.Compare(cod, p, true) == 0)
                    return true;
            return false;
        }
    }
}
