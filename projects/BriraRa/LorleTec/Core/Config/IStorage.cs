/*
 * Abstracts the database behind option storage: opening and closing connections, creating readers
 * and commands, and producing SQL text for row limits, last row id and null replacement.
 */
using System.Data;

namespace LorleTec.Core.Config
{
	public interface IStorage
	{
		bool OpenConnection(ref IDbConnection cn);
		void CloseConnection(bool connOpen, IDbConnection cn);
		IDataReader GetDataReader(string command, IDbConnection cn);
		IDbCommand GetDbCommand(string command, IDbConnection cn);
		int CachePreferredSize { get; }
		
		string AddClauseLimit(int num, string sql);
		string FunctionLastRowId();
		string FunctionIsNull(string val1, string val2);
	}
}
