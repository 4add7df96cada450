using System;
using System.IO;
using System.Reflection;
using System.Xml;
using BrandingNS;
using Configuration.KsatInstance;
using Configuration.Store;
using Configuration.Structs;
using Internationalization;
using Xunit;

namespace Security.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void TheBaseUriComesFromTheKeysInstanceUnlessTheIniOverridesIt()
        {
            // Thirty-two characters plus a two-letter instance suffix. EU and US select different
            // base URIs.
            var euKey = new string('k', 32) + "EU";
            // An existing override INI would take precedence over the key's instance, so it is
            // removed first.
            File.Delete(new ExoticFiles().GetProductOverrideIniFilePath());

            Assert.Equal("https://eu.vendor.example/api/v1/phishalert/", new BaseUriGetter().Get(euKey));
            Assert.Equal("https://training.vendor.example/api/v1/phishalert/", new BaseUriGetter().Get(new string('k', 32) + "US"));
            // A bare key, a numeric suffix and an unknown suffix all count as having no instance.
            Assert.False(new LicenseKeyOrTokenWithOptionalKsatInstance(new string('k', 32)).ContainsKsatInstance());
            Assert.False(new LicenseKeyOrTokenWithOptionalKsatInstance(new string('k', 32) + "01").ContainsKsatInstance());
            Assert.False(new LicenseKeyOrTokenWithOptionalKsatInstance(new string('k', 32) + "XX").ContainsKsatInstance());

            // NonAutoupdate_BaseUri in the override INI takes precedence over the instance the key
            // names.
            OverrideIni.Write("NonAutoupdate_BaseUri=http://127.0.0.1:1/api/");
            try
            {
                Assert.Equal("http://127.0.0.1:1/api/", new BaseUriGetter().Get(euKey));
            }
            finally
            {
                OverrideIni.Delete();
            }
        }

        [Fact]
        public void StoresReadWhatTheyWroteAndDefaultsWithoutFiles()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var store = new StoreInDataDir(directory, ProductPathSymbolicName.DATADIR_licenseDOTtxt);
            // Before anything is written, the store reads null rather than an empty string.
            Assert.Null(store.ReadString());
            store.WriteString("key");
            Assert.Equal("key", store.ReadString());
            // The store writes exactly one file, license.txt, in the given directory.
            Assert.Equal(Path.Combine(directory, "license.txt"), Directory.GetFiles(directory)[0]);
            Directory.Delete(directory, true);

            // Without the cache directory, the setting store falls back to its defaults.
            var cacheDirectory = new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_Cache);
            if (Directory.Exists(cacheDirectory))
            {
                Directory.Delete(cacheDirectory, true);
            }
            var defaults = new PhishAlertSettingStore().Read();
            // The texts come from Branding and the icon buffers are empty.
            Assert.Equal(Branding.DefaultReportButtonText, defaults.pabInitializeJsonStruct.report_button_text);
            Assert.Equal(Branding.DefaultReportGroupText, defaults.pabInitializeJsonStruct.report_group_text);
            Assert.Empty(defaults.Icon16ImageBuffer);

            // Only some fields are given. The rest fall back to the Branding defaults after the
            // round trip, while nested localized terms and the icon bytes are kept.
            var setting = new PhishAlertSetting(PabInitializeJsonStruct.FromJsonAsString("{\"report_button_text\":\"Report\",\"PABLocalizedTerms\":{\"PABv2\":{\"FooterNotifications\":{\"Complete\":\"Done\"}}}}"));
            setting.Icon32ImageBuffer = new byte[] { 1, 2, 3 };
            new PhishAlertSettingStore().Write(setting);
            var read = new PhishAlertSettingStore().Read();
            Assert.Equal("Report", read.pabInitializeJsonStruct.report_button_text);
            Assert.Equal(Branding.DefaultReportGroupText, read.pabInitializeJsonStruct.report_group_text);
            Assert.Equal("Done", read.pabInitializeJsonStruct.PABLocalizedTerms.PABv2.FooterNotifications.Complete);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Icon32ImageBuffer);
            Directory.Delete(cacheDirectory, true);
        }

        [Fact]
        public void TheProxyFileHoldsHostAndPort()
        {
            var proxyStore = new StoreInDataDir(ProductPathSymbolicName.DATADIR_proxyDOTtxt);
            try
            {
                // A trailing CRLF is trimmed, and host and port are split at the colon.
                proxyStore.WriteString("proxy.example:8080\r\n");
                var proxy = new ProxyServerStore().Read();
                Assert.True(proxy.Enabled);
                Assert.Equal("proxy.example", proxy.ServerNameOrAddress);
                Assert.Equal(8080, proxy.TcpPort);

                // A host without a port reads as no proxy at all.
                proxyStore.WriteString("proxy.example");
                Assert.Null(new ProxyServerStore().Read());
            }
            finally
            {
                File.Delete(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_proxyDOTtxt));
            }
            // No file also reads as null.
            Assert.Null(new ProxyServerStore().Read());
        }

        [Fact]
        public void EmailFormatsAreReadWithoutRegardToCase()
        {
            // Matching ignores case. Null or an unknown text gives msg.
            Assert.Equal(EmailFormat_Json.eml, EmailFormat_Json_Methods.FromString("EML"));
            Assert.Equal(EmailFormat_Json.msg, EmailFormat_Json_Methods.FromString(null));
            Assert.Equal(EmailFormat_Json.msg, EmailFormat_Json_Methods.FromString("1"));
        }

        [Fact]
        public void TextsComeInTheLanguageWithEnglishAndTestFallbacks()
        {
            // A regional culture falls back to its language, and an unknown language falls back to
            // English. x-test prefixes the English text with XX.
            Assert.Equal("Vielen Dank!", new I18n("de-AT").Get(StringID.CongratulationsDialog_Title));
            Assert.Equal("Thank you!", new I18n("fr-FR").Get(StringID.CongratulationsDialog_Title));
            Assert.Equal("XXThank you!", new I18n("x-test").Get(StringID.CongratulationsDialog_Title));
            // Every ID needs a non-empty German and English text.
            foreach (StringID stringID in Enum.GetValues(typeof(StringID)))
            {
                Assert.False(string.IsNullOrEmpty(new I18n("de").Get(stringID)));
                Assert.False(string.IsNullOrEmpty(new I18n("en").Get(stringID)));
            }

            // A text that has no German entry is shown in English.
            var texts = (XmlDocument)typeof(TranslatedStringsXml).GetField("XmlDocument", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var germanTexts = texts.SelectSingleNode("/Data/Languages/Language[@ID='de']");
            // The document is a static field shared by every I18n, so the removed node must be put
            // back whatever happens.
            var german = germanTexts.RemoveChild(germanTexts.SelectSingleNode("String[@ID='ErrorSendingEmail']"));
            try
            {
                Assert.Equal("The report could not be sent: ", new I18n("de").Get(StringID.ErrorSendingEmail));
            }
            finally
            {
                germanTexts.AppendChild(german);
            }

            // The texts' file may be saved with a byte-order mark.
            Assert.NotNull(XmlDocumentFromUtf8FileFromResourceLoader.Load(typeof(ConfigurationTests).Assembly, "Security.Tests.ByteOrderMark.xml"));
        }
    }

    /// <summary>
    /// poeProductOverride.ini beside INSTALLDIR, which here is the tests' own folder.
    /// </summary>
    internal static class OverrideIni
    {
        public static void Write(params string[] lines)
        {
            // The [Override] header comes first, and every line, the last included, ends with the
            // platform newline.
            File.WriteAllText(new ExoticFiles().GetProductOverrideIniFilePath(), "[Override]" + Environment.NewLine + string.Join(Environment.NewLine, lines) + Environment.NewLine);
        }

        public static void Delete()
        {
            File.Delete(new ExoticFiles().GetProductOverrideIniFilePath());
        }
    }
}
