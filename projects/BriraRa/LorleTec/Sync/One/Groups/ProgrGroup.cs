using LorleTec.Sync.Common;
using LorleTec.Sync.One.Tables;

namespace LorleTec.Sync.One.Groups
{
    /// <summary>
    /// Progressivi di magazzino, dei lotti, dei clienti e degli articoli. Dalla versione 5 dello schema si scaricano in una
    /// transazione a parte ("Progr"); prima erano un sottogruppo del download mobile.
    /// </summary>
    public class ProgrGroup : TableFilesGroup
    {
        public ProgrGroup(SyncSessionBase session)
            : base(session, "ProgrGroup", "Progr")
        {
            AddTables(session);
        }

        public ProgrGroup(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ProgrGroup")
        {
            AddTables(session);
        }

        private void AddTables(SyncSessionBase session)
        {
            AddTableFile(new ProgrSta(session, this));
            AddTableFile(new ProgrLotti(session, this));
            AddTableFile(new ProgrAnag(session, this));
            AddTableFile(new ProgrArt(session, this));
        }
    }
}
