/*
 * Registers eight table files with a sync group, passing the name "MobileUploadGroup" and "Mobile"
 * to the base, and adds them in the order written here. Every table file gets the same session and
 * this group as its parent.
 */
using LorleTec.Sync.Common;
using LorleTec.Sync.One.Tables;
using LorleTec.Sync.One.Units;

namespace LorleTec.Sync.One.Groups
{
    public class MobileUploadGroup : TableFilesGroup
    {
        public MobileUploadGroup(SyncSessionBase session)
			: base(session, "MobileUploadGroup", "Mobile")
        {
            AddTableFile(new Opzioni(session, this));
            AddTableFile(new Anag(session, this));
            AddTableFile(new AnagDest(session, this));
            AddTableFile(new ArticoliFreq(session, this));

            AddTableFile(new Docs(session, this));
            AddTableFile(new ScadenPag(session, this));

            AddTableFile(new TbNum(session, this));
            AddTableFile(new TbNume(session, this));
        }

        /// <summary>
        /// The parentGroup argument is not used. This overload builds exactly the same group as the
        /// single-argument constructor.
        /// </summary>
        public MobileUploadGroup(SyncSessionBase session, TableFilesGroup parentGroup) : this(session) { }
    }
}
