//Agente
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using System.Security.Principal;
using LorleTec.Core;
using VOneWindows = Microsoft.Win32;

namespace BriraRa {
    /// <summary>
    /// Holds one agent row of TbAgenti for the current Shared.AZIENDA: its Priv* byte flags,
    /// default warehouse and allowed document types. An instance is filled by Leggi(string) or
    /// LeggiUserName and keeps what was last read, so Exists tells whether the public fields belong
    /// to a found row.
    /// </summary>
    public class TbAgenti
    {
        /// <summary>
        /// Key of the loaded row. A lookup by user name also overwrites it with the Cod found, and
        /// Leggi(string) compares against it to skip a repeated query.
        /// </summary>
        private string cod;
        public string Des;
        private string UserName;
        public string Password = "";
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
        /// Allowed document type codes split from the comma list in the PrivTipiDoc column. It is
        /// null when the column is empty, which HasPrivDocTipo treats as every type allowed.
        /// </summary>
        public string[] PrivTipiDoc;
        /// <summary>
        /// True only after the last lookup read a row. It is reset to false at the start of each
        /// lookup, so after an exception it stays false unless the row had already been read.
        /// </summary>
        public bool Exists;

        public string Cod {
            get { return cod; }
        }

        /// <summary>
        /// Always returns false, whatever row is loaded.
        /// </summary>
        public bool EnableEventLog {
            get {
                return false;
            }
        }

        /// <summary>
        /// Looks up by Cod when one is set, otherwise by an exact, non-empty UserName match.
        /// Only the first row read is used. Errors go
        /// to Shared.HandleError and the result is false unless the row was already read.
        /// </summary>
        private bool Leggi() {
            Exists = false;
            try
            {
                string query = "SELECT Cod, Des, UserName, PropSerie, PropCodCatal, PrivPag, PrivPorto, ";
                query += "PrivVett, PrivDest, PrivAge, PrivList, PrivSped, PrivCauTra, PrivPrz, PrivSco, ";
                query += "PrivIva, PrivCauMag, PrivMag, PrivOmag, ";
                query += "PrivGeAnagra, PrivGeArticoli, PrivGeSca, PrivDoc, CodMag, GiorniDoc, Starec, CodClsArt, ";
                query += "CodClsDocPro, PrivTipiDoc, Password ";
                query += "FROM TbAgenti ";
                if (cod != null && cod != String.Empty)
                    query += "WHERE Az = " + ((int)Shared.AZIENDA).ToSql() + " AND Cod = " + cod.ToSql();
                else
                    query += "WHERE Az = " + ((int)Shared.AZIENDA).ToSql() + " AND UserName = " + UserName.ToSql() + " AND UserName <> ''";
                using (DbDataReader dr = OneData.Data.ExecuteReader(query))
                {
                    Exists = dr.Read();
                    // When no row matches, Azzera clears the fields so that values from an earlier
                    // agent do not remain.
                    if (Exists)
                    {
                        cod = dr.ToString("Cod");
                        Des = dr.ToString("Des");
                        UserName = dr.ToString("UserName");
                        PropSerie = dr.ToString("PropSerie");
                        PropCodCatal = dr.ToString("PropCodCatal");
                        PrivPag = dr.ToByte("PrivPag");
                        PrivPorto = dr.ToByte("PrivPorto");
                        PrivVett = dr.ToByte("PrivVett");
                        PrivDest = dr.ToByte("PrivDest");
                        PrivAge = dr.ToByte("PrivAge");
                        PrivList = dr.ToByte("PrivList");
                        PrivSped = dr.ToByte("PrivSped");
                        PrivCauTra = dr.ToByte("PrivCauTra");
                        PrivPrz = dr.ToByte("PrivPrz");
                        PrivSco = dr.ToByte("PrivSco");
                        PrivIva = dr.ToByte("PrivIva");
                        PrivCauMag = dr.ToByte("PrivCauMag");
                        PrivMag = dr.ToByte("PrivMag");
                        PrivOmag = dr.ToByte("PrivOmag");
                        PrivGeAnagra = dr.ToByte("PrivGeAnagra");
                        PrivGeArticoli = dr.ToByte("PrivGeArticoli");
                        PrivGeSca = dr.ToByte("PrivGeSca");
                        PrivDoc = dr.ToByte("PrivDoc");
                        CodMag = dr.ToInt("CodMag");
                        GiorniDoc = dr.ToShort("GiorniDoc");
                        CodClsArt = dr.ToString("CodClsArt");
                        CodClsDocPro = dr.ToString("CodClsDocPro");
                        Password = dr.ToString("Password");

                        // Stored as one comma-separated column. Split keeps spaces, so "A, B"
                        // yields "A" and " B", and " B" will not match "B" in HasPrivDocTipo.
                        string privTipiDoc = dr.ToString("PrivTipiDoc");
                        if (privTipiDoc == null || privTipiDoc == String.Empty)
                            PrivTipiDoc = null;
                        else
                            PrivTipiDoc = privTipiDoc.Split(',');
                    }
                    else
                        Azzera();
                }
            }
            catch (Exception ex) {
                Shared.HandleError(this, ex);
            }
            return Exists;
        }

        /// <summary>
        /// Resets the descriptive fields, every Priv* flag, CodMag, GiorniDoc and Password to empty
        /// or zero. It leaves cod, UserName, PrivTipiDoc and Exists as they were.
        /// </summary>
        private void Azzera()
        {
            Des = String.Empty;
            PropSerie = String.Empty;
            PropCodCatal = String.Empty;
            PrivPag = 0;
            PrivPorto = 0;
            PrivVett = 0;
            PrivDest = 0;
            PrivAge = 0;
            PrivList = 0;
            PrivSped = 0;
            PrivCauTra = 0;
            PrivPrz = 0;
            PrivSco = 0;
            PrivIva = 0;
            PrivCauMag = 0;
            PrivMag = 0;
            PrivOmag = 0;
            PrivGeAnagra = 0;
            PrivGeArticoli = 0;
            PrivGeSca = 0;
            PrivDoc = 0;
            CodMag = 0;
            GiorniDoc = 0;
            CodClsArt = String.Empty;
            CodClsDocPro = String.Empty;
            Password = String.Empty;
        }
        /// <summary>
        /// Returns the agent code known to the shared OneData.Data connection, through
        /// GetCod(OneData).
        /// </summary>
        public static String GetCod()
        {
            OneData data = OneData.Data;
            return GetCod(data);
        }
        public static String GetCod(OneData data)
        {
            return data.GetCodAge();
        }
        /// <summary>
        /// Reads only the CodMag column for the given agent code in the current company, without
        /// loading a TbAgenti instance. The overload below does the same on OneData.Data.
        /// </summary>
        public static int GetCodMag(OneData data, string cod)
        {
            string query = "SELECT CodMag FROM TbAgenti";
            query += " WHERE Az = " + ((int)Shared.AZIENDA).ToSql() + " AND Cod = " + cod.ToSql();
            return data.ExecuteScalarInt(query);
        }
        public static int GetCodMag(string cod)
        {
            string query = "SELECT CodMag FROM TbAgenti";
            query += " WHERE Az = " + ((int)Shared.AZIENDA).ToSql() + " AND Cod = " + cod.ToSql();
            return OneData.Data.ExecuteScalarInt(query);
        }

        /// <summary>
        /// Values are OnSave = 0, Never = 1 and Always = 2, numbered implicitly from the first.
        /// </summary>
        public enum LockDocument
        {
            OnSave = 0,
            Never,
            Always
        }

        public static ArrayList GetList(OneData data)
        {
            return GetList((int)Shared.AZIENDA, data);
        }
        /// <summary>
        /// Builds a ComboBoxClass list of Cod and Des for company az, sorted by Cod. An error is
        /// reported through Shared.HandleError and the rows read up to then are returned, so the
        /// caller always gets a list, possibly empty.
        /// </summary>
        public static ArrayList GetList(int az, OneData data)
        {
            ArrayList l = new ArrayList();
            try
            {
                string query = "SELECT Cod, Des FROM TbAgenti ";
                query += "WHERE Az = " + az.ToSql();
                query += " ORDER BY Cod";
                using (DbDataReader dr = data.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        Shared.ComboBoxClass combo = new Shared.ComboBoxClass();
                        combo.Cod = dr.ToString("Cod");
                        combo.Des = dr.ToString("Des");
                        l.Add(combo);
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
            return l;
        }

        /// <summary>
        /// Looks up the description for cod in table TBAGENTI through OneData.Decodifica, keyed on
        /// column Cod.
        /// </summary>
        public static String Decodifica(OneData data, string cod)
        {
            return OneData.Decodifica(data, "TBAGENTI", "Cod", cod);
        }

        public static string Decodifica(string cod)
        {
            return OneData.Decodifica("TBAGENTI", "Cod", cod);
        }

        [Obsolete("usato solo per compatibilita' pre 8.0", false)]
        public bool LeggiUserName(string username)
        {
            // Emptying cod makes Leggi take the UserName branch of its WHERE clause.
            cod = String.Empty;
            UserName = username;
            return Leggi();
        }
        public bool Leggi(string cod)
        {
            // A repeated call with the code already held returns the earlier result without
            // querying; for example, Leggi("7") followed by Leggi("7") reaches the database once.
            if (this.cod == cod)
                return Exists;
            this.cod = cod;
            // Clearing UserName means a lookup that finds no row leaves no user name from the
            // previous agent.
            UserName = String.Empty;
            return Leggi();
        }
        /// <summary>
        /// Returns true when no type list is set. Otherwise it returns true only if cod equals one
        /// entry, ignoring case; for example, the list {"A","B"} accepts "a" but rejects "C".
        /// </summary>
        internal bool HasPrivDocTipo(string cod)
        {
            if (PrivTipiDoc == null || PrivTipiDoc.Length == 0)
                return true;

            foreach (string privDocTipo in PrivTipiDoc)
                if (String.Compare(cod, privDocTipo, true) == 0)
                    return true;
            return false;
        }
    }
}
