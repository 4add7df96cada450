/*
 * Builds paths derived from the product's data and install directories. Each result ends with a
 * separator except the backup path, which is the data directory with .bak appended as a sibling
 * folder name.
 */
using System;
using System.IO;

namespace BrandingNS
{
    internal class ExoticDirectories
    {
        public string GetDataDir_Parent_Dir()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QuadaVia") + Path.DirectorySeparatorChar;
        }

        public string GetDataDir_Backup_Dir()
        {
            return new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR).TrimEnd(Path.DirectorySeparatorChar) + ".bak";
        }

        public string GetInstallDir_Parent_Dir()
        {
            // The trailing separator is trimmed first because Directory.GetParent on a path ending
            // in a separator returns that same folder rather than its parent.
            return Directory.GetParent(DirectoryPathEndSeparator.TrimEnd(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR))).FullName + Path.DirectorySeparatorChar;
        }

        public string GetDataDir_Parent_Update_ProductName_Dir()
        {
            return Path.Combine(GetDataDir_Parent_Dir(), "Update", Branding.ProductName_WithoutCompany) + Path.DirectorySeparatorChar;
        }
    }
}
