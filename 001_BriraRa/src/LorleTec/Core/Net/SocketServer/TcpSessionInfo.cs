/*
 * Wraps one accepted socket, gives it at most one NetworkStream, reports whether the peer is still
 * there, and closes it in stages.
 */
using System;
using System.Net.Sockets;
using LorleTec.Core.Json;

namespace LorleTec.Core.Net.SocketServer
{
    /// <summary>
    /// Informazioni su una porta aperta da una sessione in corso
    /// </summary>
    public class TcpSessionInfo
    {
        public Socket Socket { get; protected set; }

        NetworkStream stream;

        public TcpSessionInfo(Socket socket)
        {
            this.Socket = socket;
        }

        public NetworkStream GetStream()
        {
            // The stream is created once and owns the socket, so disposing the stream also closes
            // the socket.
            if (stream == null)
                stream = new NetworkStream(Socket, true);

            return stream;
        }

        public bool IsConnected
        {
            get
            {
                try
                {
                    // A socket that polls readable but has no bytes available means the peer
                    // closed the connection. Errors from a disposed or failing socket report
                    // false.
                    return Socket != null && Socket.Connected
                        && !(Socket.Poll(1, SelectMode.SelectRead) && Socket.Available == 0);
                }
                catch (SocketException)
                {
                    return false;
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            // The stream is flushed and disposed first; the socket steps that follow may then
            // throw, and those errors are swallowed.
            if (stream != null)
            {
                try
                {
                    stream.Flush();
                }
                catch { }
                try
                {
                    stream.Dispose();
                }
                catch { }
            }

            try
            {
                // Sending is shut first and incoming data already available drained,
                // for a graceful close; each step ignores failures so the rest still run.
                Socket.Shutdown(SocketShutdown.Send);
            }
            catch { }
            try
            {
                byte[] buffer = new byte[1024];
                while (Socket.Available > 0 && Socket.Receive(buffer) > 0) ;
            }
            catch { }
            try
            {
                Socket.Shutdown(SocketShutdown.Receive);
            }
            catch { }
            try
            {
                Socket.Close();
            }
            catch { }

            // After Close, IsConnected reports false.
            this.Socket = null;
        }
    }
}
