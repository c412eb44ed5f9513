/*
 * Event data raised when a sync ends, carrying the session information that the handler reads.
 */
using System;

using LorleTec.Core;
using LorleTec.Core.Config;
using LorleTec.Core.Utils;
using LorleTec.Core.Windows;
using LorleTec.Sync.CE.SQLite;
using LorleTec.Sync.CE.One;
using One.Sync;
using One.Common.Constants;

namespace One.Sync
{
    public class SyncTerminatedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only through the constructor; the private setter keeps it unchanged afterwards.
        /// </summary>
        public SyncSessionInfo SyncSessionInfo { get; private set; }
        public SyncTerminatedEventArgs(SyncSessionInfo sessionInfo)
        {
            this.SyncSessionInfo = sessionInfo;
        }
    }
}
