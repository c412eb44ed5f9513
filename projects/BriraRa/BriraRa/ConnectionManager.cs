/*
 * Decides whether an address lies outside the private ranges, and probes internet access with one
 * HTTP request. IsPublicAddress drops any port, resolves the host through DNS, turns the chosen
 * address back into dotted text and tests it against fixed prefixes. If resolution fails, it tests
 * the raw input instead. Connect records its outcome in the connected field.
 */
namespace BriraRa {
    using System;
    using System.Net;
    using System.Net.Sockets;

    public class ConnectionManager {
        bool connected = false;
        public ConnectionManager() {}

        /// <summary>
        /// Strips any ":port" suffix, resolves the name and tests the first IPv4 address by text
        /// prefix; of 172.x only the private 172.16-172.31 range is excluded. Null input throws.
        /// </summary>
        public static bool IsPublicAddress(string address) {
            if (address == null)
                throw new ArgumentException("address");

            string[] parts = address.Split(':');
            string text = parts[0];
            string host = "";

            //Ricava una pseudo-ip
            try {
                IPHostEntry ipEntry = Dns.GetHostEntry(text);
                if (ipEntry != null && ipEntry.AddressList.Length > 0) {
                    IPAddress ip = null;
                    //Cerca la prima con formato V4
                    foreach (IPAddress i in ipEntry.AddressList) {
                        // Keeps the first entry and replaces it until an IPv4 one turns up: for
                        // [IPv6 a, IPv4 b] it ends on b. With no IPv4 entry it ends on the last
                        // one, whose joined bytes match none of the prefixes.
                        if (ip == null || ip.AddressFamily != AddressFamily.InterNetwork)
                            ip = i;
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                            break;
                    }

                    //Crea la host string

                    foreach (byte b in ip.GetAddressBytes())
                        host += b.ToString() + ".";
                    host = host.TrimEnd('.');
                } else
                    throw new Exception(string.Format("Cannot resolve host address {0}", text));
            } catch {
                host = address;
            }
            return (!host.StartsWith("192.168.")
                    && !host.StartsWith("10.")
                    && !host.StartsWith("127.")
                    && !host.StartsWith("169.254")
                    && !IsPrivate172(host)
                    && !host.StartsWith("224."));
        }

        private static bool IsPrivate172(string address) {
            string[] parts = address.Split('.');
            int second;
            return parts.Length > 1 && parts[0] == "172"
                && int.TryParse(parts[1], out second) && second >= 16 && second <= 31;
        }

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        public bool Connect() {

            connected = false;

            try {

                WebRequest wReq = WebRequest.Create("http://www.google.it");

                using (WebResponse wResp = wReq.GetResponse()) {
                    // Only an explicit zero length counts as no link; an unknown length of -1 is
                    // accepted.
                    if (wResp.ContentLength == 0)
                        throw new WebException("Nessun collegamento con la SEDE centrale.\n\nERR_NO_RESPONSE");
                    else
                        connected = true;
                }

                return connected;
            } catch (WebException ex) {
                throw ex;
            } catch (Exception ex) {
                throw ex;
            }
        }
    }
}
