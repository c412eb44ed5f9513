namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Dati di una pubblicazione: la versione dello schema che pubblica.
    /// </summary>
    public abstract class PublicationMetadata
    {
        public abstract int SchemaVer { get; protected set; }
    }
}
