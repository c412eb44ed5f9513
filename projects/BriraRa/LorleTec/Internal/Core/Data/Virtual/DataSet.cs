using System;
using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Insieme di tabelle virtuali per nome (senza distinguere maiuscole e minuscole).
    /// </summary>
    public class DataSet
    {
        public DataSet()
        {
            Tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        }

        public Dictionary<string, DataTable> Tables { get; private set; }
    }
}
