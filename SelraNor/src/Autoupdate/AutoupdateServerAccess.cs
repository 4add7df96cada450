/*
 * Asks an update server whether a newer package exists and wraps the reply in a WebResult. The
 * public ApiCall tries through the stored proxy when one is enabled, and calls the server directly
 * when no proxy is enabled or when the proxied failure is classified as a proxy error. Each
 * attempt builds a JSON update request, POSTs it with a token header, and turns the reply into an
 * UpdateReply or an error message. When the product override INI file exists, it can replace the
 * base address, token and channel, and it can supply a canned reply that skips the network. The
 * file also holds helpers that classify proxy exceptions, pick the update channel and hash machine
 * identifiers into one string.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using BrandingNS;
using Common;
using Common.ComputerUuid;
using Common.Json;
using Common.TextFile;
using Configuration;
using Configuration.Encryption;
using Configuration.Structs;
using Configuration.Store;
using DotNetExt.Https;
using Internationalization;
using SelraNor.NonAutoupdate;
using SelraNor.ToDelete;
using Logging.OP;
using Logging.Shared;
using Logging.Api;
using Microsoft.Win32;
using Exception = System.Exception;

namespace SelraNor.Autoupdate
{
    /// <summary>
    /// Shape of one error body form; ResponseToResult deserializes into it only when the body text
    /// contains both the "ok" and the "error" keys.
    /// </summary>
    public class OKError
    {
        public bool ok;
        public string error;
    }

    public class AutoupdateServerAccess
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public AutoupdateServerAccess()
        {
            // TLS is set up through the shared configurator when the instance is built, so it is
            // in place before any request this instance makes.
            ServicePointManager_SecurityProtocol_Configurator.UseTls();
        }


        
        /// <summary>
        /// Returns the proxied result unless that attempt flagged a proxy error, in which case the
        /// direct result replaces it. For example, with an enabled proxy on port 8080 and an
        /// exception whose text contains ":8080", isProxyError is true and a second call without
        /// proxy is made.
        /// </summary>
        public WebResult ApiCall()
        {
            WebResult webServerResult = new WebResult(true);

            // A null setting is treated like a disabled one, so only the direct call runs.
            ProxyServerSetting proxyServerSetting = new ProxyServerStore().Read();

            bool mustCallWithoutProxy = true;

            if (null != proxyServerSetting && proxyServerSetting.Enabled) {
                bool isProxyError;
                webServerResult = ApiCall(proxyServerSetting, out isProxyError);
                if (!isProxyError) {
                    mustCallWithoutProxy = false;
                }
            }

            if (mustCallWithoutProxy) {
                bool isProxyError;
                webServerResult = ApiCall(null, out isProxyError);
            }
            return webServerResult;
        }

        internal WebResult ApiCall(ProxyServerSetting proxyServerSetting, out bool isProxyError)
        {
            Logger.Debug($">> proxy '{proxyServerSetting}'");

            // Starts as an error, so any path that does not reach a successful ResponseToResult
            // returns IsError true.
            var result = new WebResult(isErrorDefaultValue: true);

            isProxyError = false;
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            // If building the WebProxy throws, the empty catch keeps the plain handler, so the
            // request goes out directly while isProxyError stays false.
            try {
                if (null != proxyServerSetting && proxyServerSetting.Enabled) {
                    httpClientHandler = new HttpClientHandler()
                    {
                        Proxy = new System.Net.WebProxy(proxyServerSetting.ServerNameOrAddress, proxyServerSetting.TcpPort),
                        UseProxy = true,
                    };
                }
            }
            catch {
            }

            Logger.Debug($"Creating HTTP client.");
            using (var httpClient = new HttpClient(httpClientHandler)) {
                Uri baseUri = null;

                string baseUrlAsString = "https://updates.vendor.example";
                string token = ExtraBranding.AutoupdateServer_ClientToken;

                // Base address and token begin as built-in defaults and are passed through
                // IniFile.Improve only when the override file exists.
                if ( System.IO.File.Exists( IniFilePath.ProductOverrideIni ) ) {
                    var iniFile = new IniFile( IniFilePath.ProductOverrideIni );
                    baseUrlAsString = iniFile.Improve( IniFile_KeyName.Autoupdate_BaseUri, baseUrlAsString);
                    token = iniFile.Improve( IniFile_KeyName.Autoupdate_Token, token);
                }

                baseUri = new Uri(baseUrlAsString);

                // Sends the header as scheme "Token" with parameter "token=<value>".
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", "token=" + token);

                string api = "/v1/updates";
                var updateRequestJson = BuildUpdateRequest_ForAutoupdate();
                // Encoding.ASCII turns any non-ASCII character in the JSON into '?'.
                byte[] bytes = Encoding.ASCII.GetBytes(updateRequestJson);
                Uri fullPath = new Uri(baseUri, api);
                httpClient.BaseAddress = fullPath;
                var content = new ByteArrayContent(bytes);

                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                content.Headers.Add("Content-Type", "application/json");

                HttpResponseMessage response = null;

                try {
                    Logger.Debug($"PostAsync started. URL '{httpClient.BaseAddress}' proxy '{proxyServerSetting.ToStringForLogging()}'.");

                    // A non-empty Autoupdate_ResponseJson value is handed to ResponseToResult as
                    // text with a null response, so no request is sent.
                    var iniFile = new IniFile( IniFilePath.ProductOverrideIni );
                    string responseContentFromIniFile = iniFile.Read(IniFile_KeyName.Autoupdate_ResponseJson);

                    if (!string.IsNullOrEmpty(responseContentFromIniFile))
                    {
                        result = ResponseToResult( api, null, responseContentFromIniFile );
                    }
                    else
                    {
                        // Blocks on the task; failures show up as exceptions caught below.
                        response = httpClient.PostAsync(string.Empty, content).Result;
                        Logger.Debug("PostAsync completed.");

                        result = ResponseToResult( api, response, String.Empty) ;
                    }
                }
                catch (Exception e) {
                    Logger.Error("HTTPS POST error.", e);

                    // Marks whether the failure involved the proxy, which tells the public ApiCall
                    // to retry without it.
                    isProxyError = new ExceptionToIsProxyErrorConverter().IsProxyError(e, proxyServerSetting);

                    // Message gains up to two levels of inner exception text, e.g. "Cannot connect
                    // to server. - <inner> - <inner's inner>", while Description holds only the
                    // outer exception's message.
                    result.Message = "Cannot connect to server.";
                    result.Description = e.Message;
                    if (e.InnerException != null) {
                        try {
                            result.Message = result.Message + " - " + e.InnerException.Message;
                        } catch {
                        }
                        if (e.InnerException.InnerException != null) {
                            try {
                                result.Message = result.Message + " - " + e.InnerException.InnerException.Message;
                            } catch {
                            }
                        }
                    }
                }
                finally {
                    // Runs on every path; response is still null when the canned reply was used or
                    // the POST threw.
                    response?.Dispose();
                }
            }

            // The result text goes through EncryptForLogging before it is written to the log.
            Logger.Debug($"<< proxy '{proxyServerSetting}' isProxyError {isProxyError} result '{new Configuration.Encryption.EncryptionForConfigurationFile().EncryptForLogging( result.ToStringForLogging() )}'");

            return result;
        }

        private WebResult ResponseToResult(string apiPath, HttpResponseMessage response, string responseContent)
        {
            var result = new WebResult(true);

            // Non-empty canned text takes priority and is deserialized without touching response,
            // which is null in that case. Otherwise only a success status reads the body, as UTF-8
            // bytes, into an UpdateReply.
            if (!string.IsNullOrEmpty(responseContent) || response.IsSuccessStatusCode) {
                if (string.IsNullOrEmpty(responseContent)) {
                    var bytesAtHttpContent = response.Content.ReadAsByteArrayAsync().Result;
                    responseContent = Encoding.UTF8.GetString(bytesAtHttpContent, 0, bytesAtHttpContent.Length);
                }
                result.IsError = false;
                result.Message = "Success";
                result.Data = CommonJsonConverter.DeserializeObject<UpdateReply>(responseContent);
            }
            else
            {
                string responseBody = response.Content.ReadAsStringAsync().Result;
                try {
                    Logger.Warning($"'{apiPath}' failed and returned '{responseBody}'.");
                    // On a failure status, a body with both "ok" and "error" keys fills only
                    // Message; any other body is read as APIError, filling Message, Status and
                    // Description from Title, Status and Detail.
                    if (responseBody.Contains("\"ok\":") && responseBody.Contains("\"error\":")) {
                        OKError resp = CommonJsonConverter.DeserializeObject<OKError>(responseBody);
                        result.Message = resp.error;
                    }
                    else {
                        var errorResponse = CommonJsonConverter.DeserializeObject<APIError>(responseBody);
                        result.Message = errorResponse.Title;
                        result.Status = errorResponse.Status.ToString();
                        result.Description = errorResponse.Detail;
                        Logger.Warning("Failed " + apiPath + ": Status=" + result.Status + ", Message=" + result.Message + ", Description=" + result.Description);
                    }
                }
                catch (Exception e0) {
                    // If deserialization throws, the raw body becomes the message so the caller
                    // still sees the server text.
                    Logger.Error($"Error in API Processing {apiPath} return value={responseBody}.", e0);
                    result.Message = responseBody;
                }
            }

            var s = $"<< '{apiPath}' result '{result}'";
            // Failed results are logged at error level, successful ones at debug level.
            if (result.IsError) {
                Logger.Error(s);
            } else {
                Logger.Debug(s);
            }

            return result;
        }

        private string BuildUpdateRequest_ForAutoupdate()
        {
            string returnValue = string.Empty;

            var updaterInfo = new UpdateRequest();
            updaterInfo.identifier = "com.quadavia.phishalertbutton1";
            var installedPackage_Identifier = updaterInfo.identifier + ".installer";

            updaterInfo.semver = "1.0.0";
            var channel = new AutoupdateChannelGetter().GetAutoupdateChannel();

            var version = new VersionOfProduct();
            string semver = version.GetVersionOfProduct().ToString(3);
            updaterInfo.installed_packages = new[] {new installed_package() {name = installedPackage_Identifier, semver = semver, channel = channel } };
            returnValue = CommonJsonConverter.SerializeObject(updaterInfo);

            Logger.Debug("<< '" + new EncryptionForConfigurationFile().EncryptForLogging(returnValue) + "'");

            return returnValue;
        }
    }

    internal class ExceptionToIsProxyErrorConverter
    {
        public bool IsProxyError(Exception e, ProxyServerSetting proxyServerSetting)
        {
            bool result = false;
            if (null != e && null != proxyServerSetting) {
                // Matches ":" plus the proxy port anywhere in the exception's full text, including
                // inner exceptions. With port 3128 it looks for ":3128". It returns false whenever
                // the setting is null, so direct calls are never flagged.
                if (e.ToString().Contains( $":{proxyServerSetting.TcpPort}")) {
                    result = true;
                }
            }
            return result;
        }
    }

    internal class AutoupdateChannelGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string GetAutoupdateChannel()
        {
            // Defaults to "release"; the override file's Autoupdate_Channel key can replace it.
            string returnValue = "release";

            if ( System.IO.File.Exists( IniFilePath.ProductOverrideIni ) ) {
                var iniFile = new IniFile( IniFilePath.ProductOverrideIni );
                returnValue = iniFile.Improve( IniFile_KeyName.Autoupdate_Channel, returnValue);
            }

            Logger.Debug("<< '" + returnValue + "'");

            return returnValue;
        }
    }

    internal class MachineUidGetter
    {
        /// <summary>
        /// Joins uuid, MAC and BIOS text as "uuid:mac:bios", lets the quirks step amend the string,
        /// and returns its SHA-1 as computed by the helper. A null BIOS identifier leaves an empty
        /// last segment, e.g. "uuid:mac:".
        /// </summary>
        public string GetMachineUID()
        {
            string uuid = new ComputerUuidStorageInWindowsRegistry().Get().ToString();
            string biosIdentifier = GetBiosIdentifier();
            string mac = GetMacAddress();


            var concatenatedString = $"{uuid}:{mac}:{biosIdentifier}";

            new MachineUid_Quirks().EnrichConcatenatedStringIfNeeded( ref concatenatedString );

            return new Sha1FromStringCalculator().GetSha1FromString(concatenatedString);
        }

        private string GetMacAddress()
        {
            string mac = string.Empty;
            string macAnyNetworkInterface = string.Empty;
            // The fallback is the first non-empty physical address seen. The first interface
            // accepted by the quirks check wins and stops the loop. The result is empty when there
            // are no interfaces.
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (string.IsNullOrEmpty(macAnyNetworkInterface)) {
                    macAnyNetworkInterface = nic.GetPhysicalAddress().ToString();
                }

                if (new MachineUid_Quirks().CanUseMacAddressOfThisNic( nic.Description )) {
                    mac = nic.GetPhysicalAddress().ToString();
                    break;
                }
            }
            if (string.IsNullOrEmpty(mac) && ! string.IsNullOrEmpty(macAnyNetworkInterface)) {
                mac = macAnyNetworkInterface;
            }
            return mac;
        }

        private string GetBiosIdentifier()
        {
            string location = @"Hardware\Description\System";
            string biosVersionValueName = "SystemBiosVersion";
            string biosDateValueName = "SystemBiosDate";

            // Reads the default registry view first and falls back to the 64-bit view only when
            // the version value is missing and the first key opened. It returns "version:date"
            // only when both values exist, otherwise null.
            RegistryKey localMachineX32 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(location);
            string biosIdentifier = null;
            if (localMachineX32 != null) {
                var biosVersionAsObject = localMachineX32.GetValue(biosVersionValueName);
                var biosDateAsObject = localMachineX32.GetValue(biosDateValueName);
                if (biosVersionAsObject == null) {
                    RegistryKey localMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    localMachineX64 = localMachineX64.OpenSubKey(location);
                    if (localMachineX64 != null) {
                        biosVersionAsObject = localMachineX64.GetValue(biosVersionValueName);
                        biosDateAsObject = localMachineX64.GetValue(biosDateValueName);
                        localMachineX64.Close();
                    }
                }
                if (biosVersionAsObject != null && biosDateAsObject != null) {
                    biosIdentifier = $"{biosVersionAsObject.ToString()}:{biosDateAsObject.ToString()}";
                }
                localMachineX32.Close();
            }
            return biosIdentifier;
        }
    }
}
