/*
 * Writes a listing of two product directories into TroubleshooterReport\Info\filelist.txt, next to
 * this module. The old file is deleted first because each directory is only appended to it. An
 * existing directory gets a header line, then one line per file in its whole tree, then a blank
 * separator. A directory that does not exist adds nothing. Errors are logged and not thrown,
 * separately for each directory and for the run as a whole.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Logging.Api;
using BrandingNS;
using System.IO;
using Logging.Shared;
using Common.FileSystem;
using Troubleshooter.Operational;

namespace Troubleshooter.Product
{
    /// <summary>
    /// ProductDirectories_Lister
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ProductDirectories_Lister
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Run()
        {
            Logger.Debug(">>");

            try
            {
                // For example, a module in D:\App gives D:\App\TroubleshooterReport\Info.
                var troubleshooterReportDirectoryPath = Path.Combine(new DirectoryOfThisModule().GetDirectoryOfThisModule(), ModulePaths.DirectoryName_TroubleshooterReport, ModulePaths.DirectoryName_Info);
                var filelistTxtFilePath = Path.Combine(troubleshooterReportDirectoryPath, ModulePaths.FileName_filelistDOTtxt);
                Directory.CreateDirectory(troubleshooterReportDirectoryPath);
                new BestEffortFileManagement().TryDeleteFile(filelistTxtFilePath);

                var productPaths = new ProductPaths();
                // The call order sets the order of the blocks in the file.
                DoOneDirectory(filelistTxtFilePath, new ExoticDirectories().GetDataDir_Parent_Update_ProductName_Dir());
                DoOneDirectory(filelistTxtFilePath, productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR));
            }
            catch(Exception exception)
            {
                Logger.Error(exception);
            }

            Logger.Debug("<<");
        }

        void DoOneDirectory(string outputFilePath, string directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    var textLine = new TextLineFromDirectoryPathComputer().GetTextLine(directoryPath);
                    File.AppendAllText(outputFilePath, textLine);

                    // The search covers every subdirectory. GetFiles builds the whole list first;
                    // if it throws, the header stays in the file but the separator is not written.
                    foreach (var filePath in Directory.GetFiles(directoryPath, searchPattern: "*.*", searchOption: SearchOption.AllDirectories))
                    {
                        var fileTextLine = new TextLineFromFilePathComputer().GetTextLine(filePath);
                        File.AppendAllText(outputFilePath, fileTextLine);
                    }

                    // Two newlines end the block, so the next directory's header follows a blank
                    // line.
                    File.AppendAllText(outputFilePath, Environment.NewLine + Environment.NewLine);
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
