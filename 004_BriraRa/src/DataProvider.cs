using System;
using System.Data.Common;

namespace BriraRa
{
	/// <summary>
	/// An abstract class that allows the code to talk to a database independantly of the database being used (SQL CE/SQLite/SQL Server etc).
	/// </summary>
	abstract class DataProvider
	{
		/// <summary>
		/// Identifies which engine a concrete subclass targets, so callers can branch on
		/// engine-specific behaviour the abstract members do not cover.
		/// </summary>
		abstract public Shared.DbEngine EngineType { get; }

		// SQL Statement functions.
		abstract public string AddClauseLimit(int num, string sql);
		/// <summary>
		/// Returns SQL text for the engine's last-inserted-id expression, to be embedded in a
		/// statement rather than executed alone.
		/// </summary>
		abstract public string FunctionLastRowId();
		abstract public string FunctionIsNull(string val1, string val2);

        abstract public DbConnection CreateConnection(string connectionString);
		abstract public DbCommand CreateCommand();
		abstract public DbCommand CreateCommand(DbConnection cn);
        abstract public DbCommand CreateCommand(string commandText, DbConnection cn);
        abstract public DbDataAdapter CreateDataAdapter(string sql, DbConnection cn);
        abstract public DbDataAdapter CreateDataAdapter(DbCommand cmd);

		/// <summary>
		/// Returns a bool so the caller learns whether the compacted copy was written to
		/// fileNameTo.
		/// </summary>
		abstract public bool CompactDatabase(string connectionString, string fileNameTo);
		abstract public bool CreateDatabase(string connectionString);

		abstract public void ClosingDatabase();

		// Exception tests.
		abstract public bool IsNoSuchTableException(Exception dbex);
		/// <summary>
		/// Lets callers recognise duplicate-key failures without depending on each engine's own
		/// exception types.
		/// </summary>
		abstract public bool IsDuplicateKeyException(Exception dbex);
	}
}
