using System.Data;

namespace LorleTec.Core.Extensions
{
    /// <summary>
    /// Parametri per nome sui comandi del motore di sync (IDbCommand).
    /// </summary>
    public static class DbCommandExtensions
    {
        /// <summary>
        /// Crea il parametro, lo aggiunge al comando e lo restituisce perché il chiamante ne imposti Value.
        /// </summary>
        public static IDbDataParameter AddParameter(this IDbCommand command, string parameterName, DbType parameterType)
        {
            return AddParameter(command, parameterName, parameterType, 0);
        }

        /// <summary>
        /// Una dimensione di 0 o meno lascia Size al provider.
        /// </summary>
        public static IDbDataParameter AddParameter(this IDbCommand command, string parameterName, DbType parameterType, int size)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.DbType = parameterType;
            if (size > 0)
            {
                parameter.Size = size;
            }
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Il parametro deve essere già stato aggiunto; null viene scritto come DBNull.
        /// </summary>
        public static IDbCommand SetParameterValue(this IDbCommand command, string parameterName, object value)
        {
            IDbDataParameter parameter = (IDbDataParameter)command.Parameters[parameterName];
            parameter.Value = value ?? System.DBNull.Value;
            return command;
        }
    }
}
