/*
 * Assembles the top-level "Mobile" download group from child groups and one table file, adding
 * some members only for certain publisher and subscriber schema versions.
 */
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Groups
{
    /// <summary>
    /// Mobile Download
    /// </summary>
    public class MobileDownloadGroup : TableFilesGroup
    {
        public MobileDownloadGroup(SyncSessionBase session)
            : base(session, "MobileDownloadGroup", "Mobile")
        {
            AddTableFilesGroup(new SystemGroup(session, this));
            AddTableFilesGroup(new TbGroup(session, this));
            AddTableFilesGroup(new AnagGroup(session, this));
            AddTableFilesGroup(new ArticoliGroup(session, this));
            session.DiagnosticMessage(this, string.Format("** DEBUG mobiledownload group: p{0} - s{1}", session.PublisherSchemaVer, session.SubscriberSchemaVer));
            // ProgrGroup is added when either side is below version 5: publisher 5 with subscriber
            // 4 adds it, while both at 5 leave it out.
            if (session.PublisherSchemaVer < 5 || session.SubscriberSchemaVer < 5)
                AddTableFilesGroup(new ProgrGroup(session, this));
            AddTableFilesGroup(new CondVendGroup(session, this));
            AddTableFilesGroup(new DocGroup(session, this));
            // Stats depends only on the publisher, so publisher 4 adds it whatever the subscriber
            // version is.
            if (session.PublisherSchemaVer < 5)
                AddTableFile(new Units.Stats(session, this));
        }

        /// <summary>
        /// The parentGroup argument is not used, so this builds the same group as the other
        /// constructor.
        /// </summary>
        public MobileDownloadGroup(SyncSessionBase session, TableFilesGroup parentGroup) : this(session) { }
    }
}
