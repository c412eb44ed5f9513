using System.Collections.Generic;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Istruzione SQL con nome (tabella, drop, trigger).
    /// </summary>
    public class DataSQL
    {
        public DataSQL(string name, string sql)
        {
            Name = name;
            Sql = sql;
        }

        public string Name { get; private set; }

        public string Sql { get; set; }
    }

    /// <summary>
    /// Schema di una tabella pubblicata: creazione, eliminazione e trigger di tracciamento, da
    /// eseguire in quest'ordine (drop, tabella, trigger).
    /// </summary>
    public class DataSchema
    {
        public DataSchema(string tableName)
        {
            Table = new DataSQL(tableName, null);
            TableDrop = new DataSQL(tableName, null);
            Triggers = new List<DataSQL>();
        }

        public DataSQL Table { get; private set; }

        public DataSQL TableDrop { get; private set; }

        public List<DataSQL> Triggers { get; private set; }

        public void AddTriggers(params DataSQL[] triggers)
        {
            Triggers.AddRange(triggers);
        }
    }
}
