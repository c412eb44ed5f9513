/*
 * Builds the group of eight table files named "AnagGroup" under a parent group. The constructor
 * creates each table with the shared session and this group as its parent, then registers each one
 * with AddTableFile in the order listed.
 */
namespace LorleTec.Sync.One.Groups {
    using global::LorleTec.Sync.Common;
    using global::System;
    using global::System.Collections.Generic;
    using global::LorleTec.Sync.One.Tables;

    class AnagGroup : TableFilesGroup {
        public AnagGroup(SyncSessionBase session, TableFilesGroup parentGroup) : base(session, parentGroup, "AnagGroup") {
            AddTableFile(new Anag(session, this));
            AddTableFile(new AnagAbb(session, this));
            AddTableFile(new AnagDest(session, this));
            AddTableFile(new AnagGCons(session, this));
            AddTableFile(new Calend(session, this));
            AddTableFile(new Scaden(session, this));
            AddTableFile(new ScadenAge(session, this));
            AddTableFile(new ScadenPag(session, this));
        }
    }
}
