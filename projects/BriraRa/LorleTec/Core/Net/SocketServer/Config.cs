namespace LorleTec.Core.Net.SocketServer
{
	/// <summary>
	/// Tuning constants for asynchronous reads: with 10 ms per wait and 6000 retries a read waits
	/// up to 60000 ms, i.e. 60 seconds, before giving up.
	/// </summary>
	static class Config
	{
		// milliseconds to wait, if read operation returns no bytes
		public const int AsyncReadWaitTime = 10;
		// number of retries while waiting for a read operation
		// default wait time is 60 seconds (10ms * 6000)
		public const int AsyncReadWaitRetry = 6000;
	}
}
