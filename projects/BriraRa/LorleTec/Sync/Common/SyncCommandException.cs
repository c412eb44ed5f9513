/*
 * Exception raised by sync commands, usually wrapping the original failure with its message.
 */
using System;

namespace LorleTec.Sync.Common
{
    public class SyncCommandException : Exception
    {
        public SyncCommandException() : base()
        {
        }
        public SyncCommandException(string message) : base(message)
        {
        }
        public SyncCommandException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
