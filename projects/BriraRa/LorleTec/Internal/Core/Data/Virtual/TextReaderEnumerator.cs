using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Internal.Core.Data.Virtual
{
  /// <summary>
  /// Testo fortemente ispirato all'istruzione TextFieldParser ma 
  /// necessita di alcune specializzazioni visto che non tutte le caratteristiche messe a 
  /// disposizione dal parser del VB.NET sono da noi supportate.
  /// </summary>
  internal class TextReaderEnumerator : IEnumerator<Row>
  {
    private StreamReader reader;
    private int rowCount;
    private Row currentRow;
    private RowCollection rowCollection;
    private long dataPosition;
    private bool disposed;

    /// <summary>
    /// The file is opened with FileShare.Read so other readers can open it while rows are
    /// enumerated.
    /// </summary>
    public TextReaderEnumerator(RowCollection rowCollection, string path)
    {
      if (!File.Exists(path))
        throw new FileNotFoundException(string.Format("File non trovato: {0}", path));

      var reader = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
      Initialize(rowCollection, reader);
    }

    public TextReaderEnumerator(RowCollection rowCollection, StreamReader reader)
    {
      Initialize(rowCollection, reader);
    }

    /// <summary>
    /// The descriptor header ends at the first empty line; the stream position before it is kept so
    /// Reset can return there and skip the header again.
    /// </summary>
    private void Initialize(RowCollection rowCollection, StreamReader reader)
    {
      this.reader = reader;
      this.rowCollection = rowCollection;

      // Position at the start of the descriptor, used by Reset to skip it again.
      this.dataPosition = this.reader.BaseStream.Position;

      // Fast foward per il descrittore
      string line;
      while ((line = this.reader.ReadLine()) != null && line != "")
        ;
    }

    /// <summary>
    /// A row is built and parsed even when the end of file is reached and false is returned, so
    /// Current then holds a row made from an empty record.
    /// </summary>
    public bool MoveNext()
    {
      if (this.disposed)
        throw new ObjectDisposedException(typeof(TextReaderEnumerator).Name);

      string record;
      var result = ReadRecord(this.reader, out record);
      if (result) this.rowCount++;

      currentRow = this.rowCollection.New();
      currentRow.SourceObject = record;

      int columnPosition = 0;
      int i = 0;
      foreach (var column in currentRow.Table.Columns)
      {
        string value;
        // The returned count includes the comma, so the next column starts just after it; a value
        // running to the end of the record returns 0 and moves the position to the end.
        int read = ReadColumnValue(record, out value, columnPosition);
        columnPosition = read == 0 ? record.Length : columnPosition + read;
        if (value == null)
          currentRow.Values[i] = null;
        else
          currentRow.Values[i] = column.StorageType.Parse(value);

        i++;
      }

      return result;
    }

    /// <summary>
    /// Returns null for an empty unquoted field and an empty string for "", so the two can be told
    /// apart; a doubled quote inside quotes gives one quote.
    /// </summary>
    private static int ReadColumnValue(string data, out string value, int startIndex)
    {
      bool isQuoted = false; // It must not escape CrLf
      StringBuilder buffer = new StringBuilder();
      int result = 0;
      bool isStarted = false;
      int count = data.Length;
      for (int i = startIndex; i < count; i++)
      {
        char c = data[i];
        if (isQuoted && c == '"')
        {
          char lookAhead = data.Length > i + 1 ? data[i + 1] : '\0';
          if (lookAhead == '\"')
          {
            buffer.Append(c);
            i++;
          }
          else
          {
            isQuoted = false;
          }
        }
        else if (!isQuoted && c == '"')
        {
          isQuoted = true;
          isStarted = true;
        }
        else
        {
          if (!isQuoted && (c == ',' || c == '\n'))
          {
            i++;
            result = i - startIndex;
            break;
          }
          else if (!isQuoted && c != '\r')
          {
            buffer.Append(c);
          }
          else
          {
            buffer.Append(c);
          }
        }
      }

      value = buffer.Length == 0 && !isStarted ? null : buffer.ToString();
      return result;
    }

    #region IEnumerator members

    public void Reset()
    {
      if (this.disposed)
        throw new ObjectDisposedException(typeof(TextReaderEnumerator).Name);

      this.rowCount = 0;
      // The underlying stream is moved, buffered characters are discarded and the header is skipped again.
      this.reader.BaseStream.Seek(this.dataPosition, SeekOrigin.Begin);
      this.reader.BaseStream.Position = this.dataPosition;
      this.reader.DiscardBufferedData();
      string line;
      while ((line = this.reader.ReadLine()) != null && line != "")
        ;
      this.currentRow = null;
    }

    public Row Current
    {
      get
      {
        if (this.disposed)
          throw new ObjectDisposedException(typeof(TextReaderEnumerator).Name);

        return this.currentRow;
      }
    }

    object IEnumerator.Current 
    {
      get { return this.Current; }
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose(true);
    }

    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.currentRow = null;

        this.reader.Close();
      }

      this.disposed = true;
    }

    #endregion

    /// <summary>
    /// Lettura del record
    /// </summary>
    /// <returns><b>False</b> a fine file, se non ha letto nulla</returns>
    private static bool ReadRecord(StreamReader reader, out string record)
    {
      bool done = false;
      bool inQuotes = false;
      StringBuilder buffer = new StringBuilder();
      bool isEof = false;

      while (!done)
      {
        int data = reader.Read();
        if (data == -1)
        {
          isEof = true;
          done = true;
        }
        else
        {
          if (data == '\r')
          {
            data = reader.Peek();
            if (data == '\n')
              data = reader.Read();
            else
              data = '\n';

          }

          char c = (char)data;
          if (!inQuotes && c == '\n')
          {
            done = true;
          }
          else
          {
            buffer.Append(c);

            if (c == '"')
              inQuotes = !inQuotes;
          }
        }
      }

      record = buffer.ToString();
      // False only when end of file is reached with nothing read, so a last line without a trailing
      // newline still returns true.
      return !isEof || buffer.Length > 0;
    }
  }
}
