/*
 * Price list lookup for an item. The static constructor reads the configured order of price list
 * types once, GetPrz walks that order, and Zoom lets the user pick a price row by hand.
 */
using System;
using System.Windows.Forms;

using LorleTec.Core;

namespace BriraRa
{
	public class Listini
	{
		/// <summary>
		/// Read once per process, so a change to the option takes effect only after a restart.
		/// </summary>
		static string[] listini;
		static Listini()
		{
			string tmp = Shared.Options.ReadValue("Gestione Listini", "1,2", "BriraRa", "Globali").AsString;
			// Entries are matched exactly against the case labels in GetPrz, so spaces around
			// commas give entries that match no case.
			listini = tmp.Split(',');
		}
        /// <summary>
        /// Shows the item's price rows in a zoom form and returns the chosen price with its net
        /// flag, or 0 with netto false when the dialog is not confirmed.
        /// </summary>
        public static decimal Zoom(string anatipo, int anacod, string codart, out bool netto)
		{
			netto = false;
			ProfileGrid pg = new ProfileGrid("Listini");
			pg.AddField("Cod", "Listino", ProfileGrid.FieldOptions.Visible)
				.AddField("DaData", "Da data", ProfileGrid.FieldOptions.Visible)
				.AddField("AData", "A data", ProfileGrid.FieldOptions.Visible)
				.AddField("AQta", "A Q.tà", ProfileGrid.FieldOptions.Visible)
				.AddField("Prz", "Prezzo", ProfileGrid.FieldOptions.Visible)
				.AddField("CodPromo", "Promozione")
				.AddField("Starec", "Stato rec.");
			pg.DefaultSearchField = "Cod";
			pg.SortField = "Cod";
			pg.ShowData = true;

			// Netto is selected beyond the grid fields so the chosen row can report it.
			string sql = "SELECT " + pg.GetFieldListForSqlSelect() + ",Netto FROM Listini WHERE";
			sql = sql + " Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA) + " AND ((AnaTipo = " + LorleTec.Core.Conversions.ToSql(anatipo) + " AND AnaCod = " + LorleTec.Core.Conversions.ToSql(anacod) + @" AND CodArt = " + LorleTec.Core.Conversions.ToSql(codart) + ")";
			// Also lists rows not tied to any customer for the same item. The OR sits inside the
			// Az filter, so these rows are restricted to the current company.
			sql = sql + @" OR (AnaTipo = '' AND AnaCod = 0 AND CodArt = " + LorleTec.Core.Conversions.ToSql(codart) + "))";
			frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), pg, sql);
			f.saveFunctionName = "Listini";
			if (f.ShowDialog() == DialogResult.OK)
			{
				System.Data.DataRow r = f.GetSelectedValue();
				// The form is popped in both branches, and only after the selected row has been
				// read.
				Shared.fs.Pop();
				netto = Conversions.ToBool(r, "Netto");
				return Conversions.ToDecimal(r, "Prz");
			}
			else
			{
				Shared.fs.Pop();
				return 0;
			}
		}

		public static string GetPrz(string cod, string codart, string anatipo, int anacod, DateTime data,
			decimal qta, string codGMerc, string codSGMerc, string codClsAna, string codClsArt, ref decimal prz, out bool netto, out string codPromo)
		{
			// Uses the default OneData.Data instance.
			return GetPrz(OneData.Data, cod, codart, anatipo, anacod, data, qta, codGMerc, codSGMerc, codClsAna, codClsArt, ref prz, out netto, out codPromo);
		}
		/// <summary>
		/// Returns the code of the first configured price list that yields a price, or an empty
		/// string when none does or the quantity is zero. With the order "1,2", GetPrzArtAna is
		/// tried first; if it fails, GetPrzArt is tried; if both fail, the result is "".
		/// </summary>
		public static string GetPrz(OneData data, string cod, string codart, string anatipo, int anacod, DateTime dataval,
			decimal qta, string codGMerc, string codSGMerc, string codClsAna, string codClsArt, ref decimal prz, out bool netto, out string codPromo)
		{
			try
			{
				netto = false;
				codPromo = "";
				if (qta != 0)
				{
					// Order matters: the first list that succeeds wins, and codes without a case
					// are skipped.
					foreach (string listino in listini)
					{
						switch (listino)
						{
							case "1":
								if (data.GetPrzArtAna(codart, anatipo, anacod, dataval, qta, ref prz, out netto, out codPromo))
									return listino;
								break;
							case "2":
								if (data.GetPrzArt(cod, codart, dataval, qta, ref prz, out netto, out codPromo))
									return listino;
								break;
							case "3":
								if (data.GetPrzCodAnaClsArt(anatipo, anacod, dataval, qta, codClsArt, ref prz, out netto, out codPromo))
									return listino;
								break;
							case "4":
								if (data.GetPrzClsAnaClsArt(dataval, qta, codClsAna, codClsArt, ref prz, out netto, out codPromo))
									return listino;
								break;
							// Cases 7 and 8 do not assign netto or codPromo, so those keep
							// whatever an earlier attempt in the loop set.
							case "7":
								if (data.GetPrzGrMerc("", codGMerc, codSGMerc, dataval, qta, ref prz))
									return listino;
								break;
							case "8":
								if (data.GetPrzGrMerc(cod, codGMerc, codSGMerc, dataval, qta, ref prz))
									return listino;
								break;
							case "5":
								// i casi previsti da questo tipo di listino sono ClsAna-ClsArt
								if (data.GetPrzClsAnaClsArt(dataval, qta, codClsAna, codClsArt, ref prz, out netto, out codPromo))
									return listino;
								break;
							case "6":
								if (data.GetPrzClsAnaCodArt(codart, dataval, qta, codClsAna, ref prz, out netto, out codPromo))
									return listino;
								break;
						}
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Price for one unit of measure from the standard sales price list at quantity 1; the net
		/// flag and promotion code are discarded.
		/// </summary>
		public static bool GetPrzListino(OneData data, string codart, DateTime dataval, string codUm, out decimal prz)
		{
			string codlis = LorleTec.Core.Config.OptionGlobal.ReadListinoStdVen();
			int qta = 1;
			bool netto;
			string codpromo;
			prz = 0;
			return data.GetPrzArtUm(codlis, codart, dataval, qta, codUm, ref prz, out netto, out codpromo);
		}
	}
}
