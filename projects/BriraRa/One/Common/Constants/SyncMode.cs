/*
 * Sync choices Upload, Download, Both and None; Upload is 0.
 */
namespace One.Common.Constants
{
    public enum SyncMode
    {
        Upload,
        Download,
        Both,
        None
    }
}
