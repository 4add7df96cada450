/*
 * Writes text to a file of the given name in the user's temp folder, first trying to delete any
 * earlier file there, and returns the file's full path.
 */
using System.IO;

namespace PhishAlert.OP
{
    internal class BestEffortFileCreator
    {
        public string TryCreateFile_GetFilePath(string fileName, string fileContent)
        {
            string filePath = Path.Combine(Path.GetTempPath(), fileName);
            new Common.FileSystem.BestEffortFileManagement().TryDeleteFile(filePath);
            File.WriteAllText(filePath, fileContent);
            return filePath;
        }
    }
}
