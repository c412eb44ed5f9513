using System;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Transaction row operation between Client and Server (and vice versa).
    /// </summary>
    public enum ReconcileDataOperation : byte
    {
        /// <summary>
        /// Initialization, non-identified operation.
        /// </summary>
        Init    = 0,
        /// <summary>
        /// A new row inserted in destination.
        /// </summary>
        Insert  = 1,
        /// <summary>
        /// A new row updated in destination.
        /// </summary>
        Update  = 2,
        /// <summary>
        /// A new row deleted in destination.
        /// </summary>
        Delete  = 3
    }

    /// <summary>
    /// Called for a row that failed to apply during synchronisation; innerException holds the
    /// failure for the given operation.
    /// </summary>
    internal interface IReconcileData
    {
        /// <summary>
        /// The returned flag reports whether the conflict for this row was resolved.
        /// </summary>
        bool ResolveRowConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException);

    }
}
