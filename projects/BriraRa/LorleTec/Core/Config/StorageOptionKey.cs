namespace LorleTec.Core.Config
{
    /// <summary>
    /// A node of the key tree that an IOptionStorage reads, with its child keys.
    /// </summary>
    public class StorageOptionKey
    {
        public object Id;
        public string Name;
        public string Description;
        public StorageOptionKey[] Childs;
    }
}
