/*
 * Carries the MessageClient and SyncSessionBase given to its constructor as event data; both
 * setters are private, so neither value changes after construction.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Core.Net.SocketServer;

namespace One.Sync
{
    /// <summary>Fornisce dati aggiuntivi relativi al timeout delle sessioni di sincronizzazione.</summary>
    public class SyncSessionEventArgs : EventArgs
    {
        public SyncSessionBase Session { get; private set; }
        public MessageClient Client { get; private set; }

        public SyncSessionEventArgs(MessageClient client, SyncSessionBase session)
        {
            this.Session = session;
            this.Client = client;
        }
    }
}
