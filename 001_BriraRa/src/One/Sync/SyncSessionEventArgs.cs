/*
 * Carries the MessageClient and the sync session for an event; both are set once in the
 * constructor and cannot be changed by callers.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Core.Net.SocketServer;

namespace One.Sync
{
    public class SyncSessionEventArgs: EventArgs
    {
        public SyncSessionBase Session { get; private set; }
        public MessageClient Client { get; private set; }
        public SyncSessionEventArgs(MessageClient client, SyncSessionBase session)
        {
            Session = session;
            Client = client;
        }
    }
}
