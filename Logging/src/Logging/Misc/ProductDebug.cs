using System.IO;
using BrandingNS;

namespace Logging.Misc
{
    /// <summary>
    /// A build is a public release unless INSTALLDIR holds productdebug.xml, which only non-public
    /// builds ship.
    /// </summary>
    public class ProductDebug
    {
        public bool GetIsInstallerPublicRelease()
        {
            return !File.Exists(Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR), ProductFileName.ProductdebugXml));
        }
    }
}
