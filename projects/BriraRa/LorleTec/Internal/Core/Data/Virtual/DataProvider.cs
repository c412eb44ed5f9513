using System.Collections.Generic;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Base dei provider di dati delle tabelle virtuali. Complete chiude il provider alle aggiunte.
    /// </summary>
    public abstract class DataProvider : IDataProvider
    {
        public abstract TableSchema Schema { get; }

        public abstract int RowCount { get; }

        public abstract void AddRow(Row row);

        public abstract IEnumerator<Row> CreateEnumerator(RowCollection rowColl);

        public abstract void Complete();

        public abstract bool Completed { get; }

        public abstract void Dispose();
    }
}
