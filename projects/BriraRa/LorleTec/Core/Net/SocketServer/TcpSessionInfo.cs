using System;
using System.Net.Sockets;

namespace LorleTec.Core.Net.SocketServer
{
    /// <summary> 
    /// Informazioni sulla singola sessione TCP che mappa un socket.
    /// </summary>
    public class TcpSessionInfo
    {
        public Socket Socket { get; protected set; }

        private NetworkStream stream;

        /// <summary>
        /// Crea una nuova sessione corrispondente al socket indicato
        /// </summary>
        /// <param name="socket"></param>
        public TcpSessionInfo(Socket socket)
        {
            this.Socket = socket;
        }

        /// <summary>
        /// Restituisce il NetworkStream associato a questa sessione;
        /// </summary>
        /// <returns>NetworkStream associato</returns>
        public NetworkStream GetStream()
        {
            if (stream == null)
                stream = new NetworkStream(this.Socket, true);
            return stream;
        }

        /// <summary>
        /// Restituisce <b>true</b> se la connessione è attiva. 
        /// </summary>
        /// <remarks>Attenzione non è garantita la sua attendibilità perchè non viene verificato l'effettivo invio alla rete dei pacchetti TCP, 
        /// non vengono peraltro considerati stati CLOSE_WAIT o TIME_WAIT</remarks>
        public bool IsConnected
        {
            get
            {
                try
                {
                    // Poll returning readable with no bytes available means the peer has closed
                    // the connection.
                    if ((Socket == null) || (!Socket.Connected) || 
                        ((Socket.Poll(1, SelectMode.SelectRead)) && (Socket.Available == 0)))
                    {
                        return false;
                    }                    
                    return true;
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

        /// <summary>
        /// Chiude la sessione, il socket associato ed il NetworkStream
        /// </summary>
        public void Close()
        {
            if (stream != null)
            {
                try { stream.Flush(); }
                catch { }
                try { stream.Dispose(); }
                catch { }
            }
            // The send side is shut down first, and incoming data already available is drained.
            // This aims at a graceful close rather than a reset.
            try { Socket.Shutdown(SocketShutdown.Send); }
            catch { }
            try
            {
                Byte[] buffer = new Byte[1024];
                while (Socket.Available > 0 && Socket.Receive(buffer) > 0) ;
            }
            catch { }
            try { Socket.Shutdown(SocketShutdown.Both); }
            catch { }
            try { Socket.Close(); }
            catch { }
            // After Close the session is unusable, and IsConnected returns false.
            Socket = null;
        }
    }
}
