/*
 * Numeric codes for a document's load or unload direction, file sync behaviour and data sync
 * direction.
 */
namespace One.Common.Constants
{
    public enum DocXETipo
    {
        Carico = 0,
        Scarico = 1,
    }

    public enum SyncFilesMode
    {
        SyncDisabled = 0,
        SyncDifferences = 1,
        ForceInit = 2,
    }

    public enum SyncMode
    {
        Upload = 0,
        Download = 1,
        Both = 2,
        None = 3,
    }
}
