/*
 * Reads and resets one document-type record of the current company (Shared.AZIENDA) from table
 * TbDocTipo into public fields, and offers static helpers: a zoom dialog that returns a picked
 * code, a code-to-description lookup, and a list of types that have an icon. Every query here
 * filters on Az equal to the current company. Leggi fills all fields from one matching row, and
 * Azzera resets them when there is no code or no match. Leggi and GetListDoc pass exceptions to
 * Shared.HandleError instead of throwing.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
    public class TbDocTipo
    {
        public string Cod;
        public string Des;
        public string DesSint;
        public string DocTipo;
        public string CodNume;
		public byte IdIcona;
		public string PropSerie;
        public string CodCau;
        public int CodMag;
        public int CodMagContr;
        public string AnaTipo;
        public int AnaCod;
        public byte NrCopie;
        public byte FlgInvio;
        public bool InvEmAge;
        public string CodDocPro;
        public byte Starec;

		/// <summary>
		/// Connection used by Leggi; the parameterless constructor takes OneData.Data.
		/// </summary>
		private OneData data;

		public TbDocTipo() : this(OneData.Data) {}

		public TbDocTipo(OneData data)
		{
			this.data = data;
		}
		
		/// <summary>
		/// Shows the company's document types in frmZoom, with Cod and Des visible and searchable
		/// and the search and sort both on Des. It returns the selected Cod on OK and an empty
		/// string otherwise; the form is pushed on Shared.fs and popped in both branches, so the
		/// stack stays balanced.
		/// </summary>
		public static string Zoom()
		{
			ProfileGrid profileGrid = new ProfileGrid("TbDocTipo");
			profileGrid
				.AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("DesSint", "Des. sintetica")
				.AddField("DocTipo", "Tipo")
				.AddField("CodCau", "Caus.")
				.AddField("CodMag", "Magazzino")
				.AddField("CodMagContr", "Mag. controp.")
				.AddField("AnaTipo", "Tipo C/F")
				.AddField("AnaCod", "Cod. C/F")
                .AddField("CodDocPro", "Cod. prof.")
				.AddField("NrCopie", "Copie")
				.AddField("Starec", "Stato rec.");
			profileGrid.DefaultSearchField = "Des";
			profileGrid.SortField = "Des";
			string selectCommandText = "SELECT " + profileGrid.GetFieldListForSqlSelect() + " FROM TbDocTipo";
			selectCommandText += " WHERE Az = " + Shared.AZIENDA.ToSql();
			frmZoom frmZoom = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), new Object[] {profileGrid, selectCommandText});
			frmZoom.saveFunctionName = "TbDocTipo";
			if (frmZoom.ShowDialog() == DialogResult.OK)
			{
	            DataRow row = frmZoom.GetSelectedValue();
				Shared.fs.Pop();
				return row.ToString("Cod");
			}
			else
			{
				Shared.fs.Pop();
				return String.Empty;
			}
		}

		public static string Decodifica(OneData data, string cod)
		{
			// An empty code gives "<INESISTENTE>" without any query; null is not caught here and
			// goes on to OneData.Decodifica.
			if (cod == "")
				return "<INESISTENTE>";
			return OneData.Decodifica(data, "TBDOCTIPO", "Cod", cod);
		}

		public static string Decodifica(string cod)
        {
            return Decodifica(OneData.Data, cod);
        }

		/// <summary>
		/// Cod is set before reading, so after a failed lookup Azzera clears it again; only on an
		/// exception does it keep the passed value.
		/// </summary>
		public bool Leggi(string cod)
		{
			Cod = cod;
			return Leggi();
		}

		public bool Leggi()
		{
			// Null or empty Cod resets every field and returns false without touching the
			// database.
			if (String.IsNullOrEmpty(Cod))
			{
				Azzera();
				return false;
			}
			try
			{
			    string sql = "SELECT Cod, Des, DesSint, DocTipo, CodNume, IdIcona, ";
			    sql += "PropSerie, CodCau, CodMag, CodMagContr, AnaTipo, AnaCod, NrCopie, FlgInvio, InvEmAge, CodDocPro, Starec FROM TbDocTipo ";
	            sql += "WHERE Az = " + Shared.AZIENDA.ToSql() + " AND Cod = " + Cod.ToSql();
				using (var iDataReader = data.ExecuteReader(sql))
				{
					if (iDataReader.Read())
					{
						// Cod is overwritten with the value stored in the row, not kept as passed
						// in.
						Cod = iDataReader.ToString("Cod");
			            Des = iDataReader.ToString("Des");
                        DesSint = iDataReader.ToString("DesSint");
                        DocTipo = iDataReader.ToString("DocTipo");
                        CodNume = iDataReader.ToString("CodNume");
                        IdIcona = iDataReader.ToByte("IdIcona");
                        PropSerie = iDataReader.ToString("PropSerie");
                        CodCau = iDataReader.ToString("CodCau");
                        CodMag = iDataReader.ToInt("CodMag");
                        CodMagContr = iDataReader.ToInt("CodMagContr");
                        AnaTipo = iDataReader.ToString("AnaTipo");
                        AnaCod = iDataReader.ToInt("AnaCod");
                        NrCopie = iDataReader.ToByte("NrCopie");
                        FlgInvio = iDataReader.ToByte("FlgInvio");
                        InvEmAge = iDataReader.ToBool("InvEmAge");
                        CodDocPro = iDataReader.ToString("CodDocPro");
                        Starec = iDataReader.ToByte("Starec");
						// Closed explicitly before returning true; the using block disposes the
						// reader on every path.
						iDataReader.Close();
						return true;
					}
					else
						Azzera();
				}
			}
			catch(Exception ex)
			{
				// Fields are not reset here, so after an exception during the read they may mix
				// new and earlier values while false is returned.
				Shared.HandleError(this, ex);
			}
			return false;
		}

        private void Azzera()
        {
            Cod = String.Empty;
			Des = String.Empty;
            DesSint = String.Empty;
            DocTipo = String.Empty;
            CodNume = String.Empty;
            IdIcona = 0;
            PropSerie = String.Empty;
            CodCau = String.Empty;
            CodMag = 0;
            CodMagContr = 0;
            AnaTipo = String.Empty;
            AnaCod = 0;
            NrCopie = 0;
            FlgInvio = 0;
            InvEmAge = false;
            CodDocPro = String.Empty;
			// Starec defaults to Shared.FlagStarec.Normale, unlike the numeric fields, which reset
			// to zero.
			Starec = Shared.FlagStarec.Normale;
        }

        #region Pulsante Documenti

        /// <summary>
        /// Builds combo items for the document buttons, one per type with an icon, ordered by
        /// IdIcona. Each item shows DesSint, or Des when DesSint is blank or whitespace. On error
        /// the items read so far are returned, so the result is never null.
        /// </summary>
        public static ArrayList GetListDoc(OneData data)
        {
            ArrayList list = new ArrayList();
            try
            {
                string sql = "SELECT Cod, Des, DesSint FROM TbDocTipo ";
                // Excludes both NULL and zero IdIcona, so only types with an assigned icon are
                // listed.
                sql += "WHERE Az = " + Shared.AZIENDA.ToSql() + " AND (IdIcona IS NOT NULL AND IdIcona <> 0) ";
                sql += "ORDER BY IdIcona";

                using (var iDataReader = data.ExecuteReader(sql))
                {
                    while (iDataReader.Read())
                    {
                        Shared.ComboBoxClass combo = new Shared.ComboBoxClass();
                        combo.Cod = iDataReader.ToString("Cod");
                        combo.Des = iDataReader.ToString("DesSint");
                        if (combo.Des.Trim() == String.Empty) combo.Des = iDataReader.ToString("Des");
                        list.Add(combo);
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(null, ex);
            }
            return list;
        }

        #endregion Pulsante Documenti
    }
}
