/*
 * Fixed wait time and retry count for asynchronous socket reads.
 */
namespace LorleTec.Core.Net.SocketServer
{
	internal static class Config
	{
		public const int AsyncReadWaitTime = 10;
		public const int AsyncReadWaitRetry = 6000;
	}
}
