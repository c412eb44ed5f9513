namespace LorleTec.Core.Data
{
    /// <summary>
    /// Interface provides access to the base properties of the supported data source types.
    /// </summary>
    public interface IDataSourceProperties
    {
        /// <summary>
        /// The text ends with no space when attributes follow, since the trailing space is trimmed
        /// in Serialize(Column).
        /// </summary>
        string Area { get; set; }

        /// <summary> 
        /// Gets or sets the data source type.
        /// </summary>
        DataSourceProvider Provider { get; set; }

        /// <summary> 
        /// Gets or sets the name of the data source. This database maybe a remote server database, a local
        /// database or a file-based database.
        /// Name of the data source or server to which to connect. 
        /// </summary>
        /// <example>
        ///  MS SQL Server, server name or file path to the MS SQL file etc.
        /// </example>
        string Server { get; set; }

        /// <summary> 
        /// Gets or sets the name of a catalog or a database in the data source. 
        /// </summary>
        string Catalog { get; set; }

        /// <summary> 
        /// Gets or sets the username to login to the data source.
        /// For file-based databases, it maybe NULL to indicate no username.
        /// </summary>
        string DbUsername { get; set; }

        /// <summary> 
        /// Gets or sets the password to login to the data source.
        /// For file-based databases, it maybe NULL to indicate no password.
        /// </summary>
        string DbPassword { get; set; }

        /// <summary> 
        /// Gets or sets a flag specifying windows authentication in MS SQL environments.
        /// </summary>
        bool IntegratedSecurity { get; set; }
    }
}
