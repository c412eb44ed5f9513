/*
 * Holds what reconciling one row needs: the select, the columns, the row, a guid for the where
 * clause, and the previous and current record versions. RowColumnIndexes maps each column, by its
 * name without table, to an index in the row table's schema. That mapping is computed on first
 * read and cached until Columns is set to a different array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.Common
{
    public class ReconcileRowContext
    {
        public DataSelect DataSelect { get; set; }

        private DataColumn[] columns;

        public DataColumn[] Columns
        {
            get { return columns; }
            set
            {
                if (columns != value)
                {
                    columns = value;
                    // Clearing the cache makes the next read of RowColumnIndexes recompute it.
                    // Assigning the same array reference keeps the old indexes, even if its
                    // elements were changed in place.
                    rowColumnIndexes = null;
                }
            }
        }

        public Row Row { get; set; }

        public Guid WhereGuid { get; set; }

        public long? PrecVerRec { get; set; }

        public long? VerRec { get; set; }

        private int[] rowColumnIndexes;

        public int[] RowColumnIndexes
        {
            get
            {
                if (rowColumnIndexes == null)
                {
                    UpdateColumnsIndexes();
                }

                return rowColumnIndexes;
            }
        }

        public ReconcileRowContext()
            : base()
        {
        }

        public ReconcileRowContext(DataSelect dataSelect,
                                    IEnumerable<DataColumn> columns,
                                    Row row,
                                    Guid whereGuid,
                                    long? precVerRec,
                                    long? verRec)
            : this()
        {
            this.DataSelect = dataSelect;
            this.Columns = columns.ToArray();
            this.Row = row;
            this.WhereGuid = whereGuid;
            this.PrecVerRec = precVerRec;
            this.VerRec = verRec;
        }

        private void UpdateColumnsIndexes()
        {
            // Columns and Row must both be set before the first read, or this throws a
            // NullReferenceException. Entry i holds the schema index for Columns[i], so the order
            // follows Columns. Replacing Row alone does not clear the cache.
            rowColumnIndexes = new int[columns.Length];

            int index = 0;
            foreach (var column in this.columns)
            {
                rowColumnIndexes[index] = this.Row.Table.Schema.Columns.GetColumnIndex(column.NameWithoutTable);
                index++;
            }
        }
    }
}
