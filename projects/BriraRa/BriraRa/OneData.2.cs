using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	public class NoDataException : System.Exception
	{
		public NoDataException()
		: base("No Data") { }
	}

	// TBDOCPRO — Tabella profili documento
	public class TbDocPro
	{
		public string Cod;
		public string Des;
		public string DocTipo;
		public string CodCau;
		public string CodCauTra;
		public int CodMag;
		public int CodMagContr;
		public string AnaTipo;
		public int AnaCod;

		private OneData data;

		public TbDocPro()
		: this(OneData.Data) { }

		public TbDocPro(OneData data)
		{
			this.data = data;
			Azzera();
		}

		public static string Zoom(string docTipo, string codClsDocPro, out string des)
		{
			ProfileGrid prog = ProfileGrid.SimpleTable("TbDocPro");
			String sql = "SELECT " + prog.GetFieldListForSqlSelect() + " FROM TbDocPro " +
			  "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

			if (!string.IsNullOrEmpty(docTipo))
			{
				sql += " AND (DocTipo = " + Conversions.ToSql(docTipo) +
					  " OR coalesce(DocTipo, '') = '')";
			}

			if (!string.IsNullOrEmpty(codClsDocPro))
			{
				sql += " AND CodClsDocPro = " + Conversions.ToSql(codClsDocPro);
			}

			des = "nessuno profilo selezionato";
			frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), prog, sql);
			f.saveFunctionName = "TbDocPro";
			if (f.ShowDialog() == DialogResult.OK)
			{
				DataRow dr = f.GetSelectedValue();

				Shared.fs.Pop();

				des = Conversions.ToString(dr, "Des");
				return Conversions.ToString(dr, "Cod");
			}
			else
			{
				Shared.fs.Pop();
				return String.Empty;
			}
		}

		public static string Decodifica(OneData data, string cod)
		{
			if (string.IsNullOrEmpty(cod))
				return "<INESISTENTE>";
			return OneData.Decodifica(data, "TBDOCPRO", "Cod", cod);
		}

		public static string Decodifica(string cod)
		{
			return Decodifica(OneData.Data, cod);
		}

		public bool Leggi(string cod)
		{
			Cod = cod;
			return Leggi();
		}

		public bool Leggi()
		{
			if (string.IsNullOrEmpty(Cod))
			{
				Azzera();
				return false;
			}

			try
			{
				string strSql = "SELECT Cod, Des, DocTipo, ";
				strSql += "CodCau, CodMag, CodMagContr, AnaTipo, AnaCod, CodCauTra FROM TbDocPro ";
				strSql += "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(Cod);
				using (DbDataReader dr = data.ExecuteReader(strSql))
				{
					if (dr.Read())
					{
						Cod = Conversions.ToString(dr, "Cod");
						Des = Conversions.ToString(dr, "Des");
						DocTipo = Conversions.ToString(dr, "DocTipo");
						CodCau = Conversions.ToString(dr, "CodCau");
						CodMag = Conversions.ToInt(dr, "CodMag");
						CodMagContr = Conversions.ToInt(dr, "CodMagContr");
						AnaTipo = Conversions.ToString(dr, "AnaTipo");
						AnaCod = Conversions.ToInt(dr, "AnaCod");
						CodCauTra = Conversions.ToString(dr, "CodCauTra");
						return true;
					}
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
			Cod = string.Empty;
			Des = string.Empty;
			DocTipo = string.Empty;
			CodCau = string.Empty;
			CodMag = 0;
			CodMagContr = 0;
			AnaTipo = string.Empty;
			AnaCod = 0;
			CodCauTra = string.Empty;
		}
	}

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
			Starec = Shared.FlagStarec.Normale;
		}
		/// Restituisce la lista delle Aziende

		public static ArrayList GetList()
		{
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

			String sql = "SELECT " + prog.GetFieldListForSqlSelect() + " FROM Budget " +
				"WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) +
				" AND CodAge = " + Conversions.ToSql(codage);

			frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), prog, sql);
			f.saveFunctionName = "Budget";
			if (f.ShowDialog() == DialogResult.OK)
			{
				DataRow dr = f.GetSelectedValue();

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
				if (codage != string.Empty && cod != string.Empty &&
					dataval != DateTime.MinValue &&
					data.GetBudget(codage, cod, dataval, ref budget, ref residuo))
					return true;
			}
			catch (Exception e)
			{ throw e; }
			budget = 0;
			residuo = 0;
			return false;

		}
		public static void SaveResiduo(DbTransaction trans, OneData data,
			string codage, string cod, decimal residuo)
		{
			data.UpdateResiduoBudget(trans, codage, cod, residuo);
		}


	}
}
