/*
 * Event argument types for a TCP socket server: the base class carries the session, and
 * DataEventArgs adds received bytes or an exception. Each DataEventArgs constructor sets at most
 * one of the two.
 */
using System;

namespace LorleTec.Core.Net.SocketServer
{
    public class SessionEventArgs : EventArgs
    {
        public TcpSessionInfo Session
        {
            get;
            protected set;
        }
        

        public SessionEventArgs(TcpSessionInfo session)
            : base()
        {
            Session = session;
        } 
    }

    public class DataEventArgs : SessionEventArgs
    {
        public byte[] Data
        {
            get;
            protected internal set;
        }

        public Exception Exception
        {
            get;
            protected internal set;
        }

        /// <summary>
        /// Both properties start null, so a handler can tell which constructor was used: the
        /// byte-array constructor leaves Exception null, and the exception constructor leaves Data
        /// null.
        /// </summary>
        public DataEventArgs(TcpSessionInfo session): base(session)
        {
            Data = null;
            Exception = null;
        }

        public DataEventArgs(TcpSessionInfo session, byte[] data)
            : this(session)
        {
            Data = data;            
        }

        public DataEventArgs(TcpSessionInfo session, Exception  ex)
            : this(session)
        {
            Exception = ex;
        }        
    }

}
