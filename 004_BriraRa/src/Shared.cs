/*
 * Holds the process-wide data provider, created lazily as the SQLite provider on first access, and
 * builds connection strings whose options depend on that provider's engine type.
 */
using System;
using System.Data.Common;
using System.IO;


namespace BriraRa
{
	internal static class Shared
	{
		public enum DbEngine
		{
			SqlCE,
			SQLite
		}

		internal static string GetConnectionString(string fileName)
		{
			return GetConnectionString(fileName, "");
		}

		internal static string GetConnectionString(string fileName, string tempPath)
		{
			string cs = "Data Source=" + fileName;
			if (DataProvider.EngineType == DbEngine.SqlCE)
			{
				if (tempPath != string.Empty)
				{
					cs = cs + ";Temp File Directory=" + tempPath;
				}
			}
			else
			{
				// A file name of x.db gives Data Source=x.db;BinaryGUID=0;Journal Mode=Memory;Page
				// Size=4096;Cache Size=4000;
				cs += ";BinaryGUID=0;Journal Mode=Memory;Page Size=4096;Cache Size=4000;";
			}
			return cs;
		}

		static DataProvider dataProvider = null;
		internal static DataProvider DataProvider
		{
			get
			{
				if (dataProvider == null)
				{
					dataProvider = new DataProviderSQLite();
				}
				return dataProvider;
			}
		}
	}
}
