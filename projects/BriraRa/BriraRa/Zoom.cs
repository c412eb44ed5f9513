using System.Data;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
	/// <summary>
	/// Summary description for Zoom.
	/// </summary>
	public static class Zoom
	{
		/// <summary>
		/// Returns the chosen agent code, or an empty string on cancel.
		/// </summary>
		public static string TbAgenti()
		{
			// Creare il profilo collezionando i campi da utilizzare
			ProfileGrid profile = new ProfileGrid("TbAgenti");
			// Nome campo, intestazione, pulsante di ricerca
			profile
				.AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("CodMag", "Magazzino")
				.AddField("Starec", "Stato rec.");
			// Search and sort both default to the description column.
			profile.DefaultSearchField = "Des";
			profile.SortField = "Des";
			// composizione della select da eseguire
			string select = "SELECT " + profile.GetFieldListForSqlSelect() +
				" FROM TbAgenti WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
			// richiama lo zoom e imposta il risultato
			frmZoom zoom = (frmZoom) Shared.fs.PushForm(typeof(frmZoom), profile, select);
			// Name under which the zoom dialog keys its saved layout.
			zoom.saveFunctionName = "TbAgenti";
			if (zoom.ShowDialog() == DialogResult.OK) {
				DataRow row = zoom.GetSelectedValue();
				// The zoom form is popped on both paths so the form stack stays balanced.
				Shared.fs.Pop();
				return Conversions.ToString(row, "Cod");
			}
			else {
				Shared.fs.Pop();
				return string.Empty;
			}
		}


		/// <summary>
		/// Returns the chosen warehouse code, or 0 on cancel, so 0 cannot be told apart from a real
		/// code 0.
		/// </summary>
		public static int TbMag()
		{
			// Creare il profilo collezionando i campi da utilizzare
			ProfileGrid profile = new ProfileGrid("TbMag");
			// Nome campo, intestazione, pulsante di ricerca
			profile
				.AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("Targa", "Targa", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
				.AddField("TVUltChius", "Data ult. chiusura")
				.AddField("Starec", "Stato rec.");
			profile.DefaultSearchField = "Des";
			profile.SortField = "Des";
			// composizione della select da eseguire
			string select = "SELECT " + profile.GetFieldListForSqlSelect() +
				" FROM TbMag WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
			// richiama lo zoom e imposta il risultato
			frmZoom zoom = (frmZoom) Shared.fs.PushForm(typeof(frmZoom), profile, select);
			zoom.saveFunctionName = "TbMag";
			if (zoom.ShowDialog() == DialogResult.OK) {
				DataRow row = zoom.GetSelectedValue();
				Shared.fs.Pop();
				return Conversions.ToInt(row, "Cod");
			}
			else {
				Shared.fs.Pop();
				return 0;
			}
		}
  	}
}
