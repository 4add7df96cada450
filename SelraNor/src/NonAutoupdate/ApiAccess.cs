/*
 * Reports add-in events to a web API chosen by license key: install, uninstall, initialization and
 * three kinds of report. ApiCall resolves the license key, from the argument or the data-dir file,
 * and checks it. It then runs the proxy-first, direct-fallback sequence that the update client
 * also uses. Each attempt gathers environment details, posts them with caller parameters as a
 * URL-encoded form to an endpoint picked by ApiType, and maps the reply into a WebResult.
 * Successful replies for two event types are decoded into typed objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web;
using BrandingNS;
using Common.Json;
using Common.Outlook;
using Configuration;
using Configuration.KsatInstance;
using Configuration.Store;
using Configuration.Structs;
using DotNetExt.Https;
using Internationalization;
using SelraNor.Autoupdate;
using Logging.Misc;
using Logging.OP;
using Logging.Shared;
using Logging.Api;
using Microsoft.Win32;
using Exception = System.Exception;

namespace SelraNor.NonAutoupdate
{
    public class ApiAccess
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each value maps to an endpoint path in OneApiCall; a value with no case there makes that
        /// method throw ApplicationException.
        /// </summary>
        public enum ApiType
        {
            AddinInstalled,
            AddinUninstalled,
            AddinInitialized,

            ReportSimulated,
            ReportNonSimulated,
            ReportTrainingVideosEmail,


        };

        public ApiAccess()
        {
            ServicePointManager_SecurityProtocol_Configurator.UseTls();
        }


        
        public WebResult ApiCall(ApiType apiType, string licenseKey = null, Dictionary<string, object> parameters = null)
        {
            Logger.Debug($">> '{apiType}'");

            var result = new WebResult(isErrorDefaultValue: true);

            // Only null triggers the file lookup; an empty string is passed on as given.
            if (null == licenseKey) {
                licenseKey = new StoreInDataDir(ProductPathSymbolicName.DATADIR_licenseDOTtxt).ReadString();
            }
            if (null == licenseKey) {
                throw new ApplicationException("License key does not exist.");
            }

            var licenseKeyPlusOptionalKsatInstanceProcessor = new LicenseKeyOrTokenWithOptionalKsatInstance(licenseKey);
            // A key that fails the KSAT-instance check yields an error result with this message,
            // and no request is sent.
            if (!licenseKeyPlusOptionalKsatInstanceProcessor.ContainsKsatInstance()) {
                result.Message = "The license key is not 34 characters long.";
            }
            else {
                result = ApiCall_WithAndWithoutProxyServer(apiType, licenseKey, parameters);
            }

            Logger.Debug($"<< '{apiType}' result '{result}'");

            return result;
        }

        /// <summary>
        /// Returns the proxied result unless it was flagged as a proxy error; with no enabled
        /// proxy, only the direct call runs.
        /// </summary>
        private WebResult ApiCall_WithAndWithoutProxyServer(ApiType apiType, string licenseKey, Dictionary<string, object> parameters)
        {
            WebResult webServerResult = new WebResult(true);

            ProxyServerSetting proxyServerSetting = new ProxyServerStore().Read();

            bool mustCallWithoutProxy = true;

            if (null != proxyServerSetting && proxyServerSetting.Enabled) {
                bool isProxyError;
                webServerResult = OneApiCall(apiType, licenseKey, parameters, proxyServerSetting, out isProxyError);
                if (!isProxyError) {
                    mustCallWithoutProxy = false;
                }
            }

            if (mustCallWithoutProxy) {
                bool isProxyError;
                webServerResult = OneApiCall(apiType, licenseKey, parameters, null, out isProxyError);
            }
            return webServerResult;
        }

        private WebResult OneApiCall(ApiType apiType, string licenseKey, Dictionary<string, object> parameters, ProxyServerSetting proxyServerSetting, out bool isProxyError)
        {
            // The license key is logged only through the masking helper.
            Logger.Debug($">> proxy '{proxyServerSetting.ToStringForLogging()}' '{apiType}' '{new StringForLoggingComputer().GetLicenseKeyOrTokenForLogging(licenseKey)}'");

            var result = new WebResult(isErrorDefaultValue: true);
            isProxyError = false;

            var addinVersion = new VersionOfProduct().GetVersionOfProduct().ToString();
            var osName = GetOSFriendlyName();
            var osVersion = Environment.OSVersion.ToString();
            var osArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x32";
            string outlookVersion = new OutlookDetection().GetOutlookVersion_Major();
            // An empty version string is replaced by a fixed placeholder so the form field is
            // never empty.
            outlookVersion = string.IsNullOrEmpty(outlookVersion) ? "Outlook not installed" : outlookVersion ;
            var languageId = new LanguageIDComputer().GetLanguageIDFromOutlook();
            var machineGuid = GetMachineGuid();

            // A null or empty key throws here, after the environment details are already
            // collected.
            if (string.IsNullOrEmpty(licenseKey)) {
                throw new ApplicationException("No license key provided.");
            }

            HttpClientHandler httpClientHandler = new HttpClientHandler();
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

            string bodyResult;

            Logger.Debug($"Creating HTTP client.");
            using (var httpClient = new HttpClient(httpClientHandler)) {
                // The base address comes from the license key, so different keys can target
                // different servers.
                Uri baseUri = new Uri(new BaseUriGetter().Get(licenseKey));

                string apiName = String.Empty;
                switch (apiType)
                {
                    case ApiType.AddinInstalled:
                        apiName = "addin_installed";
                        break;
                    case ApiType.AddinUninstalled:
                        apiName = "addin_uninstalled";
                        break;
                    case ApiType.AddinInitialized:
                        apiName = "outlook_exe/pab_initialize";
                        break;
                    case ApiType.ReportSimulated:
                        apiName = "outlook_exe/report_simulated";
                        break;
                    case ApiType.ReportNonSimulated:
                        apiName = "outlook_exe/report_non_simulated";
                        break;
                    case ApiType.ReportTrainingVideosEmail:
                        apiName = "outlook_exe/report_non_phishing";
                        break;
                    default:
                        throw new ApplicationException("API type is not valid.");
                }
                Uri apiPath = new Uri(baseUri, apiName);
                httpClient.BaseAddress = apiPath;

                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var form = new Dictionary<string, string>()
                {
                    {"addin_version", addinVersion},
                    {"auth_token", licenseKey},
                    {"os_name", osName},
                    {"os_version", osVersion},
                    {"os_architecture", osArchitecture},
                    {"os_locale", languageId},
                    {"outlook_version", outlookVersion},
                    {"machine_guid", machineGuid},
                };
                // Caller parameters are added after the built-in fields. A null value makes
                // ToString throw, so that key is sent with the literal text "null".
                if (parameters != null) {
                    foreach (var key in parameters.Keys) {
                        try {
                            form.Add(key, parameters[key].ToString());
                        }
                        catch {
                            form.Add(key, "null");
                        }
                    }
                }

                HttpResponseMessage response = null;

                try {
                    var content = new FormUrlEncodedContent(form);
                    // This hand-built string is used only for logging, after masking, and the
                    // actual body is the FormUrlEncodedContent.
                    var httpRequestContent = String.Join("&", form.Select(kvp => String.Format("{0}={1}", HttpUtility.UrlEncode(kvp.Key), HttpUtility.UrlEncode(kvp.Value))).ToArray());

                    Logger.Information($"HTTPS call started. PostAsync. URL '{httpClient.BaseAddress}' proxy '{proxyServerSetting.ToStringForLogging()}' HTTP content '{new Logging.OP.StringForLoggingComputer().GetStringForLogging( httpRequestContent, licenseKey )}'.");

                    response = httpClient.PostAsync(string.Empty, content).Result;

                    Logger.Debug("PostAsync completed.");

                    string responseContent = response.Content.ReadAsStringAsync().Result;


                    // In builds that are not public releases, the raw initialization reply is
                    // saved to a debug file in the data dir.
                    if (apiType == ApiType.AddinInitialized && !new ProductDebug().GetIsInstallerPublicRelease()) {
                        new StoreInDataDir(ProductPathSymbolicName.DATADIR_DebugLogs_AddinInitializedHttpResponseBodyDOTtxt).WriteString( responseContent );
                    }

                    try {
                        Logger.Debug($"HTTPS call ended. Succeeded '{response.IsSuccessStatusCode}'. HTTP StatusCode '{(int)response.StatusCode}' '{response.StatusCode}'. Body '{responseContent}'.");
                    } catch ( Exception e ) {
                        Logger.Error( e );
                    }

                    if (response.IsSuccessStatusCode) {
                        // If the body is not valid JSON, the call still counts as a success, but
                        // Data becomes an empty string.
                        bool success = new TryJsonConvert().TryDeserializeObject(responseContent, out object responseObject);
                        result.IsError = false;
                        result.Message = "Success";
                        result.Data = success ? DecodeData(responseObject.ToString(), apiType) : String.Empty;
                    }
                    else {
                        ApiErrorList responseObject;
                        // Only the first entry of the error list supplies the message. Status
                        // holds the enum name, such as "NotFound", and Description holds the
                        // reason phrase.
                        var success = new TryJsonConvert().TryDeserializeObject<ApiErrorList>( responseContent, out responseObject );
                        string message = String.Empty;
                        if (success && responseObject != null && responseObject.errors != null && responseObject.errors.Count > 0) {
                            message = responseObject.errors[0].message;
                        }

                        result.Message = message;
                        result.Status = response.StatusCode.ToString();
                        result.Description = response.ReasonPhrase;
                    }
                }
                catch (Exception e) {
                    Logger.Error("HTTPS POST error.", e);

                    // Unlike the update client, only the outer exception message is kept here; the
                    // inner messages are not appended.
                    isProxyError = new ExceptionToIsProxyErrorConverter().IsProxyError(e, proxyServerSetting);
                    result.Message = "Cannot connect to server.";
                    result.Description = e.Message;
                }
            }

            Logger.Debug($"<< proxy '{proxyServerSetting.ToStringForLogging()}' isProxyError {isProxyError} result '{result}'");

            return result;
        }

        private string GetOSFriendlyName()
        {
            try
            {
                // Takes the Caption of the first Win32_OperatingSystem object and returns
                // "Unknown" on a null value or any exception.
                var name = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem")
                    .Get()
                    .OfType<ManagementObject>()
                    .Select(x => x.GetPropertyValue("Caption"))
                    .FirstOrDefault();

                return name != null ? name.ToString() : "Unknown";
            }
            catch (Exception)
            {
                return "Unknown";
            }
        }

        private string GetMachineGuid()
        {
            string location = @"SOFTWARE\Microsoft\Cryptography";
            string name = "MachineGuid";

            // Same view fallback as the BIOS lookup: the 64-bit view is tried only when the
            // default key opened but had no value. The result is null when the value is missing,
            // so machine_guid can be sent without a value.
            RegistryKey localMachineX32 = Registry.LocalMachine.OpenSubKey(location);

            string machineGuid = null;
            if (localMachineX32 != null) {
                var v = localMachineX32.GetValue(name);
                if (v == null) {
                    RegistryKey localMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    localMachineX64 = localMachineX64.OpenSubKey(location);
                    if (localMachineX64 != null) {
                        v = localMachineX64.GetValue(name);
                        localMachineX64.Close();
                    }
                }
                if (v != null) {
                    machineGuid = v.ToString();
                }
                localMachineX32.Close();
            }
            return machineGuid;
        }

        private object DecodeData(string jsonAsString, ApiType apiType)
        {
            // Only two event types are decoded into typed objects; for every other type a
            // successful call leaves Data null.
            switch (apiType)
            {
                case ApiType.ReportNonSimulated:
                    return CommonJsonConverter.DeserializeObject<ReportNonSimulated_ForwardInfo>(jsonAsString);
                case ApiType.AddinInitialized:
                    return PabInitializeJsonStruct.FromJsonAsString(jsonAsString);
                default:
                    return null;
            }
        }
    }
}
