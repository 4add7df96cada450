/*
 * Names of the report folder, its Info subfolder and the listing file, which
 * ProductDirectories_Lister joins into TroubleshooterReport\Info\filelist.txt.
 */
using System.Diagnostics.CodeAnalysis;
using Common.FileSystem;

namespace Troubleshooter.Operational
{
    [ExcludeFromCodeCoverage]
    internal class ModulePaths
    {
        public const string DirectoryName_TroubleshooterReport = "TroubleshooterReport";
        public const string DirectoryName_Info = "Info";
        public const string FileName_filelistDOTtxt = "filelist.txt";
    }
}
