/*
 * Writes a table as plain text in two parts. The first is a header block with the version, the
 * quoted table name, a fixed-width rows field, column definitions, the primary key and the
 * indexes. A blank line and one comma-separated line per row follow. The public Serialize
 * overloads call SerializeSchema first, then a SerializaData overload that walks rows from an
 * in-memory table or from an IDataReader and formats each value through the per-type Serialize
 * helper. The row count is known only after the data pass, so the header holds a ten-character
 * placeholder that UpdateSchemaRowCount can overwrite in place on a seekable stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Core;

namespace LorleTec.Internal.Core.Data.Serializer
{  

    public class TextFileSerializer
    {
        /// <summary>
        /// Returns the number of data lines written. SerializeSchema already ends its output with a
        /// newline, so the extra one leaves an empty line between header and rows.
        /// </summary>
        public static int Serialize(TableSchema schema, System.Data.IDataReader reader, System.IO.StreamWriter writer)
        {
            SerializeSchema(writer, schema);
            writer.Write("\n");

            return SerializaData(writer, schema, reader);
        }

        /// <summary>
        /// Same layout as the reader overload, but values come from the table's rows; here too the
        /// rows field keeps its placeholder.
        /// </summary>
        public static int Serialize(LorleTec.Internal.Core.Data.Virtual.DataTable table, System.IO.StreamWriter writer)
        {
            SerializeSchema(writer, table.Schema);
            writer.Write("\n");
            
            return SerializaData(writer, table.Schema, table.Rows);
        }
        internal static void UpdateSchemaRowCount(System.IO.StreamWriter writer, TableSchema schema, int rowCount)
        {
            // The rows field is overwritten after the data pass, so the writer must be able to
            // seek back to the start of the stream.
            if(writer.BaseStream.CanSeek)
            {
                // The offset is the character length of the first two header lines plus rows:,
                // matching SerializeSchema; for a table named Orders it is 6 + 14 + 5 = 25.
                int pos = string.Format("ver:1\nname:\"{0}\"\nrows:", schema.Name).Length;
                writer.BaseStream.Seek(pos, System.IO.SeekOrigin.Begin);
                // Padding to ten characters covers the whole placeholder, so 42 is written as 42
                // plus eight spaces and no trace of n/a remains.
                writer.Write(rowCount.ToString().PadRight(10));

            }
            else
                throw new Exception("Unsupported stream type, stream must be Seekable");
        }

        internal static void SerializeSchema(StreamWriter writer, TableSchema schema,params string[] filterColumns)
        {
            writer.Write("ver:1\n");
            writer.Write(string.Format("name:\"{0}\"\n", schema.Name));
            // The placeholder n/a plus seven spaces is ten characters wide, the width
            // UpdateSchemaRowCount writes.
            writer.Write("rows:n/a       \n");

            // column definition
            string columns = "";
            string colDef = "";
            IEnumerable<Column> filteredColumns = schema.Columns;
            // An empty params array keeps every column. Filtering narrows only the columns
            // section; the key and indexes sections below still list all their columns.
            if (filterColumns.Length > 0)
            {
                filteredColumns = FilterColumns(filteredColumns, filterColumns);
            }
            foreach (Column col in filteredColumns)
            {
                columns += String.Format("\"{0}\",", col.Name);
                colDef += Serialize(col) + "\n";
            }

            // Produces a line such as columns:"Id","Name" followed by one definition line per
            // column. TrimEnd drops the trailing comma; with no columns the line is just columns:.
            writer.Write(string.Format("columns:{0}\n", columns.TrimEnd(',')) + colDef);

            // key
            columns = "";
            // Each key column becomes column="Name" on a single comma-separated key line; a key
            // with no columns yields key: alone.
            foreach (IndexColumn idxCol in schema.PrimaryKey.Columns)
            {
                columns += String.Format("column=\"{0}\",", idxCol.Column.Name);
            }
            writer.Write(string.Format("key:{0}\n", columns.TrimEnd(',')));

            // indexes
            columns = "";
            colDef = "";
            // The indexes line lists the quoted index names, then each index gets its own line of
            // column entries.
            foreach (Index idx in schema.Indexes)
            {
                columns += String.Format("\"{0}\",", idx.Name);
                colDef += Serialize(idx) + "\n";
            }
            writer.Write(string.Format("indexes:{0}\n", columns.TrimEnd(',')) + colDef);
        }

        /// <summary>
        /// Matches names case-insensitively and keeps schema order, not filter order. A name listed
        /// twice in the filter adds its column twice; filter names that match no column are
        /// ignored.
        /// </summary>
        private static List<Column> FilterColumns(IEnumerable<Column> columns, string[] filterColumns)
        {
            List<Column> ret = new List<Column>();

            foreach(Column col in columns)
            {
                foreach(string compareColumnName in filterColumns)
                {
                    if(String.Compare(compareColumnName, col.Name,true)==0)
                    {
                        ret.Add(col);
                    }
                }
            }
            return ret;

        }

        /// <summary>
        /// Builds one row line from the given columns only. The comma test counts against the
        /// kept columns, so no comma follows the last value.
        /// </summary>
        internal static string SerializaData(TableSchema schema, Row row, params string[] filterColumns)
        {
            StringBuilder buff = new StringBuilder();

            int i = 0;
            int count = schema.Columns.Count;
            IEnumerable<Column> filteredColumns = schema.Columns;
            if (filterColumns.Length > 0)
            {
                List<Column> kept = FilterColumns(filteredColumns, filterColumns);
                filteredColumns = kept;
                count = kept.Count;
            }
            foreach (Column col in filteredColumns)
            {
                Serialize(col, row[col], ref buff);
                
                i++;

                if (i < count)
                    buff.Append(',');

            }

            // Returns the line without a trailing newline, unlike the stream overloads.
            return buff.ToString();

        }

        /// <summary>
        /// Writes each row's values in schema column order, with a comma after every value but the
        /// last and a newline after each row. An empty sequence writes nothing and returns 0.
        /// </summary>
        private static int SerializaData(StreamWriter writer, TableSchema schema, IEnumerable<Row> rows)
        {
            StringBuilder buff = new StringBuilder();

            int rowCount = 0;
            
            foreach (Row row in rows)
            {
                int i = 0;
                rowCount++;
                foreach (Column col in schema.Columns)
                {
                    Serialize(col, row[col], ref buff);
                                 

                    i++;

                    if (i < schema.Columns.Count)
                        buff.Append(',');

                }

                writer.Write(buff.ToString());
                writer.Write("\n");
                // Clearing the length reuses one buffer; without it each line would also repeat
                // every earlier row.
                buff.Length=0;
             }

            return rowCount;

        }
        
        /// <summary>
        /// Ordinals are resolved by name once before reading, so the reader's column order may
        /// differ from the schema. Reader columns absent from the schema are ignored.
        /// </summary>
        private static int SerializaData(StreamWriter writer, TableSchema schema, IDataReader reader)
        {
            int[] ordinals = new int[schema.Columns.Count];
            int rowCount = 0;
            int i = 0;
            foreach(Column col in schema.Columns)
            {
                ordinals[i] =reader.GetOrdinal(col.Name) ;
                i++;
            }
           

            StringBuilder buff = new StringBuilder();
            // Reads until the reader is exhausted; the returned count is the number of rows read.
            while (reader.Read())
            {
                i = 0;
                rowCount++;
                foreach (Column col in schema.Columns)
                {
                    Serialize(col, reader.GetValue(ordinals[i]), ref buff);
                    i++;

                    if (i < schema.Columns.Count)
                        buff.Append(',');

                }

                writer.Write(buff.ToString());
                writer.Write("\n");
                buff.Length=0;
            }

            return rowCount;
        }

        private static void Serialize(Column col, object value, ref StringBuilder buffer)
        {
            // Null and DBNull append nothing, so a missing value shows as an empty field, e.g.
            // 1,,"x".
            if (value != null && value != DBNull.Value)
            {
                try
                {
                    if (col.StorageType == StorageType.String     ||
                        col.StorageType == StorageType.AnsiString ||
                        col.StorageType == StorageType.Char       ||
                        col.StorageType == StorageType.AnsiChar   ||
                        col.StorageType == StorageType.LongText   ||
                        col.StorageType == StorageType.AnsiLongText)
                    {
                        buffer.Append('\"');
                        // Text is quoted and inner quotes are doubled, so ab"c is written as
                        // "ab""c". The cast means a non-string value in a text column throws.
                        buffer.Append(((string)value).Replace("\"", "\"\""));
                        
                        buffer.Append('\"');
                    }
                    else if (col.StorageType == StorageType.Double)
                    {
                        // The invariant culture keeps a period as the decimal separator, so 1.5 is
                        // never written as 1,5.
                        buffer.Append(Convert.ToDouble(value).ToString(NumberFormatInfo.InvariantInfo));
                    }
                    else if (col.StorageType == StorageType.Single)
                    {
                        buffer.Append(Convert.ToSingle(value).ToString(NumberFormatInfo.InvariantInfo));
                    }
                    else if (col.StorageType == StorageType.Decimal)
                    {
                        buffer.Append(Convert.ToDecimal(value).ToString(NumberFormatInfo.InvariantInfo));
                    }
                    else if (col.StorageType == StorageType.DateTime)
                    {
                        // Month comes first and the clock is 24-hour. The F specifiers drop
                        // trailing zero digits of the fraction, so 0.25 seconds ends in .25.
                        buffer.Append(Convert.ToDateTime(value).ToString("MM/dd/yyyy HH:mm:ss.FFFFFFF", DateTimeFormatInfo.InvariantInfo));
                    }
                    else if (col.StorageType == StorageType.Guid)
                    {
                        // Accepts 16 raw bytes, a Guid or a parseable string, and writes the
                        // GUID's byte array as hyphen-separated hex pairs. Any other value type
                        // fails at the string cast.
                        if(value.GetType() == typeof(Byte[]))
                            buffer.Append(BitConverter.ToString(new Guid((byte[])value).ToByteArray()));
                        else if(value.GetType() == typeof(Guid))
                            buffer.Append(BitConverter.ToString(((Guid)value).ToByteArray()));
                        else
                            buffer.Append(BitConverter.ToString(new Guid((string)value).ToByteArray()));

                    }
                    else if (col.StorageType == StorageType.Binary)
                    {
                        buffer.Append(Conversions.EncodeData((byte[])value));
                    }
                    else
                    {
                        // Other types use the value's ToString, so integers appear as digits and
                        // booleans as True or False.
                        buffer.Append(value);
                    }

                }
                catch(Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds entries like column="A",column="B" order=desc. Ascending columns carry no order
        /// attribute, so its absence means ascending.
        /// </summary>
        private static string Serialize(Index index)
        {
            string ret = "";
            foreach (IndexColumn col in index.Columns)
            {
                ret += String.Format("column=\"{0}\"", col.Column.Name);
                if (col.Order == Order.Desc)
                    ret += " order=desc";

                ret +=",";
            }

            return ret.TrimEnd(',');
        }

        /// <summary>
        /// Yields a line of the quoted name, a colon and type= with the type id. Nullable, length
        /// and scale are added only when true or nonzero, so a missing attribute means false or
        /// zero.
        /// </summary>
        private static string Serialize(Column col)
        {
            string ret = "";
            ret += String.Format("\"{0}\":", col.Name);
            ret += String.Format("type={0} ", col.StorageType.ToTypeId());
            if (col.Nullable)
                ret += String.Format("nullable={0} ", col.Nullable ? "true" : "false");
            if (col.Length != 0)
                ret += String.Format("length={0} ", col.Length);
            if (col.Scale != 0)
                ret += String.Format("scale={0} ", col.Scale);

            return ret.TrimEnd(' ');
        }
    }
}
