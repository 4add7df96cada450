/*
 * Publishes generated branding values: Urls exposes the autoupdate base address and a read-only
 * view of the per-instance base addresses, and ExtraBranding decrypts the stored autoupdate client
 * token once, during static initialization.
 */
using String = System.String;

namespace BrandingNS
{
	public class Urls
	{
		public const String
		Autoupdate_BaseUri = BeforeBranding_GeneratedCode.Autoupdate_BaseUri;

		/// <summary>
		/// The wrapper does not copy the generated dictionary, and callers cannot add or change
		/// entries through it.
		/// </summary>
		public static readonly System.Collections.ObjectModel.ReadOnlyDictionary<String, String>
		KsatInstance_ToBaseUri_Extra = new System.Collections.ObjectModel.ReadOnlyDictionary<String, String>( BeforeBranding_GeneratedCode.KsatInstance_ToBaseUri_Extra );
	}
	public class ExtraBranding
	{
		public static readonly String
		AutoupdateServer_ClientToken = new Configuration.Encryption.EncryptionForConfigurationFile().DecryptString( BeforeBranding_GeneratedCode.AutoupdateServer_ClientToken );
	}
	/// <summary>
	/// Member names act as keys into the extra base-address table, and lowercased they form the
	/// host label of the default base address.
	/// </summary>
	public enum KsatInstanceTwoChars
	{
		US = 0,
		EU = 1,
		CA = 2,
		DE = 3,
		UK = 4,
	}
	/// <summary>
	/// ProductPaths parses these names. Underscores separate folder levels under a root member, and
	/// DOT in the last segment marks a file whose name has a period at that spot.
	/// </summary>
	public enum ProductPathSymbolicName
	{
		DATADIR,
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
		INSTALLDIRINPROGRAMFILESX86,
	}
}
