using System;
using System.Data;

namespace LorleTec.Core.Config
{
    /// <summary>
    /// Interfaccia utilizzata dagli oggetti OMDatareader, OMDbcommand, OMDbconnection da utilizzare in sostituzione e separazione con quella
    /// utilizzata dalla log manager. Possibile inserire qui dentro chiamate a DataProvider, con un interfaccia che espone comando generici, per
    /// eseguire i comandi sql compatibili con entrambi i database.
    /// </summary>
    public class OptionMobileGenericStorage : IStorage
    {
        /// <summary>
        /// Cache capacity handed to OptionSqlStorage through CachePreferredSize.
        /// </summary>
        private const int CACHE_CAPACITY = 10;

        public OptionMobileGenericStorage()
        {
        }

        /* returns true if successfully opens a connection for this process */
        public bool OpenConnection(ref IDbConnection cn)
        {
            // Always false, so callers never close a connection; the engines behind this storage
            // manage their own connections.
            return false;
        }

        public void CloseConnection(bool connOpen, IDbConnection cn)
        {
            
        }

        public int CachePreferredSize
        {
            get { return CACHE_CAPACITY; }
        }

        public IDataReader GetDataReader(string command, IDbConnection cn)
        {
            try
            {
                // The engine type decides which data layer runs the command, so the SQL text must
                // suit both engines.
                if (BriraRa.Shared.DataProvider.EngineType == BriraRa.Shared.DbEngine.SqlCE)
                {
                    return BriraRa.Shared.ProfilesData.ExecuteReader(command);
                }
                else
                {
                    // The cast assumes the non-mobile engine returns a DbCommand; the connection
                    // argument is not set on the command.
                    return BriraRa.OneData.Data.ExecuteReader((System.Data.Common.DbCommand)this.GetDbCommand(command, cn));
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public IDbCommand GetDbCommand(string command, IDbConnection cn)
        {
            try
            {
                IDbCommand cmd = null;

                if (BriraRa.Shared.DataProvider.EngineType == BriraRa.Shared.DbEngine.SqlCE)
                {
                    cmd = BriraRa.Shared.ProfilesData.GetCommand();
                }
                else
                {
                    cmd = BriraRa.OneData.Data.CreateCommand();
                }
                // The command is returned without a connection; the selected data layer must
                // execute it.
                cmd.CommandText = command;

                return cmd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Limit, last-row-id and null-replacement syntax depend on the engine, so SQL built
        /// elsewhere asks for them through these methods.
        /// </summary>
        public string AddClauseLimit(int num, string sql)
        {
            return BriraRa.Shared.DataProvider.AddClauseLimit(num, sql);
        }

        public string FunctionLastRowId()
        {
            return BriraRa.Shared.DataProvider.FunctionLastRowId();
        }

        public string FunctionIsNull(string val1, string val2)
        {
            return BriraRa.Shared.DataProvider.FunctionIsNull(val1, val2);
        }
    }
}
