namespace LorleTec.Core.Data
{
    /// <summary>
    /// Specifies the database provider.
    /// </summary>
    /// <remarks>
    /// MS SQL Server, MS Access, ODBC and SQLite providers are currently supported.
    /// </remarks>
    public enum DataSourceProvider : int
    {
        /// <summary> 
        /// It specifies the database provider is Microsoft SQL Server.
        /// </summary>
        MsSql = 0,
        
        /// <summary> 
        /// It specifies the database provider is Microsoft Access.
        /// </summary>
        MsAccess = 1,
        
        /// <summary> 
        /// It specifies the database provider is ODBC which is a configured DSN in the system
        /// </summary>
        Odbc = 2,
        
        /// <summary> 
        /// It specifies the database provider is SQLite.
        /// </summary>
        SQLite = 3,
        /// <summary> 
        /// It specifies the database provider is unknown or unsupported.
        /// </summary>
        Unknown = 255
    }
}
