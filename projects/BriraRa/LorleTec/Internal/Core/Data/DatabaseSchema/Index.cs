using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    /// <summary>
    /// Indice (o chiave primaria) di una tabella: un nome e le colonne nell'ordine della chiave.
    /// </summary>
    public class Index
    {
        public Index()
        {
            Columns = new List<IndexColumn>();
        }

        public string Name { get; set; }

        public List<IndexColumn> Columns { get; private set; }
    }
}
