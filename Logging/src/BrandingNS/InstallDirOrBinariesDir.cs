/*
 * Chooses the product's base directory. It uses a fixed folder under Program Files (x86) when the
 * current process is rundll32, powershell or the installer handler, and otherwise the directory
 * that DirectoryOfThisModule reports.
 */
using System;
using System.IO;
using Logging.Shared;

namespace BrandingNS
{
    internal class InstallDirOrBinariesDir
    {
        public string GetInstallDirOrBinariesDir()
        {
            if (ShouldPreferInstallDir())
            {
                return GetInstallDir_InProgramFilesX86();
            }

            return GetBinariesDir();
        }

        public string GetInstallDir_InProgramFilesX86()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "QuadaVia", Branding.ProductName_WithoutCompany) + Path.DirectorySeparatorChar;
        }

        public bool ShouldPreferInstallDir()
        {
            // Names are compared case-insensitively against the cached process name, which has no
            // extension, so the extension is stripped from the installer handler's file name
            // before comparing.
            return CurrentProcessName_Cached.Get().Equals("rundll32", StringComparison.OrdinalIgnoreCase) ||
                   CurrentProcessName_Cached.Get().Equals("powershell", StringComparison.OrdinalIgnoreCase) ||
                   CurrentProcessName_Cached.Get().Equals(Path.GetFileNameWithoutExtension(ProductFileName.InstallerHandlerExe), StringComparison.OrdinalIgnoreCase);
        }

        public string GetBinariesDir()
        {
            return new DirectoryOfThisModule().GetDirectoryOfThisModule();
        }
    }
}
