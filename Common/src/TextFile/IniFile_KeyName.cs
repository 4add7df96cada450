using Logging.Api;

namespace Common.TextFile
{
    /// <summary>
    /// Key names for the settings file; the member names themselves are the key text
    /// (IniFile.Read looks for "<name>=" after a line break), so renaming a member changes the key.
    /// </summary>
    public enum IniFile_KeyName
    {
        Autoupdate_NewInstallerKitName,
        Autoupdate_BaseUri,
        Autoupdate_Token,
        Autoupdate_ResponseJson,
        Autoupdate_Channel,
        Autoupdate_ProductVersionOnQuadaviaServer,
        Autoupdate_AllowTestDigitalSignature,
        HttpTimeout_Minutes,
        LanguageID,
        LdapTimeout_Minutes,
        NonAutoupdate_BaseUri,
    }
}
