using System.IO;

namespace PhishAlert.OP
{
    internal class BestEffortFileCreator
    {
        /// <summary>
        /// Overwrites any existing file of that name in the temp folder. A write failure throws to
        /// the caller, unlike the delete.
        /// </summary>
        public string TryCreateFile_GetFilePath(string fileName, string fileContent)
        {
            string psw_prefixedJsonFilePath = Path.Combine(Path.GetTempPath(), fileName);
            new Common.FileSystem.BestEffortFileManagement().TryDeleteFile(psw_prefixedJsonFilePath);
            File.WriteAllText(psw_prefixedJsonFilePath, fileContent);
            return psw_prefixedJsonFilePath;
        }
    }
}
