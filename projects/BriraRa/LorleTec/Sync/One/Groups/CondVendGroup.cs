/*
 * Registers a group of table files: five tables and one unit, each built with the same session and
 * with this group as its parent, added in the order listed.
 */
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Groups
{
    class CondVendGroup : TableFilesGroup
    {
        public CondVendGroup(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "CondVendGroup")
        {
			this.AddTableFile(new Tables.Listini(session, this));
			this.AddTableFile(new Tables.ListiniGrp(session, this));
			this.AddTableFile(new Tables.Sconti(session, this));
			this.AddTableFile(new Tables.ScontiGrp(session, this));
			this.AddTableFile(new Tables.Provv(session, this));
			this.AddTableFile(new Units.Promos(session, this));
        }
    }
}
