using System;
using System.Net.Sockets;

namespace LorleTec.Core.Net.SocketServer
{
    
    /// <summary>
    /// Base event data for socket server events; the session can only be replaced by derived
    /// classes.
    /// </summary>
    public class SessionEventArgs:EventArgs
    {
        public TcpSessionInfo Session
        {
            get; protected set;
        }
        public SessionEventArgs(TcpSessionInfo session)
        {
            Session = session;
        }
    }

    /// <summary>
    /// eventargs used with events triggered when data is received from the user
    /// if occurred toggles the datareceived event on the serverobject
    /// </summary>
    public class DataEventArgs : SessionEventArgs
    {
        /// <summary>
        /// contains the data received from the user
        /// </summary>
        public byte[] Data{get;protected internal set;}
        /// <summary>
        /// contains exceptions if any errors occurred
        /// </summary>
        public Exception Exception{get;protected internal set;}
        /// <summary>
        /// initialize a new instance of data event args
        /// </summary>
        public DataEventArgs(TcpSessionInfo session)
            : base(session)
        {
            // Both start null so handlers can tell a receive (Data set) from an error (Exception
            // set).
            Data=null;
            Exception=null;
        }
        /// <summary>
        /// initialize a new instance of data event args used on datareceived event
        /// </summary>
        /// <param name="session">session which triggered the event</param>
        /// <param name="data">the data received from the user</param>
        public DataEventArgs(TcpSessionInfo session, byte[] data)
            : this(session)
        {
            // Chains to the session-only constructor, so Exception stays null on a data event.
            Data=data;
        }
        /// <summary>
        /// initialize a new instance of data event args used on error data receive
        /// </summary>
        /// <param name="session">session which triggered the event</param>
        /// <param name="ex">exception that occurred</param>
        public DataEventArgs(TcpSessionInfo session,Exception ex)
            : this(session)
        {
            // Chains to the session-only constructor, so Data stays null on an error event.
            Exception=ex;
        }
        
    }
}
