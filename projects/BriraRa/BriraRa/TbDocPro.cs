/*
 * Handles the document profiles of the current company. It offers a zoom dialog to pick one,
 * decodes a code into its description, and loads a profile into public fields. Instances read
 * through the OneData they are given, or through the default one. The static Zoom and the
 * one-argument Decodifica always use the default connection. Leggi clears all fields when the code
 * is empty or no row is found, and reports database errors through Shared.HandleError.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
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
			// Fields start cleared, so an instance that was never read holds empty strings rather
			// than nulls.
			Azzera();
		}

		public static string Zoom(string docTipo, string codClsDocPro, out string des)
		{
			ProfileGrid prog = ProfileGrid.SimpleTable("TbDocPro");
			String sql = "SELECT " + prog.GetFieldListForSqlSelect() + " FROM TbDocPro " +
			  "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

			// When a document type is given, the zoom offers profiles of that type and also
			// profiles with no type; e.g. docTipo "X" matches "X", NULL and ''.
			if (!string.IsNullOrEmpty(docTipo))
			{
				sql += " AND (DocTipo = " + Conversions.ToSql(docTipo) +
					  " OR coalesce(DocTipo, '') = '')";
			}

			// The optional class filter is added with AND, so both filters apply together.
			if (!string.IsNullOrEmpty(codClsDocPro))
			{
				sql += " AND CodClsDocPro = " + Conversions.ToSql(codClsDocPro);
			}

			// des keeps this placeholder when the dialog is cancelled, and the method then returns
			// an empty code.
			des = "nessuno profilo selezionato";
			frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), prog, sql);
			f.saveFunctionName = "TbDocPro";
			if (f.ShowDialog() == DialogResult.OK)
			{
				DataRow dr = f.GetSelectedValue();

				// The zoom form is popped from the form stack in both branches, and only after the
				// selected row has been taken.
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
			// A null or empty code decodes to "<INESISTENTE>" without a query.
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
						// Cod is overwritten with the value stored in the row.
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
}
