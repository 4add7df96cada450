using BrandingNS;
using Configuration.Structs;

namespace Configuration.Store
{
    /// <summary>
    /// The proxy that setup was given, kept in proxy.txt as "host:port".
    /// </summary>
    public class ProxyServerStore
    {
        /// <returns>Null when there is no proxy file or it holds no host and port.</returns>
        public ProxyServerSetting Read()
        {
            var text = new StoreInDataDir(ProductPathSymbolicName.DATADIR_proxyDOTtxt).ReadString()?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // The port follows the last colon, so a host given as an IPv6 address keeps its own.
            var indexOfColon = text.LastIndexOf(':');
            int tcpPort;
            if (indexOfColon <= 0 || !int.TryParse(text.Substring(indexOfColon + 1), out tcpPort) || tcpPort <= 0 || tcpPort > System.Net.IPEndPoint.MaxPort)
            {
                return null;
            }

            return new ProxyServerSetting
            {
                Enabled = true,
                ServerNameOrAddress = text.Substring(0, indexOfColon),
                TcpPort = tcpPort,
            };
        }
    }
}
