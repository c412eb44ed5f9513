/*
 * Decides whether a host address is public, and checks internet reach by requesting a fixed web
 * page. IsPublicAddress resolves the host through DNS and tests the result against private,
 * loopback, link-local and 224. prefixes, using IsPrivate172 for the 172.16–172.31 range. It is
 * static and keeps no state. Connect uses only the instance flag connected, which it resets on
 * every call.
 */
using System;
using System.Net;

namespace BriraRa
{
    /// <summary>
    /// Classe che si occupa di gestire il check di connessione
    /// </summary>
    public class ConnectionManager
    {
        /// <summary>
        /// Set only by Connect: false at the start of each attempt, true once a response has
        /// arrived.
        /// </summary>
        bool connected;

        /// <summary>
        /// Classe che si occupa di gestire il check di connessione
        /// </summary>
        public ConnectionManager()
        {

        }

        public static bool IsPublicAddress(string address)
        {
            // Null is rejected with an ArgumentException before any DNS lookup.
            if (address == null) throw new ArgumentException("address");

            // Drops any port suffix, so "example.org:8080" is resolved as "example.org".
            string testAddress = address.Split(':')[0];
            string resolvedAddress = "";

            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(testAddress);

                if (hostEntry != null && hostEntry.AddressList.Length > 0)
                {
                    IPAddress ipAddress = null;

                    // Keeps the first IPv4 address in the list; if there is none, ipAddress ends
                    // as the last address returned.
                    foreach(IPAddress ip in hostEntry.AddressList)
                    {
                        if (ipAddress == null || ipAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                            ipAddress = ip;

                        if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            break;
                    }

                    foreach (byte b in ipAddress.GetAddressBytes())
                        resolvedAddress += b.ToString() + ".";

                    resolvedAddress = resolvedAddress.TrimEnd('.');
                }
                else
                    throw new Exception(string.Format("Cannot resolve host address {0}", testAddress));
            }
            catch
            {
                resolvedAddress = address;
            }

            // The address counts as public only if it matches none of these text prefixes or the 172.16-172.31 range.
            return (!resolvedAddress.StartsWith("192.168.")
                && !resolvedAddress.StartsWith("10.")
                && !resolvedAddress.StartsWith("127.")
                && !resolvedAddress.StartsWith("169.254")
                && !IsPrivate172(resolvedAddress)
                && !resolvedAddress.StartsWith("224."));
        }

        private static bool IsPrivate172(string address)
        {
            string[] parts = address.Split('.');
            int second;
            return parts.Length > 1 && parts[0] == "172"
                && int.TryParse(parts[1], out second) && second >= 16 && second <= 31;
        }

        /// <summary>
        /// Tenta una connessione
        /// </summary>
        /// <returns>True se raggiungibile il server, altrimenti false</returns>
        public bool Connect()
        {
            // A response with nonzero ContentLength gives true. A zero length becomes a
            // WebException, and every error, this one included, reaches the caller as an exception
            // rather than as a false result.
            connected = false;

            try
            {
                WebRequest request = WebRequest.Create("http://www.google.it");

                using(WebResponse response = request.GetResponse())
                {
                    if (response.ContentLength == 0)
                        throw new WebException("Nessun collegamento con la SEDE centrale.\n\nERR_NO_RESPONSE");

                    connected = true;
                }

                return connected;
            }             
            catch(WebException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
