namespace LorleTec.Core.Config
{
    /// <summary>
    /// An option category as an IOptionStorage lists it.
    /// </summary>
    public class StorageOptionCategory
    {
        public long Id;
        public string Name;
    }
}
