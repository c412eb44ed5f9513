/*
 * Writes one option value into the Opzioni table for the session's company. It first runs an
 * UPDATE keyed on company, family and name. If no row matched, it INSERTs a new row with type 5
 * and "system" as author. Subclasses supply the key and value by overriding the four abstract
 * properties, while the session supplies the command and the company. Any failure is rethrown as a
 * SyncCommandException.
 */
using System;
using System.Data;
using LorleTec.Core.Extensions;
using LorleTec.Core;

namespace LorleTec.Sync.Common.Commands
{
    public abstract class UpdateOpzioniCommand : SyncCommandBase
    {
        /// <summary>
        /// These are read on each execution: Fam and Nome pick the row, KeyValue is the value
        /// written, and Ambito is used only when inserting.
        /// </summary>
        protected abstract string Fam { get; }
        protected abstract string Nome { get; }
        protected abstract string Ambito { get; }
        protected abstract string KeyValue { get; }

        public UpdateOpzioniCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {

        }

        protected override bool ExecuteCommand()
        {
            try
            {
                int affectedRows = 0;
                // Ambito is not in the WHERE clause, so an existing row matches whatever its
                // scope.
                var sqlUpdate = "UPDATE Opzioni SET Val = @Val WHERE Azienda = @Azienda AND Fam = @Fam AND Nome = @Nome";

                using (IDbCommand command = session.CreateCommand(sqlUpdate))
                {
                    // Null values are sent as DBNull here, whereas the insert turns them into
                    // empty strings.
                    command.AddParameter("@Val", DbType.String).Value = (object)KeyValue ?? DBNull.Value;
                    command.AddParameter("@Azienda", DbType.Int16).Value = session.Az;
                    command.AddParameter("@Fam", DbType.String).Value = (object)Fam ?? DBNull.Value;
                    command.AddParameter("@Nome", DbType.String).Value = (object)Nome ?? DBNull.Value;

                    affectedRows = command.ExecuteNonQuery();
                }

                // Any count above zero, including several matched rows, skips the insert. The
                // count returned by the insert itself is never checked.
                if (affectedRows == 0) // row doesn't exist, insert it
                {
                    sqlUpdate = "insert into opzioni (Id, Guid, StaRec, VerRec, DataIns, DataMod, UidIns, UidMod, Fam, Nome, Area, Azienda, Dispositivo, Username, Ambito, Tipo, Val) " +
                        "values (@Id, @Guid, 0, null, @DataIns, @DataMod, @UidIns, @UidMod, @Fam, @Nome, null, @Azienda, null, null, @Ambito, 5, @Val)";

                    using (IDbCommand command = session.CreateCommand(sqlUpdate))
                    {
                        // The id is derived from the family and company together with Nome, so the
                        // same option of another company or family gets another id.
                        command.AddParameter("@Id", DbType.Int64).Value = CalculateNewId(Fam + session.Az, Nome);
                        command.AddParameter("@Guid", DbType.Guid).Value = Guid.NewGuid();
                        command.AddParameter("@DataIns", DbType.DateTime).Value = DateTime.Now;
                        command.AddParameter("@DataMod", DbType.DateTime).Value = DateTime.Now;
                        command.AddParameter("@UidIns", DbType.String).Value = "system";
                        command.AddParameter("@UidMod", DbType.String).Value = "system";
                        command.AddParameter("@Fam", DbType.String).Value = Fam ?? "";
                        command.AddParameter("@Nome", DbType.String).Value = Nome ?? "";
                        command.AddParameter("@Azienda", DbType.Int16).Value = session.Az;
                        command.AddParameter("@Ambito", DbType.String).Value = Ambito ?? "";
                        command.AddParameter("@Val", DbType.String).Value = KeyValue ?? "";
                        
                        affectedRows = command.ExecuteNonQuery();
                    }
                }

                // True comes back whenever no exception occurred, whether the row was updated or
                // inserted.
                return true;
            }
            catch (Exception ex)
            {
                // The original message is kept and the caught exception becomes the inner
                // exception.
                throw new SyncCommandException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds the two string hash codes in int arithmetic before widening to long, so the id
        /// stays within int range; for example, hashes 10 and -3 give 7. The caller passes a
        /// concatenation, so ambito is never null there.
        /// </summary>
        private long CalculateNewId(string ambito, string nome)
        {
            int ambitoHash = 0;
            if (ambito != null)
                ambitoHash = ambito.GetHashCode();
            int nomeHash = nome.GetHashCode();
            return ambitoHash + nomeHash;
        }
    }
}
