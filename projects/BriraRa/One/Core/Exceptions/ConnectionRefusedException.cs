using System;
using System.Net.Sockets;

namespace One.Core.Exceptions
{
    /// <summary>
    /// Represents an exception when connection is refused
    /// </summary>
    public class ConnectionRefusedException : WarningException
    {
        /// <summary>
        /// Building new exception
        /// </summary>
        public ConnectionRefusedException()
            : base("Connessione ad Internet assente.\r\n\nControllare o modificare i parametri di connessione")
        {

        }

        /// <summary>
        /// Building new exception 
        /// </summary>
        /// <param name="address">Target address</param>
        /// <param name="port">Target port</param>
        public ConnectionRefusedException(string address, int port)
            : this(address, port, null)
        {            
        }

        /// <summary>
        /// Building new exception with an inner exception
        /// </summary>
        /// <param name="address">Target address</param>
        /// <param name="port">Target port</param>
        /// <param name="innerException">Diagnostic Inner exception</param>
        public ConnectionRefusedException(string address, int port, Exception innerException)
            : base(FormatMessage(address, port), innerException)
        {
        }

        static string FormatMessage(string address, int port)
        {
            // A null address formats as empty text, giving "(:8080)".
            return string.Format("Connessione ad Internet assente.\r\n\nControllare o modificare i parametri di connessione ({0}:{1}).", address, port);
        }
    }
}
