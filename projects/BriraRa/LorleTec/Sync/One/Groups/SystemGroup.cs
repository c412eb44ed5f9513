/*
 * Builds the child group named "SystemGroup" under a given parent, registering four table files in
 * its constructor, each created with the same session and with this group as its parent.
 */
using LorleTec.Sync.Common;
using LorleTec.Sync.One.Tables;

namespace LorleTec.Sync.One.Groups
{
    /// <summary>
    /// System operations
    /// </summary>
    internal class SystemGroup : TableFilesGroup
    {
        public SystemGroup(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "SystemGroup")
        {
            AddTableFile(new Opzioni(session, this));
            AddTableFile(new EventLog(session, this));
            AddTableFile(new MobRep(session, this));
            AddTableFile(new Azioni(session, this));
        }
    }
}
