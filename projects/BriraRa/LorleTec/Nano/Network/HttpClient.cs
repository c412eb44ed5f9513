/*
 * Downloads HTTP resources with GET requests through System.Net's HttpWebRequest, either returning
 * the body as a string, copying it line by line into a local text file, or copying raw bytes into
 * a file while raising progress events. Each method builds its own request and attaches the stored
 * credentials only when they are set. Error statuses surface as the WebException thrown by
 * GetResponse.
 */
using System.Net;
using System.IO;

namespace LorleTec.Nano.Network
{
    public class HttpClient
    {
        /// <summary>
        /// Null means requests are sent without credentials.
        /// </summary>
        NetworkCredential credentials;

        public HttpClient(NetworkCredential credentials)
        {
            this.credentials = credentials;
        }



        /// <summary>
        /// Reads the whole body into memory, so it suits small pages only.
        /// </summary>
        public string GetPage(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (credentials != null)
            {
                request.Credentials = credentials;
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string content = string.Empty; 
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    content = sr.ReadToEnd();
                    sr.Close(); 
                }
            }
            return content;
        }


        /// <summary>
        /// Line endings are rewritten to the writer's newline, and a final newline is added even if
        /// the body lacked one; an existing file is overwritten.
        /// </summary>
        public void DownloadFileText(string localFileName, string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (credentials != null)
            {
                request.Credentials = credentials;
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream downloadStream = response.GetResponseStream();


            using (StreamReader fileStream = new StreamReader(downloadStream))
            {

                using (StreamWriter sw = new StreamWriter(localFileName))
                {

                    string line = fileStream.ReadLine();

                    while (line != null)
                    {
                        sw.WriteLine(line);
                        line = fileStream.ReadLine();
                    }

                    sw.Close();

                }

                fileStream.Close();

            }

        }



        public void DownloadFileBinary(string localFile, string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (credentials != null)
            {
                request.Credentials = credentials;
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // ContentLength is -1 when the server sends no length, so handlers must accept a
            // negative total.
            OnDownloadProgress(0, response.ContentLength);

            using (Stream stream = response.GetResponseStream())
            {
                using (FileStream outputStream = new FileStream(localFile, FileMode.Create))
                {

                    byte[] buffer = new byte[1024 * 4];

                    // The running total includes the chunk about to be written; a 10000-byte body
                    // read in full 4096-byte chunks reports 0, 4096, 8192, then 10000.
                    int readBytes = stream.Read(buffer, 0, buffer.Length);
                    long totalBytesRead = readBytes;
                    while (readBytes > 0)
                    {

                        OnDownloadProgress(totalBytesRead, response.ContentLength);


                        outputStream.Write(buffer, 0, readBytes);
                        readBytes = stream.Read(buffer, 0, buffer.Length);

                        // The final read returns 0, so the total is unchanged when the loop ends.
                        totalBytesRead += readBytes;
                    }
                    outputStream.Close();
                }


                stream.Close();
            }
        }


        public event DownloadProgessEventHandler DownloadProgress;
        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected virtual void OnDownloadProgress(long bytesDownloaded, long bytesCount)
        {
            if (DownloadProgress != null)
            {
                DownloadProgress(this, bytesDownloaded, bytesCount);
            }
        }
    }
}
