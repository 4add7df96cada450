/*
 * Encodes product paths in member names: the first segment is a root that ProductPaths resolves,
 * each further underscore adds a folder, and DOT stands for a period, marking members that name
 * files, e.g. DATADIR_General_callhomesettingsDOTxml.
 */
namespace BrandingNS
{
    /// <remarks>
    /// Naming convention is at https://docs.microsoft.com/en-us/windows/desktop/Msi/directory-table
    /// </remarks>
    internal enum ProductPathSymbolicName
    {
        DATADIR, // Special for trailing separator.

        DATADIR_Cache,

        DATADIR_Cache_i16DOTbin,
        DATADIR_Cache_i32DOTbin,
        DATADIR_Cache_mtimeofiDOTbin,
        DATADIR_Cache_pasDOTbin,
        DATADIR_Config,
        DATADIR_Config_Files_Default,
        DATADIR_DebugLogs,
        DATADIR_DebugLogs_AddinInitializedHttpResponseBodyDOTtxt,
        DATADIR_Dictionaries,
        DATADIR_General,
        DATADIR_General_callhomesettingsDOTxml,
        DATADIR_kb4ucconfigDOTxml,
        DATADIR_licenseDOTtxt,
        DATADIR_proxyDOTtxt,
        DATADIR_showmaindialogDOTtxt,
        DATADIR_Storage,

        INSTALLDIR,
        INSTALLDIR_callhomesettingsDOTxml,
        INSTALLDIR_poecDOTexe,
        INSTALLDIR_SupportCollectDOTbat,

        /// <summary>
        /// Has no underscore, so ProductPaths resolves it directly instead of building it from a
        /// parent root.
        /// </summary>
        INSTALLDIRINPROGRAMFILESX86,
    }
}
