using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Colonna pubblicata: Name è "Tabella.Colonna", Alias il nome della colonna nel risultato
    /// della select quando serve distinguerla (per esempio "Tabella_Colonna").
    /// </summary>
    public class DataColumn
    {
        public DataColumn(string name, string alias, StorageType type, bool nullable)
        {
            Name = name;
            Alias = alias;
            Type = type;
            Nullable = nullable;
        }

        public string Name { get; private set; }

        public string Alias { get; private set; }

        public StorageType Type { get; private set; }

        public bool Nullable { get; private set; }

        /// <summary>
        /// "Tabella.Colonna" dà "Colonna"; un nome senza punto resta com'è.
        /// </summary>
        public string NameWithoutTable
        {
            get { return Name.Substring(Name.LastIndexOf('.') + 1); }
        }

        public string ToSql()
        {
            return Name;
        }

        /// <summary>
        /// Con empty la colonna è un segnaposto vuoto con il solo alias ("null as Alias").
        /// </summary>
        public string ToSqlWithAlias(bool empty)
        {
            return string.Format("{0} as {1}", empty ? "null" : Name, Alias);
        }
    }
}
