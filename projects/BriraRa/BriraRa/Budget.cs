/*
 * Picks and reads budgets for a CodAge: a zoom grid returns the chosen Cod, Decodifica returns its
 * Des, GetBudget fills the budget and remaining amount for a date, and SaveResiduo writes the
 * remaining amount back. Every query is limited to the current company and the given CodAge, and
 * the overloads without OneData use OneData.Data.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	public class Budget
	{


		public static string Zoom(string codage)
		{
			ProfileGrid prog = new ProfileGrid("Budget");
			prog.AddField("Cod", "Codice", ProfileGrid.FieldOptions.Input);
			prog.AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Input);
			prog.AddField("DaData", "Da data", ProfileGrid.FieldOptions.Input);
			prog.AddField("AData", "A data", ProfileGrid.FieldOptions.Input);
			prog.AddField("Budget", "Budget", ProfileGrid.FieldOptions.Input);
			prog.AddField("Residuo", "Residuo", ProfileGrid.FieldOptions.Input);
			prog.AddField("Starec", "Stato rec.");

			prog.DefaultSearchField = "Des";
			prog.SortField = "Des";

			// The select list is built from the grid's fields, so adding a field to prog also adds
			// a column to the query.
			String sql = "SELECT " + prog.GetFieldListForSqlSelect() + " FROM Budget " +
				"WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) +
				" AND CodAge = " + Conversions.ToSql(codage);

			frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), prog, sql);
			f.saveFunctionName = "Budget";
			if (f.ShowDialog() == DialogResult.OK)
			{
				DataRow dr = f.GetSelectedValue();

				// The form is popped only after the selected row has been read, and it is popped
				// on both paths.
				Shared.fs.Pop();

				return Conversions.ToString(dr, "Cod");
			}
			else
			{
				Shared.fs.Pop();
				return string.Empty;
			}

		}

		public static string Decodifica(OneData data, string codage, string cod)
		{
			// A null or empty code gives the marker "<INESISTENTE>" without querying.
			if (string.IsNullOrEmpty(codage) || string.IsNullOrEmpty(cod))
				return "<INESISTENTE>";

			string strSql = "SELECT Des FROM Budget";

			strSql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
			strSql += " AND CodAge = " + Conversions.ToSql(codage);
			strSql += " AND Cod = " + Conversions.ToSql(cod);


			return OneData.Decodifica(data, strSql);
		}

		public static string Decodifica(string codage, string cod)
		{
			return Decodifica(OneData.Data, codage, cod);
		}

		public static bool GetBudget(string codage, string cod, DateTime dataval,
			ref decimal budget, ref decimal residuo)
		{
			return GetBudget(OneData.Data, codage, cod, dataval, ref budget, ref residuo);
		}
		public static bool GetBudget(OneData data, string codage, string cod, DateTime dataval,
			ref Decimal budget, ref Decimal residuo)
		{
			try
			{
				// An empty code or a DateTime.MinValue date skips the lookup.
				if (codage != string.Empty && cod != string.Empty &&
					dataval != DateTime.MinValue &&
					data.GetBudget(codage, cod, dataval, ref budget, ref residuo))
					return true;
			}
			catch (Exception e)
			{ throw e; }
			// When the lookup is skipped or finds nothing, both ref values are reset to 0.
			budget = 0;
			residuo = 0;
			return false;

		}
		public static void SaveResiduo(DbTransaction trans, OneData data,
			string codage, string cod, decimal residuo)
		{
			// The update runs inside the caller's transaction and does not commit it here.
			data.UpdateResiduoBudget(trans, codage, cod, residuo);
		}


	}
}
