/*
 * Checks whether a serial number exists for the current company in Matricole and was last recorded
 * against the given customer type and code.
 */
using System;
using LorleTec.Core;

namespace BriraRa {
	public class Matricole {
		public static bool CheckEsiCliente(OneData data, string codMatr, string anaTipo, int anaCod) {
			string sql = "SELECT CodMatr FROM Matricole";
			sql = sql + " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
			sql = sql + " AND CodMatr = " + Conversions.ToSql(codMatr);
			
			// Lo cerco nei documenti cliente
			sql = sql + " AND UltAnaTipo = " + Conversions.ToSql(anaTipo);
			sql = sql + " AND UltAnaCod = " + Conversions.ToSql(anaCod);
			
			string CodArt = data.ExecuteScalarString(sql);
				
			// Compares the returned serial number to the requested one while ignoring case.
			return (codMatr.ToLower() == CodArt.ToLower());
		}
	}
} // namespace
