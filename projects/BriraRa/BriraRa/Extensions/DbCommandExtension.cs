/*
 * Helpers that create typed DbParameters for a DbCommand, add them to it, and set their values
 * later. Each AddParameter overload fills in defaults and ends in CreateParameter, then adds the
 * result to command.Parameters. SetParameterValue looks a parameter up by the name it was added
 * under, so it must run after the matching AddParameter call.
 */
using System.Data.Common;
using System.Data;

namespace BriraRa.Extensions
{
    static class DbCommandExtension
    {
        /// <summary>
        /// Crea un nuovo parametro di tipo parameterType per il comando.
        /// </summary>
        /// <param name="parameterName">Nome del parametro</param>
        /// <param name="parameterType">Tipo del parametro</param>
        public static DbParameter CreateParameter(this DbCommand command, string parameterName, DbType parameterType, int size, ParameterDirection parameterDirection, string sourceColumn, DataRowVersion sourceVersion, bool nullable)
        {
            // The parameter comes from the command's own CreateParameter, so its concrete type
            // matches the command's provider. It is not yet in command.Parameters; the
            // AddParameter overloads add it.
            DbParameter parameter = command.CreateParameter();
            parameter.DbType = parameterType;
            parameter.ParameterName = parameterName;
            parameter.Direction = parameterDirection;
            // Source mapping is set only when a column name is given. With a null or empty
            // sourceColumn, sourceVersion and nullable are ignored.
            if (!string.IsNullOrEmpty(sourceColumn))
            {
                parameter.SourceColumn = sourceColumn;
                parameter.SourceVersion = sourceVersion;
				parameter.SourceColumnNullMapping = nullable;
            }
            // A size of 0 or less leaves the provider's default size, and the shorter overloads
            // pass 0.
            if (size > 0)
                parameter.Size = size;
            return parameter;
        }

        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType parameterType)
        {
            // The shorter overloads supply size 0 and ParameterDirection.Input where missing, and
            // all of them funnel into the five-argument overload.
            return AddParameter(command, parameterName, parameterType, 0, ParameterDirection.Input);
        }

        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType parameterType, ParameterDirection parameterDirection)
        {
            return AddParameter(command, parameterName, parameterType, 0, parameterDirection);
        }

        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType parameterType, int size)
        {
            return AddParameter(command, parameterName, parameterType, size, ParameterDirection.Input);
        }

        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType parameterType, int size, ParameterDirection parameterDirection)
        {
            // Passing a null source column means no DataRow mapping is set, so the last two
            // arguments have no effect here.
            DbParameter parameter = CreateParameter(command, parameterName, parameterType, size, parameterDirection,
                                                    null, DataRowVersion.Default, false);
            command.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParameter(this DbCommand command, string parameterName, DbType parameterType, int size, ParameterDirection parameterDirection, string sourceColumn, DataRowVersion sourceVersion, bool nullable)
        {
            DbParameter parameter = CreateParameter(command, parameterName, parameterType, size, parameterDirection,
                                                    sourceColumn, sourceVersion, nullable);
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// The name must be the one used in AddParameter. The command itself is returned so further
        /// calls can be chained.
        /// </summary>
        public static DbCommand SetParameterValue(this DbCommand command, string parameterName, object value)
        {
            DbParameter param = command.Parameters[parameterName];
            param.Value = value;
            return command;
        }

    }
}
