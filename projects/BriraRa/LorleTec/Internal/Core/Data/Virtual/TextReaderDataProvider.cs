using System;
using System.IO;
using System.Text;

using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Core.Errors;

namespace LorleTec.Internal.Core.Data.Virtual
{

	/// <summary>
	/// Descrive un provider dati che legge la struttura e il contenuto delle tabelle da un file di 
	/// testo (informazioni sulla struttura della tabella) e da un file di dati.
	/// Per il file dati è disponibile un cursore forward-only, quindi non è possibile posizionarsi in mezzo 
	/// al file ma è possibile scorrere partendo dall'inizio fino alla fine.
	/// Questo è un ottimo provider per leggere tabelle da file.
	/// NB: il provider non cambia in alcun modo i parametri delle colonne della tabella, quindi se il file di dati
	/// ha caratteristiche diverse rispetto a quelle del file di schema (e.g. campi di lunghezza diversa) 
	/// probabilmente si avranno eccezioni.
	/// </summary>
	public class TextReaderDataProvider : DataProvider
	{

		private string path;
		private TableSchema schema;
		private int rowCount;
		private bool completed;

		/// <summary>
		/// Crea una nuova istanza del provider.
		/// </summary>
		/// <param name="path">path dove sono contenuti il file di schema (.scm) e i file da leggere (.dat)</param>
		public TextReaderDataProvider(string path)
		{
			this.path = path;
			rowCount = -1;
		}

		/// <summary>
		/// Schema della tabella
		/// </summary>
		public override TableSchema Schema
		{
			get
			{
				if (schema == null)
				{
					schema = ParseSchema();
				}
				return schema;
			}
		}

		/// <summary>
		/// Numero di righe contenute nella tabella
		/// </summary>
		public override int RowCount
		{
			get
			{
				TableSchema dummy = Schema; // prima di tutto si deve leggere lo schema
				return rowCount;
			}
		}

		/// <summary>
		/// Chiude il provider, così non sarà possibile aggiungere nuove righe
		/// </summary>
		public override void Complete()
		{
			completed = true;
		}

		/// <summary>
		/// Proprietà che indica se la tabella è stata chiusa
		/// </summary>
		public override bool Completed
		{
			get
			{
				return completed;
			}
		}

		/// <summary>
		/// Aggiunge una riga alla tabella.
		/// </summary>
		/// <param name="row">riga da aggiungere</param>
		/// <remarks>Il provider non supporta l'aggiunta di righe, quindi il metodo ritorna sempre una eccezione</remarks>
		public override void AddRow(Row row)
		{
			if (completed)
			{
				throw new InvalidOperationException("Impossibile chiamare AddRow una volta chiamato il metodo Completed");
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Crea l'enumeratore delle righe per la tabella.
		/// </summary>
		/// <param name="rowColl">oggetto a cui le righe appartengono</param>
		/// <returns>l'enumeratore</returns>
		public override System.Collections.Generic.IEnumerator<Row> CreateEnumerator(RowCollection rowColl)
		{
			if (File.Exists(path))
			{
				return new TextReaderEnumerator(rowColl, path);
			}
			else
			{
				return new System.Collections.Generic.List<Row>().GetEnumerator();
			}
		}
		#region IDisposable Members

		public override void Dispose()
		{
			Dispose(true);
		}

		#endregion

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (schema != null)
				{
					schema.Dispose();
				}
			}
		}

		/// <summary>
		/// Read the schema of the table from the file
		/// </summary>
		/// <returns>the schema of the table</returns>
		private TableSchema ParseSchema()
		{
			int row = 1, col = 0;
			string keyword, intValue;
			char foundTerminator;

			try {
				TableSchema parsedSchema = new TableSchema();
				using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (StreamReader reader = new StreamReader(fs))
					{
						while ((keyword = ReadKeyword(reader, ref row, ref col)) != null)
						{
							switch (keyword)
							{
								case "ver":
									parsedSchema.Version = ReadInteger(reader, ref row, ref col);
									continue;
								case "name":
									parsedSchema.Name = ReadToken(reader, ref row, ref col, '\"', true, out foundTerminator, new char[] { '\n', '\r' });
									continue;
								case "rows":
									intValue = ReadToken(reader, ref row, ref col, '\"', true, out foundTerminator, new char[] { '\n', '\r' });
									if (intValue == "n/a")
									{
										rowCount = -1;
									}
									else
									{
										rowCount = int.Parse(intValue);
									}
									continue;
								case "columns":
									System.Collections.Generic.IEnumerable<string> strColumns = ReadTokenList(reader, ref row, ref col);
									foreach (string colName in strColumns)
									{
										parsedSchema.Columns.Add(new Column(colName));
									}
									continue;
								case "key":
									ParseIndexDefinition(parsedSchema, parsedSchema.PrimaryKey, reader, ref row, ref col);
									continue;
								case "indexes":
									System.Collections.Generic.IEnumerable<string> strIndexes = ReadTokenList(reader, ref row, ref col);
									foreach (string indexName in strIndexes)
									{
										if (indexName != null)
										{
											parsedSchema.Indexes.Add(new Index() { Name = indexName });
										}
									}
									continue;
								default:
									Index idx = null;
									Column col1 = parsedSchema.Columns[keyword];
									if (col1 == null)
									{
										idx = parsedSchema.Indexes[keyword];

										if (idx == null)
										{
											throw new Exception(string.Format("parseschema: keyword, column name or index name '{0}' not valid", keyword));
										}
									}

									if (idx != null)
									{
										ParseIndexDefinition(parsedSchema, idx, reader, ref row, ref col);
									}
									else
									{
										ParseColumnDefinition(col1, reader, ref row, ref col);
									}
									break;
							}
						}
					}
				}
				return parsedSchema;
			}
			catch (Exception ex)
			{
				throw new ParseException(string.Format("Error parsing file {0} at {1},{2}: {3}", path, row, col, ex.Message), ex);
			}
		}

		private void ParseIndexDefinition(TableSchema parsedSchema, Index index, StreamReader reader, ref int row, ref int col)
		{
			int lastRow = row;
			char foundTerminator;
			IndexColumn lastIndexCol = null;
			while (lastRow == row)
			{
				string token = ReadToken(reader, ref row, ref col, '\"', true, out foundTerminator, new char[] { '=', ' ', '\n' });
				if (token == null)
				{
					return; // end of stream
				}
				switch (token)
				{
					case "column":
						token = ReadString(reader, ref row, ref col);
						Column column = parsedSchema.Columns[token];
						if (column == null)
						{
							throw new Exception(string.Format("ParseIndexDefinition: column '{0}' not valid for index '{1}'", token, index.Name));
						}
						lastIndexCol = new IndexColumn(column);
						index.Columns.Add(lastIndexCol);
						break;
					case "order":
						if (lastIndexCol == null)
						{
							throw new Exception(string.Format("ParseIndexDefinition: unexpected order found for index '{0}'", index.Name));
						}
						token = ReadString(reader, ref row, ref col);
						if (string.Compare(token, "asc", true) == 0)
						{
							lastIndexCol.Order = Order.Asc;
						}
						else if (string.Compare(token, "desc", true) == 0)
						{
							lastIndexCol.Order = Order.Desc;
						}
						else
						{
							throw new Exception(string.Format("ParseIndexDefinition: invalid order '{0}' for index '{1}'", token, index.Name));
						}
						break;
					default:
						throw new Exception(string.Format("ParseIndexDefinition: invalid token '{0}' for index '{1}'", token, index.Name));
				}
			}
		}

		private void ParseColumnDefinition(Column column, StreamReader reader, ref int row, ref int col)
		{
			int lastRow = row;
			while (lastRow == row)
			{
				char foundTerminator;
				string token = ReadToken(reader, ref row, ref col, '\"', true, out foundTerminator, new char[] { '=', ' ', '\n' });
				switch (token)
				{
					case "type":
						SkipSpaces(reader, ref row, ref col);
						token = ReadString(reader, ref row, ref col);
						column.StorageType = StorageTypeFactory.FromTypeId(token);
						break;
					case "nullable":
						SkipSpaces(reader, ref row, ref col);
						token = ReadString(reader, ref row, ref col);
						if ((string.Compare(token, "true", true) == 0) || (token == "1"))
						{
							column.Nullable = true;
						}
						else if ((string.Compare(token, "false", true) == 0) || (token == "0"))
						{
							column.Nullable = false;
						}
						else
						{
							throw new Exception(string.Format("Invalid token '{0}', expected true, false, 1, 0", token));
						}
						break;
					case "length":
						SkipSpaces(reader, ref row, ref col);
						column.Length = ReadInteger(reader, ref row, ref col);
						break;
					case "scale":
						SkipSpaces(reader, ref row, ref col);
						column.Scale = ReadInteger(reader, ref row, ref col);
						break;
					case "default":
						SkipSpaces(reader, ref row, ref col);
						column.Default = ReadString(reader, ref row, ref col);
						break;
					default:
						throw new Exception(string.Format("invalid token {0}", token));
				}
			}
		}

		private System.Collections.Generic.IEnumerable<string> ReadTokenList(StreamReader reader, ref int row, ref int col)
		{
			System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
			char foundTerminator = '\0';
			while (foundTerminator != '\n')
			{
				lst.Add(ReadToken(reader, ref row, ref col, '\"', true, out foundTerminator, new char[] { ',', '\n' }));
			}
			return lst;
		}

		private void ExpectChar(StreamReader reader, ref int row, ref int col, char expectedChar)
		{
			char foundChar = (char)Read(reader, ref row, ref col);
			if (foundChar != expectedChar)
			{
				throw new Exception(string.Format("unexpected char {0}", foundChar));
			}
		}

		private void SkipSpaces(StreamReader reader, ref int row, ref int col)
		{
			bool terminator = false;
			while (!terminator)
			{
				int peek = reader.Peek();
				if (peek == -1) throw new EndOfStreamException("SkipSpaces: unexpected end of stream while reading");
				if (char.IsWhiteSpace((char)peek))
				{
					Read(reader, ref row, ref col);
				}
				else
				{
					terminator = true;
				}
			}
		}

		private void SkipLine(StreamReader reader, ref int row, ref int col)
		{
			bool terminator = false;
			while (!terminator)
			{
				int read = Read(reader, ref row, ref col);
				if (read == -1) throw new EndOfStreamException("readtoken: unexpected end of stream while reading");
				if (read == '\n')
				{
					terminator = true;
				}
			}
		}

		private string ReadKeyword(StreamReader reader, ref int row, ref int col)
		{
			char foundTerminator;
			if (reader.Peek() == -1)
			{
				return null; // fine del file
			}
			return ReadToken(reader, ref row, ref col, '\"', false, out foundTerminator, new char[] { ':', '\n' });
		}

		private string ReadString(StreamReader reader, ref int row, ref int col)
		{
			SkipSpaces(reader, ref row, ref col);
			char foundTerminator;
			return ReadToken(reader, ref row, ref col, '\"', false, out foundTerminator, new char[] { ',', ' ', '\n' });
		}

		private string ReadToken(StreamReader reader, ref int row, ref int col, char stringDelimiter, bool skipSpaces, out char foundTerminator, params char[] terminations)
		{
			StringBuilder sb = new StringBuilder();
			bool terminator = false;
			bool inString = false;
			int totRead = 0;
			foundTerminator = '\0';
			while (!terminator)
			{
				int read = Read(reader, ref row, ref col, !inString); // se non siamo in una stringa normalizzo i \r o \r\n in \n
				if (read == -1) throw new EndOfStreamException("readtoken: unexpected end of stream while reading");
				char ch = (char)read;
				if ((stringDelimiter != '\0') && (ch == stringDelimiter))
				{ // delimitatore di stringa
					if (!inString)
					{
						inString = true;
					}
					else
					{
						int nch = reader.Peek(); // vedo se guardando al prossimo char è un escape

						if ((nch == -1) || (stringDelimiter != (char)nch))
						{ // fine stringa
							inString = false;
						}
						else
						{
							sb.Append(stringDelimiter);
						}
					}
					totRead++;
				}
				else if (!inString && IsTermination(ch, terminations))
				{ // terminatore
					foundTerminator = ch;
					terminator = true;
				}
				else if (inString || char.IsLetterOrDigit(ch) || (ch == '_') || (ch == '-') || (ch == '/')) // valid character
				{
					sb.Append(ch);
					totRead++;
				}
				else
				{ // invalid character
					totRead++;
					if (skipSpaces)
					{
						if (!char.IsWhiteSpace(ch))
						{
							throw new Exception("readtoken: invalid char");
						}
					}
					else
					{
						throw new Exception("readtoken: invalid char");
					}
				}
			}
			if (totRead == 0)
			{
				return null;
			}
			return sb.ToString();
		}

		private int Read(StreamReader reader, ref int row, ref int col)
		{
			return Read(reader, ref row, ref col, true);
		}

		private int Read(StreamReader reader, ref int row, ref int col, bool normalizeNewLines)
		{
			int ret = reader.Read();
			if (ret != -1 && normalizeNewLines)
			{
				// win e unix newlines: risolve problemi di manage studio che non
				// accetta le date in formato iso scritte con unix newlines
				if (ret == '\r')
				{
					ret = reader.Peek();
					if (ret == '\n')
					{ // CRLF
						ret = reader.Read();
					}
					else
					{ // CR
						ret = '\n';
					}
				}
			}
			if (ret == '\n')
			{
				row++;
				col = 0;
			}
			else
			{
				col++;
			}
			return ret;
		}

		private bool IsTermination(char ch, char[] terminations)
		{
			foreach (char term in terminations)
			{
				if (ch == term) return true;
			}
			return false;
		}

		private int ReadInteger(StreamReader reader, ref int row, ref int col)
		{
			StringBuilder sb = new StringBuilder();
			bool terminator = false;
			while (!terminator)
			{
				int read = Read(reader, ref row, ref col);
				if (read == -1) throw new EndOfStreamException("readinteger: unexpected end of stream while reading");
				char ch = (char)read;
				if (char.IsDigit(ch))
				{
					sb.Append(ch);
				}
				else if ((ch == '\n') || (ch == ' '))
				{
					terminator = true;
				}
				else
				{
					throw new Exception("readinteger: invalid char");
				}
			}
			return int.Parse(sb.ToString());
		}

	}
}
