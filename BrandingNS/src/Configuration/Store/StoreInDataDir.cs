using System.IO;
using BrandingNS;

namespace Configuration.Store
{
    /// <summary>
    /// One text file of the product's data: by default where its symbolic name puts it, or under
    /// the same name in another directory (such as the data directory's backup).
    /// </summary>
    public class StoreInDataDir
    {
        private readonly string filePath;

        /// <param name="productPathSymbolicName">FilesOnly</param>
        public StoreInDataDir(ProductPathSymbolicName productPathSymbolicName)
        {
            filePath = new ProductPaths().GetFilePath(productPathSymbolicName);
        }

        /// <param name="productPathSymbolicName">FilesOnly; only its file name is used.</param>
        public StoreInDataDir(string directory, ProductPathSymbolicName productPathSymbolicName)
        {
            filePath = Path.Combine(directory, new ProductPaths().GetFileName(productPathSymbolicName));
        }

        /// <returns>Null when the file is absent.</returns>
        public string ReadString()
        {
            return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
        }

        /// <summary>
        /// Creates the directory when it is missing and replaces the file.
        /// </summary>
        public void WriteString(string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, text);
        }
    }
}
