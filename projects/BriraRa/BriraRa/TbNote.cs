/*
 * Reads and writes note rows in TbNote for the current company, building each query as SQL text
 * through Conversions.ToSql. GetList returns note texts in Cod order, optionally narrowed by
 * AnaTipo and AnaCod. AddNote numbers a new note one past the highest Cod for the same type and
 * agent, which it gets from GetMaxCod. ExistNotes counts matching rows for one agent.
 */
using LorleTec.Core;

namespace BriraRa
{
    public class TbNote
    {
        #region > Enumerativi

        public enum TipoNota : int
        {
            Generali,
            Cliente,
            Riga,
            Piede
        }

        #endregion

        #region > Costruttore

        private TbNote()
        {
        }

        #endregion

        #region > Metodi

        /// <summary>
        /// Restituisce, in una List<string>, le note associate ad un determinato tipo.
        /// </summary>
        public static System.Collections.Generic.List<string> GetList(TbNote.TipoNota tipo)
        {
            // An empty anaTipo and a zero anaCod make the overload skip the AnaTipo/AnaCod filter.
            return GetList(tipo, "", 0);
        }
        /// <summary>
        /// Restituisce, in una List<string>, le note associate ad un determinato tipo e 
        /// al codice appartenente a ogni tipo di anagrafica.
        /// Ad esempio: note del cliente 500
        /// </summary>
        public static System.Collections.Generic.List<string> GetList(TbNote.TipoNota tipo, string anaTipo, int anaCod)
        {
            System.Collections.Generic.List<string> retValue = new System.Collections.Generic.List<string>();

            string CmdSql;
            System.Data.Common.DbDataReader dr = null;

            try
            {
                //carica dal database le note
                CmdSql = "SELECT Nota FROM TbNote";
                CmdSql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
                CmdSql += " AND Tipo = " + Conversions.ToSql((int)tipo);
                // Both values must be set for this filter to apply: a non-empty anaTipo with
                // anaCod 0 still returns every note of the type.
                if (anaTipo != "" && anaCod != 0)
                    CmdSql += " AND AnaTipo = " + Conversions.ToSql(anaTipo) + " AND AnaCod = " + Conversions.ToSql(anaCod);
                CmdSql += " ORDER BY Cod";

                dr = OneData.Data.ExecuteReader(CmdSql);
                string cLeggiNota;
                while (dr.Read())
                {
                    cLeggiNota = Conversions.ToString(dr, "Nota");
                    retValue.Add(cLeggiNota);
                }
                return retValue;
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // The reader is disposed whether the loop finishes or throws.
                if (dr != null) dr.Dispose();
            }
        }

        /// <summary>
        /// La nota viene aggiunta alla tbnote
        /// </summary>
        public static void AddNote(TbNote.TipoNota tipo, string nota)
        {
            string codAge = Shared.Agenti.Cod;
            // Codes are numbered per type and agent: if the highest Cod for Cliente notes of this
            // agent is 7, the new note gets 8.
            int cod = GetMaxCod(tipo, codAge) + 1;

            // AnaTipo and AnaCod are not in the column list, so this insert ties the note to no
            // specific record.
            string ins = "INSERT INTO TbNote ( ";
            ins += "Az, Cod, CodAge, Guid, StaRec, DataIns, UidIns, Nota, Tipo ";
            ins += ") VALUES ( ";
            ins += Conversions.ToSql(Shared.AZIENDA) + ", ";
            ins += Conversions.ToSql(cod) + ", ";
            ins += Conversions.ToSql(codAge) + ", ";
            ins += Conversions.ToSql(System.Guid.NewGuid()) + ", ";
            ins += Conversions.ToSql(0) + ", ";
            ins += Conversions.ToSql(System.DateTime.Now) + ", ";
            ins += Conversions.ToSql(Shared.GetCurrentParamAz.SyncUidIns) + ", ";
            ins += Conversions.ToSql(nota) + ", ";
            ins += Conversions.ToSql((int)tipo);
            ins += ")";

            try
            {
                OneData.Data.ExecuteNonQuery(ins);

            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        #region > Metodi

        /// <summary>
        /// Returns the highest Cod for the company, type and agent; AddNote adds one to it.
        /// </summary>
        private static int GetMaxCod(TbNote.TipoNota tipo, string codAge)
        {
            string strsql = "SELECT Max(Cod) FROM TbNote";
            strsql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            strsql += " AND Tipo = " + Conversions.ToSql((byte)tipo);
            strsql += " AND CodAge = " + Conversions.ToSql(codAge);

            return OneData.Data.ExecuteScalarInt(strsql);
        }

        /// <summary>
        /// Unlike GetList, this also filters on CodAge, so it sees only one agent's notes. The
        /// AnaTipo/AnaCod filter follows the same rule as GetList: both values must be set.
        /// </summary>
        public static bool ExistNotes(TbNote.TipoNota tipo, string anaTipo, int anaCod, string codage)
        {
            string strsql = "SELECT Count(Cod) FROM TbNote";
            strsql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            strsql += " AND Tipo = " + Conversions.ToSql((byte)tipo);
            strsql += " AND CodAge = " + Conversions.ToSql(codage);
            if (anaTipo != "" && anaCod != 0)
                strsql += " AND AnaTipo = " + Conversions.ToSql(anaTipo) + " AND AnaCod = " + Conversions.ToSql(anaCod);


            if (OneData.Data.ExecuteScalarInt(strsql) > 0)
                return true;

            return false;
        }

        #endregion

        #endregion
    }
}
