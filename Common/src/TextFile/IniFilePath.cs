/*
 * Computes the product override INI path once, when the type is first used.
 */
using BrandingNS;

namespace Common.TextFile
{
    public class IniFilePath
    {
        public static readonly string ProductOverrideIni = new ExoticFiles().GetProductOverrideIniFilePath();
    }
}
