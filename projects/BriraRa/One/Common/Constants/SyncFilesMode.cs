/*
 * Three file-sync settings; SyncDisabled is 0, the default for unset values.
 */
namespace One.Common.Constants
{
    public enum SyncFilesMode
    {
        SyncDisabled,
        SyncDifferences,
        ForceInit
    }
}
