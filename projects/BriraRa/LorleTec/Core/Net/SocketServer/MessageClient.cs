/*
 * Sends one framed request over a TCP socket and reads back the server's reply as a byte array.
 * The constructor resolves a host name to an address string, and CreateTcpSession opens and
 * connects an IPv4 socket that later calls reuse. Every Send overload funnels into the protected
 * stream Send. It writes a MessageHeader announcing the byte count followed by the payload, then
 * reads the reply header and body through ReadData into a growing ResponseState buffer. Replies
 * are raised through ResponseReceived and receive progress through Progress. On an IOException the
 * request can be resent on a fresh connection up to AutoReconnectRetries times when AutoReconnect
 * is on. Dispose drains trailing data and closes the socket.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace LorleTec.Core.Net.SocketServer
{
    /// <summary>
    /// Classe di comunicazione con il server di Sync
    /// </summary>
    public class MessageClient : MessageNetwork, IDisposable
    {
        /// <summary>
        /// Timeout di una risposta (1 min)
        /// </summary>
        public const int ResponseTimeout = 60 * 1000;

        /// <summary>
        /// Contiene il risultato di una lettura di una risposta 
        /// </summary>
        class ResponseState
        {
            /// <summary>
            /// buffer di lettura dati
            /// </summary>
            public byte[] ResponseBuffer = new byte[16384];

            /// <summary>
            /// Risposta (parziale o totale)
            /// </summary>
            public byte[] Response = new byte[0];

            /// <summary>
            /// Set through Header, which also sizes Response for the body.
            /// </summary>
            private MessageHeader header;
            public MessageHeader Header
            {
                get { return header; }
                set
                {
                    header = value;
                    // A positive DataLength replaces Response with an empty array of exactly that
                    // size, dropping the header bytes read so far so the body is written from
                    // index 0. With zero, Response keeps its current buffer.
                    if (header.DataLength > 0)
                    {
                        Response = new byte[header.DataLength];
                    }
                }
            }
        }        

        /// <summary>
        /// Evento chiamato quando è presente la risposta del server
        /// </summary>
        public event EventHandler<DataEventArgs> ResponseReceived;
        /// <summary>
        /// Evento chiamato quando si tenta di riconnettere il client
        /// </summary>
        public event EventHandler Reconnecting;
        /// <summary>
        /// Evento chiamato quando c'è un progresso di ricezione della risposta
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// Imposta il tentativo automatico di riconnessione in caso di Timeout
        /// </summary>
        public Boolean AutoReconnect { get; set; }
        /// <summary>
        /// Numero di tentativi di riconnessione. Il default è 1
        /// </summary>
        public int AutoReconnectRetries { get; set; }

        protected string ServerAddress { get; set; }
        protected int ServerPort { get; set; }
        /// <summary>
        /// Set to true in the constructor. CreateTcpSession throws unless it is true.
        /// </summary>
        private Boolean ForceIPv4 { get; set; }
                
        /// <summary>
        /// Verifica se la stringa è un indirizzo IP
        /// </summary>
        /// <param name="address">Indirizzo IP</param>
        /// <returns>True se è valido</returns>
	    private Boolean IsIpAddress(string address) 
	    {
		    // Parse throws on anything that is not an IPv4 or IPv6 literal, and that exception
		    // becomes false.
		    try {
                System.Net.IPAddress.Parse(address);
			    return true;
		    } catch {
			    return false;
		    }
	    }

        /// <summary>
        /// Socket
        /// </summary>
        private Socket socket;
        /// <summary>
        /// Informazioni della sessione
        /// </summary>
        private TcpSessionInfo session;

        /// <summary>
        /// Inizializza una nuova istanza della classe MessageClient
        /// </summary>
        /// <param name="serverAddress">Indirizzo del server</param>
        /// <param name="serverPort">Porta del server</param>
        public MessageClient(String serverAddress, int serverPort)
        {
            try
            {
                IPAddress address = null;
                // Host names are resolved once here. An empty address list leaves the name
                // unchanged, and CreateTcpSession then fails with FormatException.
                if (!IsIpAddress(serverAddress))
                {
                    IPHostEntry ipHeaderEntry = System.Net.Dns.GetHostEntry(serverAddress);
                    if (ipHeaderEntry != null && ipHeaderEntry.AddressList.Length > 0)
                    {
                        address = ipHeaderEntry.AddressList[0];
                        // Picks the first IPv4 entry when one exists, because the loop stops
                        // there. Otherwise the last IPv6 entry wins, and with neither the first
                        // entry is kept. For example, [v6a, v4b, v4c] yields v4b and [v6a, v6b]
                        // yields v6b.
                        foreach (IPAddress address1 in ipHeaderEntry.AddressList)
                        {
                            if (address1.AddressFamily == AddressFamily.InterNetwork ||
                                address1.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                address = address1;
                            }
                            if (address != null && address.AddressFamily == AddressFamily.InterNetwork)
                                break;
                        }
                        if (address != null && address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // Rebuilds the dotted form from the address bytes: 10,0,0,5 gives
                            // "10.0.0.5." and the trailing dot is then trimmed.
                            serverAddress = "";
                            foreach (byte addressByte in address.GetAddressBytes())
                                serverAddress += addressByte.ToString() + ".";
                            serverAddress = serverAddress.TrimEnd(new char[] { '.' });
                        }
                        else
                        {
                            // Non-IPv4 results are stored as text here, but CreateTcpSession
                            // rejects them because ForceIPv4 is set to true below.
                            serverAddress = address.ToString();
                        }                        
                    }
                }
                // Reconnection is off by default. Callers enable AutoReconnect after construction.
                AutoReconnect = false;
                AutoReconnectRetries = 1;
                ServerAddress = serverAddress;
                ServerPort = serverPort;
                ForceIPv4 = true;
                // Connects immediately, so constructing the client can throw socket, format or
                // argument exceptions.
                CreateTcpSession();

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Exception-based equivalent of IPAddress.TryParse. The address stays null on failure.
        /// </summary>
        private static Boolean IPAddressTryParse(String ip, out IPAddress address)
        {
            address = null;
            try
            {
                address = IPAddress.Parse(ip);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creazione connessione
        /// </summary>
        private void CreateTcpSession()
        {
            IPAddress address;
            if (!IPAddressTryParse(ServerAddress, out address))
            {
                throw new System.FormatException(string.Format("Address '{0}' is neither an ip v4 or ip v6 valid address", ServerAddress));                
            }

            // Only IPv4 sockets are created. An IPv6 address throws ArgumentException, and the
            // non-IPv4 branch throws NotSupportedException.
            if (ForceIPv4)
            {
                if (address.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    throw new System.ArgumentException(string.Format("ForceIPv4, can't use an ipv6 address {0}", ServerAddress));                   
                }
                this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            else // use IPV6
            {
                throw new System.NotSupportedException("IPV6 non supportato per la piattaforma. Impostare ForceIPv4 a True");
            }

            SetKeepAlive(this.socket, 60 * 1000, 60 * 1000);            
            // The session wraps this socket and is attached to every DataEventArgs this client
            // raises.
            this.session = new TcpSessionInfo(this.socket);            
            IPEndPoint ep = new IPEndPoint(address, ServerPort);
            // Blocking connect. Each call replaces the socket field with a new socket, which is
            // how Send reconnects.
            this.socket.Connect(ep);
        }

        /// <summary>
        /// Invia i dati e riceva la risposta dal server
        /// </summary>
        /// <param name="data">stringa da inviare</param>
        /// <returns>risposta del server</returns>
        public virtual System.Byte[] Send(String data)
        {
            return Send(data, ResponseTimeout);
        }

        public virtual System.Byte[] Send(String data, int responseTimeout)
        {
            // Strings are encoded as UTF-16 (Encoding.Unicode), so the announced count is the
            // encoded byte length, not the character count.
            return Send(Encoding.Unicode.GetBytes(data), responseTimeout);
        }
      
        /// <summary>
        /// Invia i dati e riceva la risposta dal server
        /// </summary>
        /// <param name="buffer">stringa da inviare</param>
        /// <returns>risposta del server</returns>
        public virtual System.Byte[] Send(System.Byte[] buffer)
        {
            return Send(buffer, ResponseTimeout);
        }

        /// <summary>
        /// Invia i dati e riceva la risposta dal server
        /// </summary>
        /// <param name="buffer">stringa da inviare</param>
        /// <param name="responseTimeout">Timeout di ricezione risposta</param>
        /// <returns>risposta del server</returns>
        public virtual System.Byte[] Send(System.Byte[] buffer, int responseTimeout)
        {
            return Send(buffer, 0, buffer.Length, responseTimeout);
        }

        /// <summary>
        /// Invia i dati e riceva la risposta dal server
        /// </summary>
        /// <param name="buffer">stringa da inviare</param>
        /// <param name="index">offset iniziale del buffer</param>
        /// <param name="count">numero di byte da inviare</param>
        /// <returns>risposta del server</returns>
        public virtual System.Byte[] Send(System.Byte[] buffer, int index, int count)
        {
            return Send(buffer, index, count, ResponseTimeout);
        }
        public virtual System.Byte[] Send(System.Byte[] buffer, int index, int count, int responseTimeout)
        {
            // The MemoryStream spans the whole array and is positioned at index, so count bytes
            // from buffer[index] onward are sent. Being seekable, it can be rewound on reconnect.
            using (MemoryStream stream = new MemoryStream(buffer))
            {
                if (index > 0)
                {
                    stream.Seek(index, SeekOrigin.Begin);
                }
                return Send(stream, count, responseTimeout);
            }
        }

        /// <summary>
        /// Invia i dati e riceva la risposta dal server
        /// </summary>
        /// <param name="data">Stream dei dati da inviare</param>
        /// <returns>La risposta dal server</returns>
        public virtual System.Byte[] Send(System.IO.Stream data)
        {
            // The count is the stream's total Length, not the bytes remaining from its current
            // position.
            return Send(data, (int)data.Length, ResponseTimeout);
        }

        public virtual System.Byte[] Send(System.IO.Stream data, int responseTimeout)
        {
            return Send(data, (int)data.Length, responseTimeout);
        }

        /// <summary>
        /// Runs one request-reply exchange on the shared socket and returns the reply bytes. It
        /// loops only to resend after a successful reconnect.
        /// </summary>
        protected virtual System.Byte[] Send(System.IO.Stream data, int count, int responseTimeout)
        {
            // Counts reconnections across loop iterations, so it lives outside the loop body that
            // each continue restarts.
            int retryReconnect = 0;
            while (true)
            {
                // Fresh buffers for each attempt, so a resend never sees bytes from a failed one.
                ResponseState state = new ResponseState();
                DataEventArgs responseEvent = new DataEventArgs(session);

                Boolean reading = false;
                long savePosition = -1;
                // Remembers where the payload starts so a reconnect can rewind and resend it.
                // Non-seekable streams keep -1 and are not rewound.
                if (data.CanSeek)
                {
                    savePosition = data.Position;
                }

                try
                {
                    // ownsSocket is false, so disposing the stream and writer ends the write
                    // without closing the socket still needed to read the reply.
                    using (NetworkStream strm = new NetworkStream(this.socket, false))
                    {
                        using (BinaryWriter writer = new BinaryWriter(strm))
                        {
                            // The header announcing count bytes goes out before the payload.
                            SendProtocolHeader(writer, new MessageHeader(count));
                            CopyData(data, count, writer);
                            writer.Flush();
                        }
                    }

                    long readedBytes = 0;

                    // Read the response header
                    int tmpresizedSize = state.ResponseBuffer.Length * 2 + 8;
                    // Pre-sizes Response to 16384 * 2 + 8 = 32776 bytes so the header and small
                    // replies fit without growing.
                    Array.Resize(ref state.Response, tmpresizedSize);
                    
                    // The flag is true only during the signature read, so a timeout there is
                    // reported as a lost connection.
                    reading = true;
                    readedBytes = ReadData(state, 0, MessageNetwork.MessageSignature.Length, responseTimeout);
                    reading = false;

                    MessageHeader header;
                    // When the first bytes decode as a message header, the rest of the header is
                    // read after them and decoded from the same buffer.
                    if (readedBytes == MessageNetwork.MessageSignature.Length &&
                        DecodeHeader(state.Response, MessageNetwork.MessageSignature.Length, out header))
                    {
                        // HeaderLenght includes the signature already read, so only the remainder
                        // is requested.
                        int headerlenght = header.HeaderLenght - MessageNetwork.MessageSignature.Length;
                        
                        if (ReadData(state, readedBytes, headerlenght, responseTimeout) != headerlenght)
                        {
                            throw new TimeoutException("Timeout recieving header data");
                        }
                        header.DecodeHeader(state.Response);
                        state.Header = header;
                        // Restarts at 0 because setting Header replaced Response with a body-sized
                        // array.
                        readedBytes = 0;
                    }

                    // With a header, exactly DataLength bytes are read. Without one, -1 reads
                    // until the sender goes quiet or disconnects, appending after whatever was
                    // already read.
                    readedBytes += ReadData(state, readedBytes, state.Header == null ? -1 : state.Header.DataLength, responseTimeout);

                    // Trims the growth slack so the returned array holds only received bytes.
                    if (readedBytes != state.Response.Length)
                    {
                        Array.Resize<Byte>(ref state.Response, (int)readedBytes);
                    }

                    // ResponseReceived fires only for a non-empty reply. Otherwise the return
                    // value is whatever responseEvent.Data already held.
                    if (readedBytes > 0)
                    {
                        responseEvent.Data = state.Response;
                        OnResponseReceived(responseEvent);
                    }

                    state.Response = null;

                    return responseEvent.Data;
                }
                catch (TimeoutException tex)
                {
                    // Both branches rethrow a new TimeoutException wrapping the original. Only the
                    // signature-read case gets the lost-connection message.
                    if (reading)
                    {
                        throw new TimeoutException(String.Format("Connessione con il server persa (header). Riprovare"), tex);
                    }
                    else
                    {
                        throw new TimeoutException(tex.Message, tex);
                    }
                }
                catch (System.IO.IOException)
                {
                    // tento la riconnessione
                    if (AutoReconnect && retryReconnect < AutoReconnectRetries)
                    {
                        // Reconnects only when AutoReconnect is on and retries remain. With the
                        // default of one retry, a second IOException in the same call is rethrown.
                        if (this.socket != null)
                        {
                            try
                            {
                                retryReconnect++;
                                // Rewinds the payload to where this attempt started so the resend
                                // transmits it from the same point.
                                if (savePosition != -1)
                                {
                                    data.Seek(savePosition, SeekOrigin.Begin);
                                    data.Position = savePosition;
                                }
                                if (Reconnecting != null)
                                    this.Reconnecting(this, EventArgs.Empty);

                                // Opens a new socket in place of the old one; continue then
                                // resends the whole request.
                                CreateTcpSession();
                                continue;
                            }
                            catch
                            {
                                // non faccio niente, rilancio l'eccezione precedente
                            }
                        }
                    }
                    // Also reached when reconnection itself fails, in which case the original
                    // IOException is rethrown rather than the reconnection error.
                    throw;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Lettura e concatenazione dati nel responseState
        /// </summary>
        /// <param name="responseState"></param>
        /// <param name="startIndex">Indice di partenza nel responseState</param>
        /// <param name="lenght">Lunghezza da leggere</param>
        /// <param name="responseTimeout">Timeout</param>
        /// <returns></returns>
        private long ReadData(ResponseState responseState, long startIndex, long lenght, int responseTimeout)
        {
            // Copies received bytes into Response from startIndex and returns how many were read.
            // A negative lenght reads until nothing arrives within the poll budget or the socket
            // disconnects. A non-negative one must be met, or a TimeoutException is thrown.
            long readedBytes = 0;
            // Free space in Response after startIndex, used to decide when the array must grow
            // before a batch is copied.
            long responseBufferExpansion = responseState.Response.Length - startIndex;
            // Idle poll budget. Each empty poll sleeps 10 ms, so 60000 ms / 10 = 6000 polls
            // approximates the timeout.
            int resposeStep = responseTimeout / 10;
            while (lenght < 0 || readedBytes < lenght)
            {
                if (socket.Available > 0)
                {
                    long buffLen;
                    if (lenght > -1)
                    {
                        // Never asks for more than is still needed or more than the 16384-byte
                        // staging buffer holds.
                        buffLen = System.Math.Min(lenght - readedBytes, responseState.ResponseBuffer.Length);
                    }
                    else
                    {
                        buffLen = responseState.ResponseBuffer.Length;
                    }

                    long responseBatch = System.Math.Min(socket.Available, buffLen);
                    // Receive may return fewer bytes than requested, so the actual count is used
                    // from here on.
                    responseBatch = socket.Receive(responseState.ResponseBuffer, (int)responseBatch, SocketFlags.Partial);
                    // Grows Response when the batch would overflow it. With the 16384-byte staging
                    // buffer, each growth adds 32768 bytes, which covers any single batch.
                    if (responseBufferExpansion < responseBatch)
                    {
                        int incresedLenght;
                        // Below 2 MiB the growth is twice the staging buffer; at or above it, a
                        // fixed 256 KiB.
                        if (responseState.ResponseBuffer.Length < 2097152) // Double if lenght < 2Mb
                        {
                            incresedLenght = responseState.ResponseBuffer.Length * 2;
                        }
                        else
                        {
                            incresedLenght = responseState.ResponseBuffer.Length + 262144; // 256K
                        }
                        responseBufferExpansion += incresedLenght;
                        Array.Resize<byte>(ref responseState.Response, responseState.Response.Length + incresedLenght);
                    }

                    // Concat arrays
                    Array.Copy(responseState.ResponseBuffer, 0,
                            responseState.Response, (int)startIndex, (int)responseBatch);

                    // Any received data resets the idle budget to 6000 polls, about 60 s of
                    // silence, regardless of responseTimeout.
                    resposeStep = 6000;
                    readedBytes += responseBatch;
                    startIndex += responseBatch;
                    responseBufferExpansion -= responseBatch;

                    if (Progress != null)
                    {
                        // lenght is -1 for open-ended reads, so handlers cannot compute a
                        // percentage in that case.
                        Progress(this, new ProgressEventArgs(lenght, readedBytes));
                    }
                }
                else // Prima verifico se sono ancora connesso
                {
                    if (!IsSocketConnected(this.socket))
                    {
                        // A disconnect ends an open-ended read normally but fails a fixed-length
                        // read.
                        if (lenght < 0)
                            break;
                        throw new TimeoutException("Socket disconnected");
                    }
                    resposeStep--;
                    if (resposeStep < 0)
                    {
                        // Once the budget is exhausted, fixed-length reads fail with the byte
                        // counts and open-ended reads return what arrived.
                        if (lenght > -1)
                        {
                            throw new TimeoutException(String.Format("Timeout in ricezione della risposta {0} di {1} bytes ricevuti",
                                readedBytes, lenght));
                        }
                        else
                        {
                            break;
                        }
                    }
                    Thread.Sleep(10);
                }
            }
            return readedBytes;
        }


        /// <summary>
        /// Copia i dati in input sulla stream di destinazione
        /// </summary>
        /// <param name="data">Dati di input</param>
        /// <param name="count">Quantità da copiare. Passando tutti i bytes rimanenti</param>
        /// <param name="destination">Stream di destinazione</param>
        private void CopyData(Stream data, int count, BinaryWriter destination)
        {
            // Copies in 4096-byte chunks until count bytes are written or the source stream ends
            // early.
            while (count > 0)
            {
                const int sendBufSize = 4096;
                byte[] sendBuf = new byte[sendBufSize];
                int length = System.Math.Min(count, sendBufSize);
                length = data.Read(sendBuf, 0, length);
                if (length <= 0)
                {
                    break;
                }
                destination.Write(sendBuf, 0, length);
                count -= length;
            }
        }

        #region Public methods
        /// <summary>
        /// Chiamato quando è presente una risposta dal server
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnResponseReceived(DataEventArgs e)
        {
            if (this.ResponseReceived != null)
                this.ResponseReceived(this, e);
        }
        #endregion
                
        /// <summary>
        /// Closes dispose socket
        /// </summary>
        /// <param name="responseState">The current response state, or null </param>
        /// <remarks>Make a last read for trailing data</remarks>
        private void Close(ResponseState responseState)
        {
            if (reading != null)
            {
                reading = null;
            }
            try
            {
                // Closes the sending side first so the server sees the end of the request while
                // this socket can still read.
                this.socket.Shutdown(SocketShutdown.Send);

                try
                {
                    int readlength = 0;
                    byte[] buffer;
                    bool somethingToSend = false;

                    if (responseState != null)
                    {
                        buffer = responseState.ResponseBuffer;
                    }
                    else
                    {
                        buffer = new Byte[4096];
                    }

                    while (true)
                    {
                        // Waits up to 500000 µs (0.5 s) for readable data. A quiet half-second, or
                        // a zero-byte read when the peer has closed, ends the drain.
                        if (socket.Poll(500000, SelectMode.SelectRead))
                        {
                            readlength = socket.Receive(buffer);
                            if (readlength <= 0)
                            {
                                break;
                            }
                            else
                            {
                                if (responseState != null)
                                {
                                    // Trailing bytes are appended to the caller's Response. With a
                                    // null state they are read and discarded.
                                    Array.Resize<byte>(ref responseState.Response, responseState.Response.Length + readlength);
                                    Array.Copy(buffer, 0,
                                                responseState.Response, responseState.Response.Length - readlength, readlength);
                                }
                                if (!somethingToSend)
                                {
                                    somethingToSend = true;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // The trailing data is raised as a response only when a state was supplied.
                    if (somethingToSend && responseState != null)
                    {
                        OnResponseReceived(new DataEventArgs(this.session, responseState.Response));
                    }
                }
                catch { }
            }
            catch { }
            // Each shutdown and close step swallows its own exceptions so the later steps still
            // run.
            try
            {
                this.socket.Shutdown(SocketShutdown.Both);
            }
            catch { }
            try
            {
                if (this.socket != null)
                    this.socket.Close();
            }
            catch { }
        }

        #region IDisposable Members
        /// <summary>
        /// Chiude la connessione
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Makes repeated Dispose calls do nothing after the first close.
        /// </summary>
        private Boolean disposed = false;
        /// <summary>
        /// Chiude la connessione
        /// </summary>
        /// <param name="disposing">flag di esecuzione su funzione Dispose</param>
        private void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                // Passes no state, so any trailing data drained on close is discarded.
                Close(null);
                disposed = true;
            }
        }


        private IAsyncResult reading = null;
        #endregion

    }
}
