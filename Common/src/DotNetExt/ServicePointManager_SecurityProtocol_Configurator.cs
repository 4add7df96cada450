using System.Net;

namespace DotNetExt.Https
{
    public static class ServicePointManager_SecurityProtocol_Configurator
    {
        /// <summary>
        /// .NET Framework 4.8 may still offer only old protocols by default, which the servers
        /// refuse; TLS 1.2 is added to what is allowed.
        /// </summary>
        public static void UseTls()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
    }
}
