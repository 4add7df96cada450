/*
 * Resolves ProductPathSymbolicName members into absolute paths or bare names by parsing the member
 * name itself. Three underscore-free roots are resolved directly. Every other directory is its
 * root path with the remaining segments appended as folders, and every file is its parent
 * directory path plus the last segment with DOT turned into a period. Directory queries reject
 * members containing DOT and file queries reject members without it, throwing ArgumentException; a
 * name that cannot be resolved yields an empty string.
 */
using System;
using System.IO;
using BrandingNS;
using Common.String;
using Logging.Shared;

namespace BrandingNS
{
    internal class ProductPaths
    {
        /// <param name="productPathSymbolicName">DirectoriesOnly</param>
        /// <returns>AbsolutePathEndsWithDirectorySeparatorChar</returns>
        public string GetDirectoryPath(ProductPathSymbolicName productPathSymbolicName)
        {
            var directoryPath = string.Empty;

            // INSTALLDIR depends on the current process, so it is either the Program Files (x86)
            // folder or the module's own folder.
            if (productPathSymbolicName == ProductPathSymbolicName.INSTALLDIR)
            {
                directoryPath = new InstallDirOrBinariesDir().GetInstallDirOrBinariesDir();
            }
            else if (productPathSymbolicName == ProductPathSymbolicName.INSTALLDIRINPROGRAMFILESX86)
            {
                directoryPath = new InstallDirOrBinariesDir().GetInstallDir_InProgramFilesX86();
            }

            else if (productPathSymbolicName == ProductPathSymbolicName.DATADIR) // Special because it must have trailing separator character.
            {
                directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QuadaVia", Branding.ProductName_WithoutCompany) + Path.DirectorySeparatorChar;
            }

            else if (productPathSymbolicName.ToString().Contains("_")) // Generalized algorithm.
            {
                var productPathSymbolicNameAsString = productPathSymbolicName.ToString();

                if (productPathSymbolicNameAsString.Contains("DOT"))
                {
                    throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof(productPathSymbolicName));
                }

                // Only the first underscore splits off the root, e.g. DATADIR_Config_Files_Default
                // gives root DATADIR and remainder Config_Files_Default.
                var indexOfFirstUnderscore = productPathSymbolicNameAsString.IndexOf("_", StringComparison.OrdinalIgnoreCase);
                var parentDirectorySymbolicName = productPathSymbolicNameAsString.Substring(0, indexOfFirstUnderscore);
                productPathSymbolicNameAsString = productPathSymbolicNameAsString.Substring(indexOfFirstUnderscore + 1);

                ProductPathSymbolicName parsedParentDirectorySymbolicName;
                // For the shown members the root is DATADIR or INSTALLDIR, so the recursive call
                // ends in one of the direct branches above.
                if (Enum.TryParse(parentDirectorySymbolicName, out parsedParentDirectorySymbolicName)) //Recursion on parent directory.
                {
                    // The remainder becomes nested folders with a trailing separator, e.g. the
                    // data directory plus Config, Files and Default, then a separator.
                    directoryPath = new UnderscoredPathToPath().ConvertUnderscoredPathToPath(GetDirectoryPath(parsedParentDirectorySymbolicName), productPathSymbolicNameAsString);
                }
            }

            // Stays empty if the first segment does not parse as a member.
            return directoryPath;
        }

        /// <param name="productPathSymbolicName">FilesOnly</param>
        /// <returns>AbsolutePath</returns>
        public string GetFilePath(ProductPathSymbolicName productPathSymbolicName)
        {
            var filePath = string.Empty;

            var productPathSymbolicNameAsString = productPathSymbolicName.ToString();

            if (!productPathSymbolicNameAsString.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof(productPathSymbolicName));
            }

            // The last underscore splits the parent from the file, e.g.
            // DATADIR_General_callhomesettingsDOTxml gives parent DATADIR_General and file
            // callhomesettingsDOTxml.
            var indexOfLastUnderscore = productPathSymbolicNameAsString.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);
            if (indexOfLastUnderscore >= 0)
            {
                var parentDirectorySymbolicName = productPathSymbolicNameAsString.Substring(0, indexOfLastUnderscore);
                productPathSymbolicNameAsString = productPathSymbolicNameAsString.Substring(indexOfLastUnderscore + 1);

                ProductPathSymbolicName parsedParentDirectorySymbolicName;
                if (Enum.TryParse(parentDirectorySymbolicName, out parsedParentDirectorySymbolicName)) //Recursion on parent directory.
                {
                    // The parent is resolved through GetDirectoryPath, so it must be a directory
                    // member; here it becomes the data directory plus General with a trailing
                    // separator.
                    var parentDirectory = GetDirectoryPath(parsedParentDirectorySymbolicName);
                    // Every DOT becomes a period, giving callhomesettings.xml.
                    var fileName = productPathSymbolicNameAsString.Replace("DOT", ".");
                    filePath = Path.Combine(parentDirectory, fileName);
                }
            }

            // Empty when the name has no underscore or its parent prefix does not parse as a
            // member.
            return filePath;
        }

        /// <param name="productPathSymbolicName">FilesOnly</param>
        /// <returns>FileNameOnly</returns>
        public string GetFileName(ProductPathSymbolicName productPathSymbolicName)
        {
            var fileName = string.Empty;

            var productPathSymbolicNameAsString = productPathSymbolicName.ToString();

            if (!productPathSymbolicNameAsString.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof(productPathSymbolicName));
            }

            // Uses the same split as GetFilePath but never resolves the parent, so no directory
            // lookup or process-name check happens.
            var indexOfLastUnderscore = productPathSymbolicNameAsString.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);
            if (indexOfLastUnderscore >= 0)
            {
                productPathSymbolicNameAsString = productPathSymbolicNameAsString.Substring(indexOfLastUnderscore + 1);
                fileName = productPathSymbolicNameAsString.Replace("DOT", ".");
            }

            return fileName;
        }

        /// <param name="productPathSymbolicName">DirectoriesOnly</param>
        /// <returns>DirectoryNameOnly</returns>
        public string GetDirectoryName(ProductPathSymbolicName productPathSymbolicName)
        {
            var directoryName = string.Empty;

            var productPathSymbolicNameAsString = productPathSymbolicName.ToString();

            // Rejects file members, just as GetDirectoryPath does for underscored names.
            if (productPathSymbolicNameAsString.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof(productPathSymbolicName));
            }

            var indexOfLastUnderscore = productPathSymbolicNameAsString.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);
            if (indexOfLastUnderscore >= 0)
            {
                // Underscored members give their last segment directly, e.g.
                // DATADIR_Config_Files_Default gives Default, without resolving any path.
                directoryName = productPathSymbolicNameAsString.Substring(indexOfLastUnderscore + 1);
            }
            else
            {
                // Root members have no segment to take, so their resolved path is trimmed of its
                // trailing separator and Path.GetFileName returns the last folder name; without
                // the trim it would return an empty string.
                directoryName = Path.GetFileName(GetDirectoryPath(productPathSymbolicName).TrimEnd(Path.DirectorySeparatorChar));
            }

            return directoryName;
        }
    }
}
