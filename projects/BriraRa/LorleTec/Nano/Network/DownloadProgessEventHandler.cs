/*
 * Progress callback reporting bytes downloaded so far against the total.
 */
namespace LorleTec.Nano.Network
{
	public delegate void DownloadProgessEventHandler(object sender, long bytesDownloaded, long bytesCount);
}
