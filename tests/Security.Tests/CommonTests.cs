using System;
using System.IO;
using System.Reflection;
using Common.AssemblyBindingRedirect;
using Common.ComputerUuid;
using Common.DateTime;
using Common.FileSystem;
using Common.Json;
using Common.Outlook;
using Common.String;
using Common.TextFile;
using Common.WindowsRegistry;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
    public class CommonTests
    {
        [Fact]
        public void StringsAreCutAndReplacedBetweenMarkers()
        {
            // GetStringBetween uses the first pair of markers. A missing end marker yields the
            // rest of the text, unless the fourth argument is false, which yields an empty string.
            var extractor = new ExtractorFromString();
            Assert.Equal("b", extractor.GetStringBetween("a[b]c[d]", "[", "]"));
            Assert.Equal("bc", extractor.GetStringBetween("a[bc", "[", "]"));
            Assert.Equal(string.Empty, extractor.GetStringBetween("a[bc", "[", "]", false));
            // The rest keeps the separator at its start. With true, a text without the separator
            // gives the whole text and an empty rest.
            Assert.Equal(Tuple.Create("k", "=v=w"), extractor.SplitFirst_RestBeginsWithSeparator("k=v=w", "="));
            Assert.Equal(Tuple.Create("k", string.Empty), extractor.SplitFirst_RestBeginsWithSeparator("k", "=", true));
            // The last separator splits the text and belongs to neither part.
            Assert.Equal(Tuple.Create("a.b", "c"), extractor.SplitRest_LastStartsAfterSeparator("a.b.c", "."));
            // A length past the end gives the whole text instead of throwing.
            Assert.Equal("abc", extractor.GetEnd_Nothrow("abc", 5));

            // Only the first marked span is replaced. A missing end marker replaces up to the end
            // of the text, and a missing start marker leaves the text unchanged.
            var replacer = new StringReplacer();
            Assert.Equal("a[X]c[d]", replacer.ReplaceStringBetween("a[b]c[d]", "[", "]", "X"));
            Assert.Equal("a[X", replacer.ReplaceStringBetween("a[bc", "[", "]", "X"));
            Assert.Equal("abc", replacer.ReplaceStringBetween("abc", "[", "]", "X"));
            // A count past the end replaces up to the end: from index 1, "bc" becomes "X".
            Assert.Equal("aX", replacer.ReplaceAt("abc", 1, 10, "X"));
        }

        [Fact]
        public void IniFileKeysAreFoundOnlyAfterALineBreak()
        {
            var filePath = Path.GetTempFileName();
            File.WriteAllText(filePath, "LanguageID=de\n[Override]\nAutoupdate_Channel=beta\nHttpTimeout_Minutes=7\nAutoupdate_AllowTestDigitalSignature=True\n");
            try
            {
                var iniFile = new IniFile(filePath);
                // LanguageID stands at the very start of the file with no line break before it, so
                // it is not found and reads as empty.
                Assert.Equal(string.Empty, iniFile.Read(IniFile_KeyName.LanguageID));
                Assert.Equal("beta", iniFile.Read(IniFile_KeyName.Autoupdate_Channel));
                // ImproveInteger gives the file's value when the key is present and the passed
                // default otherwise.
                Assert.Equal(7, iniFile.ImproveInteger(IniFile_KeyName.HttpTimeout_Minutes, 1));
                Assert.Equal(1, iniFile.ImproveInteger(IniFile_KeyName.LdapTimeout_Minutes, 1));
                // Read_AsBool and ImproveBoolean read the same "True" differently: false from the
                // first, true from the second.
                Assert.False(iniFile.Read_AsBool(IniFile_KeyName.Autoupdate_AllowTestDigitalSignature));
                Assert.True(iniFile.ImproveBoolean(IniFile_KeyName.Autoupdate_AllowTestDigitalSignature, false));
            }
            finally
            {
                File.Delete(filePath);
            }
        }

        [Fact]
        public void Rfc3339TextIsUtcToTheSecond()
        {
            var conversion = new Rfc3339Iso8601DateTimeConversion();
            // Milliseconds are dropped, so 03:04:05.678 becomes 03:04:05Z and the round trip loses
            // them.
            var text = conversion.ToString(new System.DateTime(2020, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc));

            Assert.Equal("2020-01-02T03:04:05Z", text);
            Assert.True(conversion.TryParse(text, out var parsed));
            Assert.Equal(new System.DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), parsed);
            Assert.Equal(DateTimeKind.Utc, parsed.Kind);
            // Only UTC times are accepted; a local time throws ArgumentException.
            Assert.Throws<ArgumentException>(() => conversion.ToString(System.DateTime.Now));
            // An explicit offset instead of Z is refused, and the out value is then
            // DateTime.MinValue.
            Assert.False(conversion.TryParse("2020-01-02T03:04:05+01:00", out parsed));
            Assert.Equal(System.DateTime.MinValue, parsed);
        }

        [Fact]
        public void RegistryValuesAreWrittenAndReadBack()
        {
            // A new GUID subkey for each run ensures the value cannot exist beforehand.
            var keyName = @"Software\Security.Tests\" + Guid.NewGuid();
            var registryValue = new RegistryValue(RegistryView.Default);

            Assert.False(registryValue.Exists(keyName, "value"));
            registryValue.Write(keyName, "value", "text");
            Assert.True(registryValue.Exists(keyName, "value"));
            Assert.Equal("text", registryValue.Read(keyName, "value"));
        }

        [Fact]
        public void TheComputerUuidIsKeptAndAGarbledOneReplaced()
        {
            // Get creates the UUID on first use and returns the same one after that.
            var storage = new ComputerUuidStorageInWindowsRegistry();
            var first = storage.Get();
            Assert.NotEqual(Guid.Empty, first);
            Assert.Equal(first, storage.Get());

            // Overwriting the stored value with text that is not a GUID makes Get create and keep
            // a new one.
            new RegistryValue(RegistryView.Default).Write(@"Software\Classes\kb4cuuid.1\CLSID", "kb4cuuid", "garbled");
            var replaced = storage.Get();
            Assert.NotEqual(first, replaced);
            Assert.Equal(replaced, storage.Get());
        }

        [Fact]
        public void OnlyListedAssembliesAreRedirected()
        {
            Assert.Contains("Newtonsoft.Json", new AssemblyBindingRedirect().GetListOfDllsToRedirect());

            // A listed name is resolved whatever version is asked for, here 99.0.0.0.
            var redirected = AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Newtonsoft.Json, Version=99.0.0.0, Culture=neutral, PublicKeyToken=30ad4fe6b2a6aeed"));
            Assert.Equal("Newtonsoft.Json", redirected.GetName().Name);
            // Resource assemblies, unlisted names and names in another case all give null, which
            // leaves the request unresolved.
            Assert.Null(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("Newtonsoft.Json.resources, Version=13.0.0.0, Culture=de")));
            Assert.Null(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("NotListed, Version=1.0.0.0, Culture=neutral")));
            Assert.Null(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("newtonsoft.json, Version=13.0.0.0, Culture=neutral")));
        }

        [Fact]
        public void BestEffortFileWorkDoesWhatItCanWithoutThrowing()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var source = Path.Combine(root, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "top.txt"), "top");
            File.WriteAllText(Path.Combine(source, "sub", "deep.txt"), "deep");
            var management = new BestEffortFileManagement();

            var copy = Path.Combine(root, "copy");
            // Only files directly in source are copied; the sub folder is not created in the copy.
            management.TryCopyFilesInDirectoryRecursive(source, "*", copy);
            Assert.True(File.Exists(Path.Combine(copy, "top.txt")));
            Assert.False(Directory.Exists(Path.Combine(copy, "sub")));

            // A missing source gives false, while deleting a missing file counts as success.
            Assert.False(management.TryCopyFile(Path.Combine(root, "missing.txt"), Path.Combine(root, "x.txt")));
            Assert.True(management.TryDeleteFile(Path.Combine(root, "missing.txt")));
            Assert.True(management.TryDeleteFile(Path.Combine(copy, "top.txt")));

            // The target folder already exists here and is empty, and the whole tree still moves
            // into it.
            management.TryMoveDirectory(source, copy);
            Assert.True(File.Exists(Path.Combine(copy, "sub", "deep.txt")));
            Assert.False(Directory.Exists(source));

            // A trailing separator on the path is accepted.
            management.TryDeleteDirectoryRecursive(root + Path.DirectorySeparatorChar);
            Assert.False(Directory.Exists(root));
        }

        [Fact]
        public void MalformedJsonGivesFalseInsteadOfThrowing()
        {
            var tryJsonConvert = new TryJsonConvert();

            // Malformed input gives false and a null out value instead of an exception.
            Assert.False(tryJsonConvert.TryDeserializeObject("{ not json", out object nothing));
            Assert.Null(nothing);
            Assert.True(tryJsonConvert.TryDeserializeObject("[1, 2]", out int[] numbers));
            Assert.Equal(new[] { 1, 2 }, numbers);
        }

        [Fact]
        public void OutlookIsNotFoundWhereThereIsNoCom()
        {
            // Without COM, no version is found, and null comes back rather than an exception.
            Assert.Null(new OutlookDetection().GetOutlookVersion_Major());
        }
    }
}
