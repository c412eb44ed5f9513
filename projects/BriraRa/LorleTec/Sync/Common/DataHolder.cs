using System;
using System.Collections.Generic;
using System.Linq;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Le select di una tabella pubblicata, per nome senza distinguere maiuscole e minuscole.
    /// Le select non vengono mai tolte, così DataSelects.Values resta nell'ordine di inserimento:
    /// la prima è il riferimento della tabella.
    /// </summary>
    public class DataHolder
    {
        public DataHolder()
        {
            DataSelects = new Dictionary<string, DataSelect>(StringComparer.OrdinalIgnoreCase);
        }

        public Dictionary<string, DataSelect> DataSelects { get; private set; }

        public void AddDataSelect(DataSelect dataSelect)
        {
            DataSelects.Add(dataSelect.Name, dataSelect);
        }

        public bool HasData
        {
            get { return DataSelects.Values.Any(ds => ds.HasData); }
        }
    }
}
