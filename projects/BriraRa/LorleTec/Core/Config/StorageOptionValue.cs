namespace LorleTec.Core.Config
{
    /// <summary>
    /// One option value as an IOptionStorage reads and writes it: a row of Opzioni.
    /// </summary>
    public class StorageOptionValue
    {
        public long KeyId;
        public string Name;
        public string Username;
        public string Area;
        public ValueTypes Type;
        public object Value;
    }
}
