/*
 * Builds the child group named "ArticoliGroup" under a given parent, registering ten table files
 * in its constructor.
 */
using LorleTec.Sync.Common;
using LorleTec.Sync.One.Tables;
using LorleTec.Sync.One.Units;

namespace LorleTec.Sync.One.Groups
{
    internal class ArticoliGroup : TableFilesGroup
    {
        public ArticoliGroup(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ArticoliGroup")
        {
            // Each table file is created with the same session and with this group as its parent.
            AddTableFile(new Articoli(session, this));
            AddTableFile(new ArticoliCliFor(session, this));
            AddTableFile(new ArticoliFreq(session, this));
            AddTableFile(new ArticoliKit(session, this));
            AddTableFile(new ArticoliLotti(session, this));
            AddTableFile(new ArticoliRiass(session, this));
            AddTableFile(new ArticoliUm(session, this));
            AddTableFile(new Matricole(session, this));
            AddTableFile(new Catals(session, this));            
            AddTableFile(new Barcode(session, this));
        }
    }
}
