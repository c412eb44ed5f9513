/*
 * Provides the shared header, liveness and keep-alive helpers for socket message classes.
 * SendProtocolHeader writes a signature followed by the protocol version and the data length.
 * DecodeHeader checks that signature on received bytes and builds a MessageHeader from it.
 * IsSocketConnected and SetKeepAlive report failure by returning false.
 */
using System;
namespace LorleTec.Core.Net.SocketServer
{
	using System.IO;
	using System.Net.Sockets;

	/// <summary>
	/// Handlers network operations regarding sending and receiving network messages.
	/// </summary>
	public abstract class MessageNetwork
	{
		public static readonly byte[] MessageSignature = {(byte)'V', (byte)'O', (byte)'M', 0xff};

		private const int BytesPerLong = 4; // 32 bit longs
		private const int BitsPerByte  = 8;

		protected virtual void SendProtocolHeader (BinaryWriter writer, MessageHeader header)
		{ 
			// Only the first three signature bytes are written. The 0xff slot is filled by the
			// protocol version byte, and the length follows it.
			writer.Write (MessageSignature, 0, MessageSignature.Length-1);
			writer.Write ((byte)header.ProtocolVersion);
			writer.Write (header.DataLength);
		}

		protected internal virtual bool DecodeHeader (byte[] rawHeader, long rawHeaderLength, out MessageHeader header) 
		{
			bool validHeader = false;
			header  = null;

			// Positions holding 0xff are skipped during comparison. Byte 3 is read as the protocol
			// version, and bytes past the signature are not examined.
			if (rawHeaderLength >= MessageSignature.Length) {
				validHeader = true;

				// compare the signatures
				for (int i=0; i < MessageSignature.Length; i++) 
					if (MessageSignature[i] != 0xff && rawHeader[i] != MessageSignature[i]) {
						validHeader = false;
						break;
				  }

				if (validHeader) 
					header = new MessageHeader ((char) rawHeader[3]);

			}

			return validHeader;
		}

		protected bool IsSocketConnected(Socket socket) 
		{
			try {
				// Poll returning readable with nothing available means the peer closed the
				// connection.
				if (socket == null || !socket.Connected || (socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0))
					return false;
				else
					return true;
			}
			catch (SocketException)
			{  
				return false;
			}
			catch(ObjectDisposedException)
			{
				return false;
			}
		}

		internal static bool SetKeepAlive (Socket socket, ulong time, ulong interval) 
		{
			try 
			{
				// resulting structure
				ulong[] keepAlive = new ulong[3] {
					(uint) (((time == 0) || (interval == 0)) ? 0 : 1),   //  on or off
					time,                                                // starting time
					interval                                             // interval
				};

				// Each of the three values is packed as four little-endian bytes of its low 32
				// bits. A time of 5000 (0x1388) becomes 0x88, 0x13, 0, 0, and the flag is 0 if
				// either time or interval is 0.
				byte[] inOptionValues = new byte[keepAlive.Length * BytesPerLong];

				// pack kpALiveVals into the byte array
				for (int i=0; i < keepAlive.Length; i++) {
					inOptionValues[i*4+3] = (byte) ((keepAlive[i] >> ((MessageNetwork.BytesPerLong - 1) * MessageNetwork.BitsPerByte)) & 0xff);
					inOptionValues[i*4+2] = (byte) ((keepAlive[i] >> ((MessageNetwork.BytesPerLong - 2) * MessageNetwork.BitsPerByte)) & 0xff);
					inOptionValues[i*4+1] = (byte) ((keepAlive[i] >> ((MessageNetwork.BytesPerLong - 3) * MessageNetwork.BitsPerByte)) & 0xff);
					inOptionValues[i*4  ] = (byte) ((keepAlive[i] >> ((MessageNetwork.BytesPerLong - 4) * MessageNetwork.BitsPerByte)) & 0xff);
				}

				byte[] outOptionValues = BitConverter.GetBytes (0);

				socket.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);   // keep alive
				socket.IOControl (unchecked ((int)0x98000004), inOptionValues, outOptionValues);  // SIO_KEEPALIVE_VALS
			} 
			catch (SocketException) 
			{
				return false;
			} 

			return true;
		}
	}
}
