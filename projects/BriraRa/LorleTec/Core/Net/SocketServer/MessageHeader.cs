/*
 * Holds a socket message header's protocol version character and payload length; only version 'a'
 * is understood, with an 8-byte header whose length is the 32-bit integer at byte offset 4.
 */
using System;

namespace LorleTec.Core.Net.SocketServer
{
    public class MessageHeader
    {
        public char ProtocolVersion { get; protected set; }
        public int DataLength { get; protected set; }

        public int HeaderLenght
        {
            get
            {
                if (ProtocolVersion == 'a')
                    return 8;

                throw new ArgumentOutOfRangeException(String.Format ("Unknown protocol version '{0}'.", ProtocolVersion));
            }
        }

        public void DecodeHeader(byte[] data)
        {
            // For any other version DataLength is left as it was; BitConverter reads the integer
            // in the machine's byte order.
            if (ProtocolVersion == 'a')
            {
                DataLength = BitConverter.ToInt32(data, 4);
            }
        }

        /// <summary>
        /// A header built this way has version '\0', so HeaderLenght throws and DecodeHeader reads
        /// nothing.
        /// </summary>
        public MessageHeader() : this('\0', 0)
        {
        }

        public MessageHeader(Int32 dataLength)
            : this('a', dataLength)
        {
        }

        public MessageHeader(char protocolVersion)
            : this(protocolVersion, 0)
        {
        }

        public MessageHeader(char protocolVersion, Int32 dataLength)
        {
            ProtocolVersion = protocolVersion;
            DataLength = dataLength;
        }
    }
}
