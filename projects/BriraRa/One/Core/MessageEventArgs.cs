/*
 * Event arguments carrying one text message, set at construction and changeable afterwards.
 */
using System;

namespace One.Core {
    public class MessageEventArgs : EventArgs {
        public string Message { get; set; }
        public MessageEventArgs( string message ) {
            Message = message;
        }
    }
}
