using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using BrandingNS;
using Common.DateTime;
using Configuration.Store;
using Configuration.Structs;
using Logging.Api;

namespace SelraNor.Operational
{
    /// <summary>
    /// Fills a fresh setting's ribbon icons from the URLs it names. While a URL is the one of the
    /// cached setting, the cached image is kept, so the icons are fetched only when they change.
    /// </summary>
    public class PhishAlertSetting_ImageImprover
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ImproveImagesIfNeeded(ref PhishAlertSetting phishAlertSetting)
        {
            Logger.Debug(">>");

            var cachedPhishAlertSetting = new PhishAlertSettingStore().Read();
            var wasFetched = false;

            phishAlertSetting.Icon16ImageBuffer = GetImage(phishAlertSetting.pabInitializeJsonStruct.icon16, cachedPhishAlertSetting.pabInitializeJsonStruct.icon16, cachedPhishAlertSetting.Icon16ImageBuffer, ref wasFetched);
            phishAlertSetting.Icon32ImageBuffer = GetImage(phishAlertSetting.pabInitializeJsonStruct.icon32, cachedPhishAlertSetting.pabInitializeJsonStruct.icon32, cachedPhishAlertSetting.Icon32ImageBuffer, ref wasFetched);

            if (wasFetched)
            {
                new StoreInDataDir(ProductPathSymbolicName.DATADIR_Cache_mtimeofiDOTbin).WriteString(new Rfc3339Iso8601DateTimeConversion().ToString(System.DateTime.UtcNow));
            }

            Logger.Debug($"<< fetched {wasFetched} icon16 {phishAlertSetting.Icon16ImageBuffer.Length} bytes icon32 {phishAlertSetting.Icon32ImageBuffer.Length} bytes");
        }

        /// <returns>Empty when there is no URL or the image can't be fetched; the ribbon then shows
        /// its own icon.</returns>
        private byte[] GetImage(string url, string cachedUrl, byte[] cachedImage, ref bool wasFetched)
        {
            if (string.IsNullOrEmpty(url))
            {
                return new byte[0];
            }

            if (url == cachedUrl && cachedImage.Length > 0)
            {
                return cachedImage;
            }

            try
            {
                var httpClientHandler = new HttpClientHandler();
                var proxyServerSetting = new ProxyServerStore().Read();
                if (proxyServerSetting != null && proxyServerSetting.Enabled)
                {
                    httpClientHandler.Proxy = new WebProxy(proxyServerSetting.ServerNameOrAddress, proxyServerSetting.TcpPort);
                    httpClientHandler.UseProxy = true;
                }

                using (var httpClient = new HttpClient(httpClientHandler))
                {
                    var image = httpClient.GetByteArrayAsync(url).Result;
                    wasFetched = true;
                    return image;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"[AcknowledgedException] Could not fetch the image '{url}'.", ex);
                return new byte[0];
            }
        }
    }
}
