using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using LorleTec.Core;

namespace LorleTec.Reports
{
	/// <summary>
	/// Implementazione di IStorage su DataSet
	/// </summary>
	public class DataSetStorage : IStorage
	{
		DataSet ds;
		DataTable dt;
		DataRow dr;
		int idx;
		private int pageNumber = 1;
		private bool isLastPage = false;
		Dictionary<string, object> variabiles;
		string rowsTableName;

		public DataSetStorage(DataSet ds, string rowsTableName)
		{
			this.ds = ds;
			this.rowsTableName = rowsTableName;
			this.dt = ds.Tables[rowsTableName];
			this.variabiles = new Dictionary<string, object>();
			Reset(true);
		}

		#region IStorage Members

		public IDictionary<string, object> Variabiles
		{
			get { return variabiles; }
		}

		public void Reset(bool firstInitialization)
		{
			// Setting idx to 0 before NextRecord loads row 0 into dr. On an empty table dr keeps
			// its previous value, which is null on the first call.
			idx = 0;
			pageNumber = 1;
			isLastPage = false;
			NextRecord();
			if (variabiles.Values.Count == 0)
				return; // Nessuna Variabile

			// Always variables return to their default on every Reset. OnStartPrinting
			// variables return to it only on the first initialization.
			foreach (ReportVariabile rv in variabiles.Values)
			{
				if (rv.InitializationType == ReportVariabile.InitializationTypes.Always ||
					(firstInitialization && rv.InitializationType == ReportVariabile.InitializationTypes.OnStartPrinting))
				{
					rv.Value = rv.DefaultValue;
				}
			}
			return;
		}

		public int PageNumber { get { return pageNumber; } set { pageNumber = value; } }

		public bool IsFirstPage { get { return pageNumber == 1; } }

		public bool IsOtherPage
		{
			get
			{
				if (pageNumber > 1 && !isLastPage)
					return true;
				return false;
			}
		}

		public bool IsLastPage
		{
			get { return isLastPage; }
			set { isLastPage = value; }
		}

		#region Statements

		public DataRow DataRow { get { return dr; } }

		/// <summary>
		/// Acquisisce il prossimo record
		/// </summary>
		/// <returns>
		/// true = Presenza di record
		/// false = Nessun record valido
		/// </returns>
		public bool NextRecord()
		{
			// Past the end idx keeps growing, so CurrentRecordIndex (idx - 1) keeps moving past
			// the last row on each further call.
			if (idx >= dt.Rows.Count)
			{	// Tutti i records sono stati esaminati
				// to incrementa " idx " in modo da riportarlo sempre all'ultima posizione
				// + 1 rispetto a " Rows.Count " in caso di un ulteriare chiamata di " NextRecord "
				// in modo che il report di NextRecord -> ( idx) - 1 == (idx) da esito corretto ! !
				idx++;
				return false;
			}
			dr = dt.Rows[idx];
			idx++;
			return true;
		}
		public bool PrevRecord()
		{
			// idx 1 means row 0 is current, so there is no earlier row to go back to.
			if (idx <= 1)
			{
				return false;
			}
			// After NextRecord has failed, one step back is the last row however often it failed.
			idx = Math.Min(idx, dt.Rows.Count + 1) - 1;
			dr = dt.Rows[CurrentRecordIndex];
			return true;
		}

		public bool HasMoreRecords
		{
			get
			{
				// This stays true while the last row is current (idx == Count). It turns false
				// only after a NextRecord call has failed.
				if (idx <= dt.Rows.Count)
					return true;
				else
					return false;
			}
		}
		public int RecordCount { get { return dt.Rows.Count; } }
		/// <summary>
		/// idx always points one past the row held in dr.
		/// </summary>
		public int CurrentRecordIndex { get { return idx - 1; } }
		#endregion

		#region Fields

		/// <summary>
		/// Nulls become type defaults here. A missing row on a string column gives an empty string.
		/// </summary>
		public string RetrieveFieldAsString(string fieldname, string format)
		{
			object field = RetrieveField(fieldname, format, true);
			return field.ToString();
		}

		public object RetrieveField(string fieldname, bool convertNullToDefault)
		{
			return RetrieveField(fieldname, null, convertNullToDefault);
		}

		/// <summary>
		/// The name is either Field or Table.Field, and any parts after the second are ignored.
		/// Naming the main table by its own name, in any case, reads the current row. Any other
		/// table is read from its first row only. If that table is empty, dx stays null and each
		/// type branch returns its default or null.
		/// </summary>
		object RetrieveField(string fieldname, string format, bool convertNullToDefault)
		{
			DataTable dtx = null;		// Scelta della tabella in in caso sia sep.
			DataRow dx = null;			// Scelta della datarow della dtx selezionata.

			// Trattasi di campo con referneza esplicita?
			string[] testFieldName = fieldname.Split('.');

			#region Determinazione del DataRow in se 'dx' e DataTable in se 'dtx'
			try
			{
				if (testFieldName.Length == 1)
				{	// Campo senza riferimento esplicito
					fieldname = testFieldName[0];
					dtx = dt;	// Come default risulta essere la dt attiva.
					dx = dr;    // Come default risulta essere la dr attiva.
				}
				else
				{	// Se il nome campo risulta composto si cerca di individuare la tabella
					fieldname = testFieldName[1];

					// Diamo per scontato che il riferimento passato abbia il seguente ordine : Tabella.Campo
					string refTableName = testFieldName[0];

					// Controlliamo se non si vnga fatto riferimento alla tabella padre o alla tabella attiva
					// In tal caso reimpostiamo dtx sulla tabella attiva e 'dx' al datarow attivo.
					if (String.Compare(refTableName, this.rowsTableName, true) == 0)
					{
						dtx = dt;
						dx = dr;
					}
					else
					{
						// In tutti gli altri casi, il riferimento fatto fara riferimento ad una tabella esplicita.
						// quindi si cerca di individuare la tabella a cui ci si vuole riferire esplicitamente.
						try
						{
							dtx = ds.Tables[testFieldName[0]];
						}
						catch (Exception ex)
						{	// La tabella non e' esistente.
							throw new Exception(
								String.Format("Tabella inesistente '{0}.{1}'",
								testFieldName[0], fieldname), ex);
						}

						if (dtx == null)
							throw new Exception(
								String.Format("Tabella inesistente '{0}.{1}'",
								testFieldName[0], fieldname));

						if (dtx.Rows.Count > 0)
						{
							// Reset dr per selezionare il primo datarow della tabella specifica.
							dx = dtx.Rows[0];
						}
					}
				}
			}
			catch (Exception)
			{	// Se capita qualche errore
				throw;		// relanciamo l'errore.
			}
			#endregion

			// Without a dot, testFieldName[0] equals fieldname, so the message shows the main
			// table name in angle brackets.
			if (dtx.Columns.IndexOf(fieldname) == -1)
				throw new Exception(
					String.Format("DataField inesistente '{0}.{1}'",
					testFieldName[0] == fieldname ? String.Format("<{0}>", dt.TableName) : testFieldName[0],
					fieldname));

			object campo = dx != null ? dx[fieldname] : null;
			if (!convertNullToDefault)
				if (campo == DBNull.Value || campo == null)
					return null;
			// Nested tables are returned as they are, with no format applied, for use by
			// GetSubReportStorage.
			if (dtx.Columns[fieldname].DataType == typeof(DataTable))
			{ // Ritorna il sub data table associato
				return dx[fieldname];
			}
			#region Secondo il tipo ritorna il risultato corretto

			if (dtx.Columns[fieldname].DataType == typeof(string))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return "";
					else
						return null;
				}
				string tmp = (dx[fieldname] ?? "").ToString();
				// Strings holding two slashes or two dashes are treated as dates and reformatted.
				// If the parse fails, the text is returned unchanged.
				if (format != null &&
					(tmp.Count(c => c == '/') >= 2 || tmp.Count(c => c == '-') >= 2))
				{
					DateTime d;
					bool ok;
					try
					{
						d = DateTime.Parse(tmp);
						ok = true;
					}
					catch
					{
						d = DateTime.MinValue;
						ok = false;
					}
					if (ok)
						tmp = d.ToString(format);
				}

				return tmp;
			}
			else if (dtx.Columns[fieldname].DataType == typeof(byte))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return (byte)0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToByte(dx, fieldname);
				else
					return Conversions.ToByte(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(double))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return 0.0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToDouble(dx, fieldname);
				else
					return Conversions.ToDouble(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(short))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return (short)0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToShort(dx, fieldname);
				else
					return Conversions.ToShort(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(int))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return 0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToInt(dx, fieldname);
				else
					return Conversions.ToInt(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(long))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return (long)0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToLong(dx, fieldname);
				else
					return Conversions.ToLong(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(float))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return (float)0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToFloat(dx, fieldname);
				else
					return Conversions.ToFloat(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(decimal))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return (decimal)0;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToDecimal(dx, fieldname);
				else
					return Conversions.ToDecimal(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(DateTime))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return DateTime.MinValue;
					else
						return null;
				}
				if (format == null)
					return Conversions.ToDate(dx, fieldname);
				else
					return Conversions.ToDate(dx, fieldname).ToString(format);
			}
			else if (dtx.Columns[fieldname].DataType == typeof(bool))
			{
				if (dx == null)
				{
					if (convertNullToDefault)
						return false;
					else
						return null;
				}
				// The format string only switches the result to text. Its content is not used, so
				// the result is always the bool's ToString.
				if (format == null)
					return Conversions.ToBool(dx, fieldname);
				else
					return Conversions.ToBool(dx, fieldname).ToString();
			}
			else if (dtx.Columns[fieldname].DataType == typeof(byte[]))
			{
				// Binary columns never get a default. DBNull and a missing row both give null,
				// whatever convertNullToDefault says.
				if (dx == null)
					return null;
				object ret = dx[fieldname];
				if (ret == DBNull.Value)
					ret = null;
				else
					ret = (byte[])ret;
				return ret;
			}
			#endregion
			else
			{
				// Any column type not listed above makes the lookup fail rather than return a
				// value.
				throw new Exception(
					String.Format("DataField \"{0}\" tipo {1} non codificato", fieldname, dtx.Columns[fieldname].DataType.ToString()));
			}
		}
		/// <summary>
		/// Returns null when the field is null or holds no DataTable. Otherwise the nested table
		/// becomes the main rows table of a new storage, named after the field.
		/// </summary>
		public IStorage GetSubReportStorage(string fieldName)
		{
			DataTable tabella = RetrieveField(fieldName, false) as DataTable;
			IStorage storage = null;
			if (tabella != null)
			{
				DataSet ds = new DataSet(fieldName);
				ds.Tables.Add(tabella);
				storage = new DataSetStorage(ds, tabella.TableName);
			}
			return storage;
		}

		#endregion

		#endregion
	}
}
