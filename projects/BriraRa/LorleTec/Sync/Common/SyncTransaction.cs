namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Specifies the direction of a synchronization transaction.
    /// </summary>
    public enum SyncTransactionDirection
    {
        /// <summary>
        ///  A synchronization transaction is being sent or was sent.
        /// </summary>
        Send,
        /// <summary>
        /// A synchronization transaction is being received or was received.
        /// </summary>
        Receive
    }

    /// <summary>
    /// Represents a synchronization transaction.
    /// </summary>
    public interface ISyncTransaction
    {
        /// <summary>
        /// Returns a transaction ID associated with the current transaction.
        /// </summary>
        string Id { get; }
        /// <summary>
        /// Returns the direction of the transaction.
        /// </summary>
        SyncTransactionDirection Direction { get; }
    }
}
