/*
 * Builds pick lists and lookups over the CatalTes and CatalRig tables, always filtered by the
 * company code in Shared.AZIENDA. Zoom and Show each describe their columns in a ProfileGrid and
 * build SELECT text from them. Each then pushes a form on Shared.fs with that grid and query,
 * shows it modally, and pops it on both the OK and cancel paths. The remaining members read single
 * values or page lists for a catalog code through OneData.Data.
 */
using System;
using System.Data;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	/// <summary>
	/// Gestisce le tavole CatalTes/CatalRig.
	/// </summary>
	public class Catalogo
	{
		/// <summary>
		/// Costruttore privato.
		/// </summary>
		private Catalogo()
		{
		}

		/// <summary>
		/// Returns the Cod of the CatalTes row picked in the zoom form, or an empty string when the
		/// dialog is not confirmed.
		/// </summary>
		public static string Zoom()
		{
			ProfileGrid p = new ProfileGrid("CatalTes");
			p.AddField("Cod", "Codice", ProfileGrid.FieldOptions.All)
				.AddField("Des", "Descrizione", ProfileGrid.FieldOptions.All)
				.AddField("DaData", "Da data", ProfileGrid.FieldOptions.All)
				.AddField("AData", "A data", ProfileGrid.FieldOptions.All)
				.AddField("Starec", "Stato rec.");

			// The zoom opens searching and sorted on the description column.
			p.DefaultSearchField = "Des";
			p.SortField = "Des";

			string strSQL = "SELECT " + p.GetFieldListForSqlSelect() + " FROM CatalTes";
			strSQL += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

			// The form stays on Shared.fs until Pop, so each exit below pops it before returning.
			BriraRa.frmZoom frmzoom = (BriraRa.frmZoom)Shared.fs.PushForm(typeof(BriraRa.frmZoom), p, strSQL);
			frmzoom.saveFunctionName = "Catalogo";
			if (frmzoom.ShowDialog() == DialogResult.OK)
			{
				DataRow row = frmzoom.GetSelectedValue();
				Shared.fs.Pop();
				return Conversions.ToString(row, "Cod");
			}
			else
			{
				Shared.fs.Pop();
				return string.Empty;
			}
		}


        /// <summary>
        /// Returns the Hashtable built by frmCatalogo from the checked rows, or null when the
        /// dialog is cancelled.
        /// </summary>
        public static System.Collections.Hashtable Show()
        {
            int decQta = LorleTec.Core.Config.OptionGlobal.ReadDecQta();
            // With decQta 3 this yields "numeric(18,3)", used only by the SqlCE branch below.
            string typeConvert = "numeric(18," + decQta.ToString() + ")";

            ProfileGrid p = new ProfileGrid("CatalRig");
			p.AddField("Sel", "Sel", ProfileGrid.FieldOptions.All)
				.AddField("Cod", "Codice")
				.AddField("Pag", "Pagina")
				.AddField("CodArt", "Articolo", ProfileGrid.FieldOptions.All)
				.AddField("Des", "Descrizione", ProfileGrid.FieldOptions.All)
				.AddField("DesAna", "Des. analitica")
				.AddField("CodUm", "UM", ProfileGrid.FieldOptions.All)
                .AddField("Qta", "Q.tà", ProfileGrid.FieldOptions.All)
				.AddField("QtaConf", "Q.tà conf.", ProfileGrid.FieldOptions.All)
				.AddField("CodIva", "Iva")
				.AddField("CodGMerc", "Gruppo merc.")
				.AddField("CodSGMerc", "Sottog. merc.")
				.AddField("CodRagr1", "Raggr. 1")
				.AddField("CodClsSco", "Classe sco")
				.AddField("Esaur", "Esaur.", ProfileGrid.FieldOptions.All)
				.AddField("Starec", "Stato rec.");
			// Sel is selected as the empty literal '' AS Sel, so every row carries that column for
			// the grid's check box.
			p.CheckBox = true;

            string sql = string.Empty;
            // Both branches bring Qta and QtaConf to decQta decimals: SqlCE by CONVERT to the
            // numeric type above, other engines by round, where round(2.34567, 2) gives 2.35.
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
            {
                sql = "'' AS Sel, c.Cod, c.Pag, c.CodArt, a.Des, a.DesAna, a.CodUm, CONVERT(" + typeConvert + ", c.Qta) AS Qta, " + 
                    "CONVERT(" + typeConvert + ", a.QtaConf) AS QtaConf, a.CodIva, a.CodGMerc, a.CodSGMerc, a.CodRagr1, a.CodClsSco, a.Esaur, c.Starec";
            }
            else
            {
                sql = "'' AS Sel, c.Cod, c.Pag, c.CodArt, a.Des, a.DesAna, a.CodUm, round(c.Qta, " + decQta.ToString() + ") AS Qta, " + 
                    "round(a.QtaConf, " + decQta.ToString() + ") AS QtaConf, a.CodIva, a.CodGMerc, a.CodSGMerc, a.CodRagr1, a.CodClsSco, a.Esaur, c.Starec";
            }

            string strSQL = "SELECT " + sql + " FROM CatalRig c";
            // The LEFT JOIN keeps catalog rows with no matching article, and their a.* columns
            // come back null.
            strSQL += " LEFT JOIN Articoli a";
            strSQL += " ON c.Az = a.Az AND";
            strSQL += " c.CodArt = a.Cod";
            strSQL += " WHERE c.Az = " + Conversions.ToSql(Shared.AZIENDA);

            BriraRa.frmCatalogo frm = (BriraRa.frmCatalogo)Shared.fs.PushForm(typeof(BriraRa.frmCatalogo), p, strSQL);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				System.Collections.Hashtable ht = frm.GetSelectedValue();
				Shared.fs.Pop();
				return ht;
			}
			else
			{
				Shared.fs.Pop();
				return null;
			}
		}

		/// <summary>
		/// Dato un codice, restituisce la descrizione dalla tavola CatalTes.
		/// </summary>
		public static string Decodifica(OneData data, string cod)
		{
			// An empty code returns the marker text without querying; null does not match this
			// check and is passed on.
			if(cod == "")
				return "<INESISTENTE>";
			return OneData.Decodifica(data, "CatalTes", "Cod", cod);
		}

		/// <summary>
		/// Dato un codice, restituisce la descrizione dalla tavola CatalTes.
		/// </summary>
		public static string Decodifica(string cod)
		{
			return Decodifica(OneData.Data, cod);
		}

		/// <summary>
		/// Dato un codice, restituisce la descrizioen e le date di validità
		/// dalla tavola CatalTes.
		/// </summary>
		public static bool Decodifica(string cod, out string des,
			out DateTime dadata, out DateTime adata)
		{
			return OneData.Data.GetCatalogo(cod, out des, out dadata, out adata);
		}

		/// <summary>
		/// Restituisce il numero massimo di pagine per un catalogo.
		/// </summary>
		public static int GetMaxPage(string cod)
		{
			// MAX over no matching rows yields SQL NULL rather than a row count.
			string strSQL = "select max(pag) from catalrig";
			strSQL += " where Az = " + Conversions.ToSql(Shared.AZIENDA);
			strSQL += " AND cod = " + Conversions.ToSql(cod);
			return OneData.Data.ExecuteScalarInt(strSQL);
		}

		/// <summary>
		/// Restituisce le pagine di un catalogo.
		/// </summary>
		public static System.Collections.ArrayList GetPagesList(string cod)
		{
			WaitCursor.Show(true);
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			try
			{
				string strSQL = "SELECT distinct Pag FROM CatalRig";
				strSQL += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
				strSQL += " AND Cod = " + Conversions.ToSql(cod);
				strSQL += " ORDER BY Pag";

				// DISTINCT with ORDER BY Pag gives each page once, in ascending order.
				using (System.Data.Common.DbDataReader r = OneData.Data.ExecuteReader(strSQL))
				{
					while (r.Read())
					{
						list.Add(Conversions.ToInt(r, "Pag"));
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are reported but not rethrown, so the caller gets the pages read so far,
				// possibly none.
				Shared.HandleError(null, ex);
			}
			finally
			{
				WaitCursor.Show(false);
			}

			return list;
		}
	}
}
