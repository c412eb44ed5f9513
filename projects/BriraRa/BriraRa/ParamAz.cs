/*
 * Keeps one profile's settings and one connection's settings in public fields, and copies them to
 * and from the DataTables that Shared.ProfilesData returns. LeggiAz and LeggiCon copy the first
 * row of a fetched table into the fields. Nuovo and NuovoCon add a row, filled with defaults, at
 * the code given by the GetMax calls. Salva and SalvaCon write the fields back and hand the table
 * to the store. The tables held in dt and dtCon are shared state, so saves and deletes act on
 * whatever a read or Nuovo call last left there. Connection calls are keyed by Cod, so a profile
 * must be read first.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using LorleTec.Core;

namespace BriraRa
{
    public class ParamAz
    {

        /// <summary>
        /// Cod through DefAz mirror the columns of the profile row that LeggiAz reads and that
        /// Nuovo and Salva write; DefAz maps to the column named Def.
        /// </summary>
        public int Cod;
        public string Des;
        public DateTime LastSync;
        public string CodAge;
        public string Uid;
        public string Pwd;
        public string SqlServer;
        public bool SqlAuth;
        public string SqlUid;
        public string SqlPwd;
        public string DbSql;
        public string Publication;
        public string Subscriber;
        public string PathDb;
        public string PathCat;
        public bool DefAz;
        /// <summary>
        /// CodCon through DefCon mirror the connection row, which is keyed by the profile's Cod
        /// (column CodAz) and by its own Cod column.
        /// </summary>
        public int CodCon;
        public string DesCon;
        public string IISServer;
        public string ProxyServer;
        public string ProxyUid;
        public string ProxyPwd;
        public bool DefCon;
        /// <summary>
        /// Profile table last loaded by LeggiAz or created by Nuovo; Salva and Delete work on its
        /// first row, so they need one of those calls to have run and left a row.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Connection table last loaded by LeggiCon or created by NuovoCon; the demo branch of
        /// LeggiCon does not touch it.
        /// </summary>
        DataTable dtCon;

        /// <summary>
        /// Starting from defaults means no field is null before the first read: strings start empty
        /// or hold placeholder text.
        /// </summary>
        public ParamAz()
        {
            DefaultAz();
            DefaultCon();
        }

        /// <summary>
        /// LeggiCon sets CodCon to -1 when it fills in the demo connection.
        /// </summary>
        public bool IsDemo
        {
            get
            {
                return (this.CodCon == -1);
            }
        }

        /// <summary>
        /// Built from the agent code: for example, CodAge "A01" gives "Mobile-A01", and an empty
        /// CodAge gives "Mobile-".
        /// </summary>
        public string SyncUidIns
        {
            get
            {
                return string.Format("Mobile-{0}", this.CodAge);
            }
        }

        public ArrayList GetListAz()
        {
            return Shared.ProfilesData.GetListAz();
        }

        public ArrayList GetListCon()
        {
            return Shared.ProfilesData.GetListCon();
        }

        /// <summary>
        /// The &amp;&amp; stops after a failed profile read, so the connection is not read and its
        /// fields keep their previous values; the connection read also needs the Cod that the
        /// profile read sets.
        /// </summary>
        public bool LeggiDefault()
        {
            return this.LeggiAzDefault() && this.LeggiConDefault(); 
        }

        public bool LeggiAzDefault()
        {
            return this.LeggiAz(-1);
        }

        public bool LeggiConDefault()
        {
            // -1 loads the stored default connection, or the demo one when none is stored.
            return this.LeggiCon(this.Cod, -1);
        }

        /// <summary>
        /// The bool result is dropped; if the current Cod no longer has a row, LeggiAz falls back
        /// to profile 1 or to the defaults.
        /// </summary>
        public void AggiornaAz()
        {
            this.LeggiAz(this.Cod);
        }

        /// <summary>
        /// Returns true when a row was copied into the fields. Returns false when neither the
        /// requested code nor profile 1 has a row; the fields are then reset and dt holds the empty
        /// table.
        /// </summary>
        public bool LeggiAz(int cod)
        {
            try
            {
                dt = Shared.ProfilesData.GetParamAz(cod);
                if (dt.Rows.Count == 0)
                {
                    //	Se non esiste il profilo richiesto leggo il primo esistente
                    dt = Shared.ProfilesData.GetParamAz(1);
                    if (dt.Rows.Count == 0)
                    {
                        DefaultAz();
                        return false;
                    }
                }

                DataRow dr = dt.Rows[0];

                Cod = Conversions.ToInt(dr, "Cod");
                Des = Conversions.ToString(dr, "Des");
                LastSync = Conversions.ToDate(dr, "LastSync");
                CodAge = Conversions.ToString(dr, "CodAge");
                Uid = Conversions.ToString(dr, "Uid");
                Pwd = Conversions.ToString(dr, "Pwd");
                SqlServer = Conversions.ToString(dr, "SqlServer");
                SqlAuth = Conversions.ToBool(dr, "SqlAuth");
                SqlUid = Conversions.ToString(dr, "SqlUid");
                SqlPwd = Conversions.ToString(dr, "SqlPwd");
                DbSql = Conversions.ToString(dr, "DbSql");
                Publication = Conversions.ToString(dr, "Publication");
                Subscriber = Conversions.ToString(dr, "Subscriber");
                PathDb = Conversions.ToString(dr, "PathDb");
                PathCat = Conversions.ToString(dr, "PathCat");
                DefAz = Conversions.ToBool(dr, "Def");
                return true;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public bool LeggiCon(int codaz, int cod)
        {
            try
            {
                // -1 asks for the default connection (def = 1, GetParamCon's branch for -1). When
                // none is stored the demo connection is filled in memory only; dtCon keeps its
                // previous value, so a later SalvaCon or DeleteCon works on whatever row was last
                // loaded.
                DataTable dt = Shared.ProfilesData.GetParamCon(codaz, cod);
                if (cod == -1 && dt.Rows.Count == 0) //	connessione dimostrativa
                {
                    CodCon = -1;
                    DesCon = "One Demo";
                    IISServer = "demo-sync.example:1177";
                    ProxyServer = "";
                    ProxyUid = "";
                    ProxyPwd = "";
                    DefCon = true;
                }
                else
                {
                    // From here on, dtCon is replaced even by an empty table, so a missing row
                    // leaves dtCon pointing at that empty table.
                    dtCon = dt;
                    if (dtCon.Rows.Count == 0)
                    {
                        // No row for the requested code: the fields go back to defaults and CodCon
                        // becomes 0.
                        DefaultCon();
                        return false;
                    }

                    DataRow dr = dtCon.Rows[0];

                    CodCon = Conversions.ToInt(dr, "Cod");
                    DesCon = Conversions.ToString(dr, "Des");
                    IISServer = Conversions.ToString(dr, "IISServer");
                    ProxyServer = Conversions.ToString(dr, "ProxyServer");
                    ProxyUid = Conversions.ToString(dr, "ProxyUid");
                    ProxyPwd = Conversions.ToString(dr, "ProxyPwd");
                    DefCon = Conversions.ToBool(dr, "def");
                }
                return true;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public void Nuovo()
        {
            try
            {
                // No row may exist yet for the code returned here; if GetParamAz finds one, the
                // exception below is thrown and nothing is added.
                int cod = Shared.ProfilesData.GetMaxParamAz();
                dt = Shared.ProfilesData.GetParamAz(cod);
                if (dt.Rows.Count > 0)
                {
                    throw new Exception("Nuovo record esistente");
                }
                // The empty table returned for the unused code still carries the column schema
                // that NewRow needs.
                DataRow dr = dt.NewRow();

                // DefaultAz sets Cod to 0, so the new code must be assigned after it; a new
                // profile starts with DefAz true.
                DefaultAz();

                Cod = cod;

                dr["Cod"] = Cod;
                dr["Des"] = Des;
                dr["LastSync"] = this.LastSync;
                dr["CodAge"] = CodAge;
                dr["Uid"] = Uid;
                dr["Pwd"] = Pwd;
                dr["SqlServer"] = SqlServer;
                dr["SqlAuth"] = SqlAuth;
                dr["SqlUid"] = SqlUid;
                dr["SqlPwd"] = SqlPwd;
                dr["DbSql"] = DbSql;
                dr["Publication"] = Publication;
                dr["Subscriber"] = Subscriber;
                dr["PathDb"] = PathDb;
                dr["PathCat"] = PathCat;
                dr["Def"] = DefAz;

                // The row is only added to dt in memory; nothing reaches the store until Salva is
                // called.
                dt.Rows.Add(dr);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public void NuovoCon()
        {
            try
            {
                // Connection codes belong to a profile, so the current Cod selects whose
                // connections GetMaxParamCon looks at.
                int cod = Shared.ProfilesData.GetMaxParamCon(Cod);
                dtCon = Shared.ProfilesData.GetParamCon(Cod, cod);
                if (dtCon.Rows.Count > 0)
                {
                    throw new Exception("Nuovo record esistente");
                }
                DataRow dr = dtCon.NewRow();

                DefaultCon();
                // A new connection with code 1 starts as the default; any other code keeps DefCon
                // false from DefaultCon.
                if (cod == 1)
                {
                    DefCon = true;
                }

                CodCon = cod;

                dr["CodAz"] = Cod;
                dr["Cod"] = CodCon;
                dr["Des"] = DesCon;
                dr["IISServer"] = IISServer;
                dr["ProxyServer"] = ProxyServer;
                dr["ProxyUid"] = ProxyUid;
                dr["ProxyPwd"] = ProxyPwd;
                dr["Def"] = DefCon;

                // As in Nuovo, the row stays in memory until SalvaCon is called.
                dtCon.Rows.Add(dr);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public void Salva()
        {
            try
            {
                // Rows[0] needs dt to hold at least one row, as it does after a successful LeggiAz
                // or after Nuovo.
                DataRow dr = dt.Rows[0];
                if (dr == null)
                {
                    throw new Exception("Record non trovato");
                }

                // Each field below is written as DBNull when it holds its empty value. An empty
                // string, a false flag or DateTime.MinValue is therefore stored as a null column,
                // not as "", false or the minimum date.
                dr["Cod"] = Cod;
                if (Des == string.Empty)
                {
                    dr["Des"] = DBNull.Value;
                }
                else
                {
                    dr["Des"] = Des;
                }
                if (this.LastSync == DateTime.MinValue)
                {
                    dr["LastSync"] = DBNull.Value;
                }
                else
                {
                    dr["LastSync"] = LastSync;
                }
                if (CodAge == string.Empty)
                {
                    dr["CodAge"] = DBNull.Value;
                }
                else
                {
                    dr["CodAge"] = CodAge;
                }
                if (Uid == string.Empty)
                {
                    dr["Uid"] = DBNull.Value;
                }
                else
                {
                    dr["Uid"] = Uid;
                }
                if (Pwd == string.Empty)
                {
                    dr["Pwd"] = DBNull.Value;
                }
                else
                {
                    dr["Pwd"] = Pwd;
                }
                if (SqlServer == string.Empty)
                {
                    dr["SqlServer"] = DBNull.Value;
                }
                else
                {
                    dr["SqlServer"] = SqlServer;
                }
                if (!SqlAuth)
                {
                    dr["SqlAuth"] = DBNull.Value;
                }
                else
                {
                    dr["SqlAuth"] = SqlAuth;
                }
                if (SqlUid == string.Empty)
                {
                    dr["SqlUid"] = DBNull.Value;
                }
                else
                {
                    dr["SqlUid"] = SqlUid;
                }
                if (SqlPwd == string.Empty)
                {
                    dr["SqlPwd"] = DBNull.Value;
                }
                else
                {
                    dr["SqlPwd"] = SqlPwd;
                }
                if (DbSql == string.Empty)
                {
                    dr["DbSql"] = DBNull.Value;
                }
                else
                {
                    dr["DbSql"] = DbSql;
                }
                if (Publication == string.Empty)
                {
                    dr["Publication"] = DBNull.Value;
                }
                else
                {
                    dr["Publication"] = Publication;
                }
                if (Subscriber == string.Empty)
                {
                    dr["Subscriber"] = DBNull.Value;
                }
                else
                {
                    dr["Subscriber"] = Subscriber;
                }
                if (PathDb == string.Empty)
                {
                    dr["PathDb"] = DBNull.Value;
                }
                else
                {
                    dr["PathDb"] = PathDb;
                }
                if (PathCat == string.Empty)
                {
                    dr["PathCat"] = DBNull.Value;
                }
                else
                {
                    dr["PathCat"] = PathCat;
                }
                if (!DefAz)
                {
                    dr["Def"] = DBNull.Value;
                }
                else
                {
                    dr["Def"] = DefAz;
                }

                // The whole table goes to the store together with Cod, and the row keeps its
                // state: Added after Nuovo, Modified after a read.
                Shared.ProfilesData.SaveParamAz(Cod, dt);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public void SalvaCon()
        {
            try
            {
                // With no table or an empty one, the call does nothing and raises no error. This
                // happens, for example, when LeggiCon filled in the demo connection before any
                // table was loaded.
                if ((dtCon != null) && (dtCon.Rows.Count > 0))
                {
                    DataRow dr = dtCon.Rows[0];
                    if (dr == null)
                    {
                        throw new Exception("Record non trovato");
                    }

                    // CodAz and Cod are rewritten from the fields, so changing Cod or CodCon
                    // before saving changes the keys written into the row.
                    dr["CodAz"] = Cod;
                    dr["Cod"] = CodCon;
                    if (DesCon == string.Empty)
                    {
                        dr["Des"] = DBNull.Value;
                    }
                    else
                    {
                        dr["Des"] = DesCon;
                    }
                    if (IISServer == string.Empty)
                    {
                        dr["IISServer"] = DBNull.Value;
                    }
                    else
                    {
                        dr["IISServer"] = IISServer;
                    }
                    if (ProxyServer == string.Empty)
                    {
                        dr["ProxyServer"] = DBNull.Value;
                    }
                    else
                    {
                        dr["ProxyServer"] = ProxyServer;
                    }
                    if (ProxyUid == string.Empty)
                    {
                        dr["ProxyUid"] = DBNull.Value;
                    }
                    else
                    {
                        dr["ProxyUid"] = ProxyUid;
                    }
                    if (ProxyPwd == string.Empty)
                    {
                        dr["ProxyPwd"] = DBNull.Value;
                    }
                    else
                    {
                        dr["ProxyPwd"] = ProxyPwd;
                    }
                    if (!DefCon)
                    {
                        dr["Def"] = DBNull.Value;
                    }
                    else
                    {
                        dr["Def"] = DefCon;
                    }

                    Shared.ProfilesData.SaveParamCon(Cod, CodCon, dtCon);
                }
            }
            catch
            {
                throw;
            }
        }

        public void Delete()
        {
            try
            {
                if (dt.Rows[0] == null)
                {
                    throw new Exception("Record non trovato");
                }

                // The row is marked for deletion inside dt and the table is then passed to
                // SaveParamAz; the fields keep their values afterwards.
                dt.Rows[0].Delete();

                Shared.ProfilesData.SaveParamAz(Cod, dt);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public void DeleteCon()
        {
            try
            {
                // Needs dtCon to hold a row, as after LeggiCon of a stored connection or after
                // NuovoCon; Cod and CodCon are passed as the keys to SaveParamCon.
                if (dtCon.Rows[0] == null)
                {
                    throw new Exception("Record non trovato");
                }

                dtCon.Rows[0].Delete();

                Shared.ProfilesData.SaveParamCon(Cod, CodCon, dtCon);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// Resets the profile fields to the values a new profile starts with; placeholders such as
        /// the server name are plain text.
        /// </summary>
        void DefaultAz()
        {
            Cod = 0;
            Des = string.Empty;
            LastSync = DateTime.MinValue;
            CodAge = string.Empty;
            Uid = string.Empty;
            Pwd = string.Empty;
            SqlServer = "<Database Server>";
            SqlAuth = false;
            SqlUid = string.Empty;
            SqlPwd = string.Empty;
            DbSql = "One";
            Publication = "OneMob01";
            try
            {
                // The device GUID becomes the subscriber name. When reading it throws, a fresh
                // random GUID is used instead, so on such a device each reset yields a different
                // Subscriber.
                Subscriber = Shared.Device.GetDeviceGuid().ToString();
            }
            catch (Exception)
            {
                Subscriber = System.Guid.NewGuid().ToString();
            }

            // Example: with SqlCE the file is One.sdf, otherwise One.db. It goes in the Business
            // Mobile subfolder of ProfilesDir when that folder exists, otherwise directly in
            // ProfilesDir, and PathCat is set to that same folder.
            string sDbFileName = "One" + ((Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE) ? ".sdf" : ".db");
            string sProfilesSubDir = Path.Combine(Shared.ProfilesDir, "Business Mobile");
            if (!Directory.Exists(sProfilesSubDir)) sProfilesSubDir = Shared.ProfilesDir;
            PathDb = Path.Combine(sProfilesSubDir, sDbFileName);
            PathCat = sProfilesSubDir;
            DefAz = true;
        }

        /// <summary>
        /// Resets the connection fields: CodCon 0, DefCon false, and an IISServer placeholder
        /// chosen by engine, a URL form for SqlCE and a server-and-port form otherwise.
        /// </summary>
        void DefaultCon()
        {
            CodCon = 0;
            DesCon = string.Empty;
            IISServer = (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE) ? 
                "http://<IIS Server>/sqlce35/sqlcesa35.dll" : "<Server>:1177";
            ProxyServer = string.Empty;
            ProxyUid = string.Empty;
            ProxyPwd = string.Empty;
            DefCon = false;
        }
    }
}
