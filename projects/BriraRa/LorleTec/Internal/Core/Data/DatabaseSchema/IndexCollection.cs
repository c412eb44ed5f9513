using System;
using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    /// <summary>
    /// Indici di uno schema; la ricerca per nome ignora maiuscole e minuscole e restituisce null se
    /// l'indice non c'è.
    /// </summary>
    public class IndexCollection : List<Index>
    {
        public Index this[string name]
        {
            get { return Find(i => string.Compare(i.Name, name, StringComparison.OrdinalIgnoreCase) == 0); }
        }
    }
}
