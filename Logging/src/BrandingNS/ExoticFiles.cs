/*
 * Gives the path of the override .ini file in the parent folder of the install directory that
 * ExoticDirectories resolves.
 */
using System.IO;
using Common.String;
using Logging.Shared;

namespace BrandingNS
{
    internal class ExoticFiles
    {
        public string GetProductOverrideIniFilePath()
        {
            return Path.Combine(new ExoticDirectories().GetInstallDir_Parent_Dir(), "poeProductOverride.ini");
        }
    }
}
