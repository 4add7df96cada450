using System;
using System.IO;
using BrandingNS;
using Xunit;

namespace Security.Tests
{
    public class ProductPathsTests
    {
        private static readonly string Separator = Path.DirectorySeparatorChar.ToString();

        [Fact]
        public void UnderscoresAreFoldersAndDotIsTheExtension()
        {
            var productPaths = new ProductPaths();
            var dataDir = productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR);

            // Directory paths end with the separator.
            Assert.EndsWith(Path.Combine("QuadaVia", "Phish Alert Button") + Separator, dataDir);
            // Each underscore in the symbolic name is one more folder under DATADIR.
            Assert.Equal(dataDir + Path.Combine("Config", "Files", "Default") + Separator, productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR_Config_Files_Default));
            // DOT becomes the extension's dot, and file paths carry no trailing separator.
            Assert.Equal(dataDir + Path.Combine("General", "callhomesettings.xml"), productPaths.GetFilePath(ProductPathSymbolicName.DATADIR_General_callhomesettingsDOTxml));
            Assert.Equal("AddinInitializedHttpResponseBody.txt", productPaths.GetFileName(ProductPathSymbolicName.DATADIR_DebugLogs_AddinInitializedHttpResponseBodyDOTtxt));
            // The directory name is the last folder only.
            Assert.Equal("Phish Alert Button", productPaths.GetDirectoryName(ProductPathSymbolicName.DATADIR));
        }

        [Fact]
        public void FilesAndDirectoriesAreNotMixed()
        {
            var productPaths = new ProductPaths();

            // A file name asked for as a directory throws ArgumentException, and so does the
            // reverse.
            Assert.Throws<ArgumentException>(() => productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR_Cache_pasDOTbin));
            Assert.Throws<ArgumentException>(() => productPaths.GetDirectoryName(ProductPathSymbolicName.INSTALLDIR_poecDOTexe));
            Assert.Throws<ArgumentException>(() => productPaths.GetFilePath(ProductPathSymbolicName.DATADIR_Cache));
            Assert.Throws<ArgumentException>(() => productPaths.GetFileName(ProductPathSymbolicName.INSTALLDIR));
        }
    }
}
