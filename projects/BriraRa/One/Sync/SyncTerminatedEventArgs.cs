/*
 * Event data that carries the SyncSessionInfo given at construction. Its setter is private, so
 * handlers cannot replace it.
 */
using System;

namespace One.Sync
{
    public class SyncTerminatedEventArgs : EventArgs
    {
        public SyncSessionInfo SyncSessionInfo { get; private set; }
        public SyncTerminatedEventArgs(SyncSessionInfo sessionInfo)
        {
            SyncSessionInfo = sessionInfo;
        }
    }
}
