// Stand-in for the head office "One" sync server (stubs/OneSyncServer): the TCP side. It listens on
// 127.0.0.1 and speaks the framing of LorleTec.Core.Net.SocketServer (MessageNetwork,
// MessageHeader, MessageClient): every message, both ways, is "VOM" + the protocol version 'a' +
// the length as a little-endian Int32, then that many bytes. A connection sends a message and
// waits for the answer, then the next one; each connection has a thread of its own.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace OneSyncServer
{
    public class MessageServer
    {
        readonly TcpListener listener;
        readonly SyncServer server;
        int connections;

        public MessageServer(int port, SyncServer server)
        {
            this.server = server;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
        }

        public void Run()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Connection conn = new Connection() { Number = Interlocked.Increment(ref connections) };
                Thread thread = new Thread(() => Serve(client, conn));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        void Serve(TcpClient client, Connection conn)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] message;
                    while ((message = ReadMessage(stream)) != null)
                    {
                        WriteMessage(stream, server.Handle(conn, message));
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Log("#{0} connessione chiusa: {1}", conn.Number, ex.Message);
            }
        }

        /// <summary>
        /// The next message, or null when the client has closed the connection.
        /// </summary>
        static byte[] ReadMessage(Stream stream)
        {
            byte[] header = ReadBytes(stream, 8, true);
            if (header == null)
            {
                return null;
            }
            if (header[0] != 'V' || header[1] != 'O' || header[2] != 'M' || header[3] != 'a')
            {
                throw new InvalidDataException("intestazione del messaggio non valida");
            }
            int length = BitConverter.ToInt32(header, 4);
            if (length < 0)
            {
                throw new InvalidDataException("lunghezza del messaggio non valida");
            }
            return ReadBytes(stream, length, false);
        }

        static byte[] ReadBytes(Stream stream, int count, bool endAllowed)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    if (endAllowed && read == 0)
                    {
                        return null;
                    }
                    throw new EndOfStreamException(string.Format("connessione chiusa dopo {0} di {1} byte", read, count));
                }
                read += n;
            }
            return buffer;
        }

        static void WriteMessage(Stream stream, byte[] data)
        {
            byte[] header = new byte[8];
            header[0] = (byte)'V';
            header[1] = (byte)'O';
            header[2] = (byte)'M';
            header[3] = (byte)'a';
            BitConverter.GetBytes(data.Length).CopyTo(header, 4);
            stream.Write(header, 0, header.Length);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }
    }
}
