/*
 * Builds a table group named "TbGroup" under a parent group by creating one table object per table
 * and adding each one with AddTableFile. Every table gets the same session and this group as its
 * parent, so the whole set belongs to this group.
 */
using LorleTec.Sync.Common;
using LorleTec.Sync.One.Tables;

namespace LorleTec.Sync.One.Groups
{
    class TbGroup : TableFilesGroup
    {

        /// <summary>
        /// The base constructor runs with the session, the parent and the fixed name before the
        /// body does, so the group is already set up when each table receives it as its parent.
        /// </summary>
        public TbGroup(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbGroup")
        {
           
            // Twenty-three tables are added, one per line. Budget is the only one whose name lacks
            // the Tb prefix.
            this.AddTableFile(new TbAgenti(session, this));
            this.AddTableFile(new TbAgentiRel(session, this));
            this.AddTableFile(new TbAziende(session, this));
            this.AddTableFile(new TbCauMag(session, this));
            this.AddTableFile(new TbCauTra(session, this));
            this.AddTableFile(new TbDocPro(session, this));
            this.AddTableFile(new TbDocTipo(session, this));
            this.AddTableFile(new TbGCons(session, this));
            this.AddTableFile(new TbGMerc(session, this));
            this.AddTableFile(new TbIva(session, this));
            this.AddTableFile(new TbListini(session, this));
            this.AddTableFile(new TbMag(session, this));
            this.AddTableFile(new TbNote(session, this));
            this.AddTableFile(new TbNum(session, this));
            this.AddTableFile(new TbNume(session, this));
            this.AddTableFile(new TbPaga(session, this));
            this.AddTableFile(new TbPorto(session, this));
            this.AddTableFile(new TbRaggr(session, this));
            this.AddTableFile(new TbSGMerc(session, this));
            this.AddTableFile(new TbStrBar(session, this));
            this.AddTableFile(new TbVett(session, this));
            this.AddTableFile(new TbClsAna(session, this));
            this.AddTableFile(new Budget(session, this));
        }
    }

}
