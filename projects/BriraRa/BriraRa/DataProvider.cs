using System;
using System.Data.Common;

namespace BriraRa
{
    /// <summary>
    /// Rappresenta un provider ADO NET.
    /// </summary>
    internal abstract class DataProvider
    {
        /*================== Proprietà specifiche o virtuali ==================*/

        /// <summary>Restituisce il tipo di database.</summary>
        public abstract Shared.DbEngine EngineType { get; }

        /*================== Metodi ==================*/

        /// <summary>
        /// Restituisce la clausola di Limit da 0 a n righe per la query diretta.
        /// </summary>
        /// <param name="num">Numero massimo di record.</param>
        /// <param name="sql">Stringa SQL.</param>
        public abstract string AddClauseLimit(int num, string sql);

        /// <summary>
        /// Restituisce la funzione per ottenere l'ultimo inserimento.
        /// </summary>
        public abstract string FunctionLastRowId();

        /// <summary>
        /// Restituisce la funzione per ottenere il valore sostitutivo se l'origine è a null.
        /// </summary>
        /// <param name="val1">Val da testare.</param>
        /// <param name="val2">Val sostitutivo.</param>
        public abstract string FunctionIsNull(string val1, string val2);

        /// <summary>
        /// Restituisce un oggetto di tipo DbConnection.
        /// </summary>
        /// <param name="connectionString">Stringa di connessione.</param>
        public abstract DbConnection CreateConnection(string connectionString);

        /// <summary>
        /// Restituisce un oggetto di tipo DbCommand.
        /// </summary>
        public abstract DbCommand CreateCommand();

        /// <summary>
        /// Restituisce un oggetto di tipo DbCommand.
        /// </summary>
        /// <param name="cn">Connessione da utilizzare.</param>
        public abstract DbCommand CreateCommand(DbConnection cn);

        /// <summary>
        /// Restituisce un oggetto di tipo DbCommand.
        /// </summary>
        /// <param name="commandText">Stringa SQL.</param>
        /// <param name="cn">Connessione da utilizzare.</param>
        public abstract DbCommand CreateCommand(string commandText, DbConnection cn);

        /// <summary>
        /// Restituisce un oggetto di tipo DbDataAdapter.
        /// </summary>
        /// <param name="sql">Stringa SQL.</param>
        /// <param name="cn">Connessione su cui operare.</param>
        public abstract DbDataAdapter CreateDataAdapter(string sql, DbConnection cn);

        /// <summary>
        /// Restituisce un oggetto di tipo DbDataAdapter.
        /// </summary>
        /// <param name="cmd">Comando da utilizzare.</param>
        public abstract DbDataAdapter CreateDataAdapter(DbCommand cmd);

        /// <summary>
        /// Compatta un database.
        /// </summary>
        /// <param name="connectionString">Stringa di connessione al db da compattare.</param>
        /// <param name="fileNameTo">Nome del file compattato.</param>
        public abstract bool CompactDatabase(string connectionString, string fileNameTo);

        /// <summary>
        /// Crea un db.
        /// </summary>
        /// <param name="connectionString">Stringa di connessione al db da creare.</param>
        public abstract bool CreateDatabase(string connectionString);

        /// <summary>
        /// Avvisa prima della chiusura del database.
        /// </summary>
        public abstract void ClosingDatabase();

        /// <summary>
        /// Controlla se il motore di database ha identificato la mancanza
        /// di una tabella.
        /// </summary>
        /// <param name="dbex">Eccezione catturata.</param>
        public abstract bool IsNoSuchTableException(Exception dbex);

        /*----------------------------------------------*/

        /// <summary>
        /// Controlla se il motore di database ha identificato
        /// una violazione di chiave duplicata.
        /// </summary>
        /// <param name="dbex">Eccezione catturata.</param>
        public abstract bool IsDuplicateKeyException(Exception dbex);

        /*----------------------------------------------*/
    }
}
