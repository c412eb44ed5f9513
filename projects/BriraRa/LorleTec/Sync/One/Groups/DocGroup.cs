/*
 * Builds the document sync group, always registering the Docs unit and, for older schemas,
 * DocStor.
 */
using LorleTec.Sync.Common;
using LorleTec.Sync.One.Units;


namespace LorleTec.Sync.One.Groups
{
    class DocGroup : TableFilesGroup
    {
        public DocGroup(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "DocGroup")
        {
			AddTableFile(new Units.Docs(session, this));

			// Publisher 6 with subscriber 4 still adds DocStor.
			if (session.PublisherSchemaVer < 5 || session.SubscriberSchemaVer < 5)
			{
				AddTableFile(new Tables.DocStor(session, this));
			}
		}
    }
}
