/*
 * Loads one company row from TbAziende by code into public fields, and lists all companies as
 * code/description pairs for combo boxes. Leggi clears the fields when the code is 0 or no row
 * matches. Database errors go to Shared.HandleError, and Leggi then returns false, while GetList
 * returns the rows it read before the error.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	public class TbAzienda
	{
		public short Cod;
		public string Des;
		public Decimal PercMar;
		public byte Starec;

		public TbAzienda()
		{
		}

		/// Fornisce la descrizione di una Azienda
		public bool Leggi(short cod)
		{
			Cod = cod;
			return Leggi();
		}

		/// Legge il record che ha Cod comprendendo nella SELECT solamente i campi effettivamente necessari
		public bool Leggi()
		{
			// Code 0 means no company: the fields are reset without running a query.
			if (Cod == 0)
			{
				Azzera();
				return false;
			}
			try
			{
				string strSql = "SELECT Cod, Des, PercMar FROM TbAziende ";
				strSql += "WHERE Cod = " + Conversions.ToSql(Cod);
				using (DbDataReader dr = OneData.Data.ExecuteReader(strSql))
				{
					if (dr.Read())
					{
						Des = Conversions.ToString(dr, "Des");
						PercMar = Conversions.ToDecimal(dr, "PercMar");
						return true;
					}
					else
						Azzera();
				}
			}
			catch (Exception e)
			{
				Shared.HandleError(this, e);
			}
			return false;
		}

		private void Azzera()
		{
			Cod = 0;
			Des = string.Empty;
			PercMar = 0;
			// Starec is never read from the table; it is only reset here.
			Starec = Shared.FlagStarec.Normale;
		}
		/// Restituisce la lista delle Aziende

		public static ArrayList GetList()
		{
			// The list is returned even when the query fails, so callers get an empty or partial
			// list, never null.
			ArrayList ret = new ArrayList();
			try
			{
				string strSql = "SELECT Cod, Des FROM TbAziende ";
				strSql += "ORDER BY Des";
				using (DbDataReader dr = OneData.Data.ExecuteReader(strSql))
				{
					while (dr.Read())
					{
						Shared.ComboBoxClass cbc = new Shared.ComboBoxClass();
						// The code is stored as text in the combo item.
						cbc.Cod = Conversions.ToShort(dr, "Cod").ToString();
						cbc.Des = Conversions.ToString(dr, "Des");
						ret.Add(cbc);
					}
				}
			}
			catch (Exception ex) { Shared.HandleError(null, ex); }
			return ret;
		}
	}
}
