/*
 * Event data carrying one settable message string, set by the constructor.
 */
using System;

namespace One.Core
{
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }

        public MessageEventArgs(string message)
        {
            Message = message;
        }
    }
}
