/*
 * Describes the fixed header in front of a socket message: a one-character protocol version and
 * the length of the data that follows.
 */
namespace LorleTec.Core.Net.SocketServer
{
    using System;

    public class MessageHeader
    {
        /// <summary>
        /// Version (char)0 is not recognized, so reading HeaderLenght on such a header throws.
        /// </summary>
        public MessageHeader()
            : this((char)0, 0)
        {
        }

        public MessageHeader(int dataLength)
            : this('a', dataLength)
        {
        }

        public MessageHeader(char protocolVersion)
            : this(protocolVersion, 0)
        {
        }

        public MessageHeader(char protocolVersion, int dataLength)
        {
            this.ProtocolVersion = protocolVersion;
            this.DataLength = dataLength;
        }

        public char ProtocolVersion { get; protected set; }

        public int DataLength { get; protected set; }

        public int HeaderLenght
        {
            get
            {
                if (this.ProtocolVersion == 'a')
                {
                    // signature (int), data lenght (int)
                    return 8;
                }

                throw new ArgumentOutOfRangeException(string.Format("Unknown protocol version '{0}'.", this.ProtocolVersion));
            }
        }

        /// <summary>
        /// For version 'a' the length is read from bytes 4 to 7 in the machine's byte order,
        /// skipping the signature; for any other version DataLength is left unchanged.
        /// </summary>
        public void DecodeHeader(byte[] data)
        {
            if (this.ProtocolVersion == 'a')
            {
                this.DataLength = BitConverter.ToInt32(data, 4);
            }
        }
    }
}
