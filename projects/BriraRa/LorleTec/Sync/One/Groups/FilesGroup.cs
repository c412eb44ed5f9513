/*
 * Builds a top-level group named "FilesGroup", labelled "Files", that holds a single Files table
 * file.
 */
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Groups
{
    public class FilesGroup : TableFilesGroup
    {
        public FilesGroup(SyncSessionBase session)
            : base(session, "FilesGroup", "Files")
        {
            AddTableFile(new One.Units.Files(session, this));
        }

        /// <summary>
        /// The parentGroup argument is not used, so this builds the same group as the other
        /// constructor.
        /// </summary>
        public FilesGroup(SyncSessionBase session, TableFilesGroup parentGroup) : this(session) { }
    }
}
