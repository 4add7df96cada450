/*
 * Turns product branding into names and locations on disk. Branding holds compile-time constants.
 * ProductPaths reads the name of a ProductPathSymbolicName member, splits it on underscores and
 * resolves it against a root folder, recursing until it reaches INSTALLDIR,
 * INSTALLDIRINPROGRAMFILESX86 or DATADIR. ExoticDirectories and ExoticFiles derive further
 * locations from those roots. Directory paths composed here get a trailing separator, while file
 * paths and the backup folder name do not.
 */
namespace BrandingNS
{
	/// <summary>
	/// CompanyName and ProductName_WithoutCompany also name the folders built by ProductPaths,
	/// ExoticDirectories and InstallDirOrBinariesDir, so changing either one moves where data and
	/// install files are looked for.
	/// </summary>
	public class Branding
	{
		public const string CompanyName = "QuadaVia";
		public const string CompanyName_Long = "QuadaVia, Inc.";
		public const string ProductName_WithoutCompany = "Phish Alert Button";
		public const string ProductName_Normal = CompanyName + " " + ProductName_WithoutCompany;
		public const string ProductName_TwoLetterShort = "poe";
		public const string ProductName_WithoutCompany_WithoutSpaces = "PhishAlertButton";
		public const string ProductOfPreviousGeneration_ProductName_Normal = "Phish Alert";
		public const string MessageBoxTitle = ProductName_Normal;
		public const string MsiProductId = "F4410196-6904-4B3D-B8BC-D92EB60C9431";
		public const string MsiUpgradeCode = "4BFAE272-C8B7-43E0-8061-28C3D06DEB48";
		public const string InstallerExeShortFileName = "PhishAlertButtonSetup.exe";
		public const string InstallerMsiShortFileName = "PhishAlertButtonSetup.msi";
		public const string WindowsService_OpManager_ServiceName = ProductName_TwoLetterShort + "opmanager";
		public const string DefaultReportButtonText = "Phish Alert";
		public const string DefaultReportGroupText = "QuadaVia";
		public const string SetupBootstrapper_ComponentID_MainInstaller = "MainInstaller";
		public const string ProductOfPreviousGeneration_WixBundleUpgradeCode = "778EB9B1-40CA-4D33-AC62-FE432B1303EB";
		public const string AutoUpdate_UpdateRequest_Identifier = "com.quadavia.phishalertbutton1";
	}
	public class ProductPaths
	{
		/// <summary>
		/// Roots are resolved directly. Any other member is split at its first underscore into a
		/// root name and a remainder; the root is resolved by a recursive call, and each remaining
		/// segment becomes a nested folder. For example, DATADIR_Config_Files_Default splits into
		/// DATADIR and Config_Files_Default and yields the data folder plus Config\Files\Default\.
		/// File members containing DOT throw. A member whose prefix does not parse as a member name
		/// yields an empty string.
		/// </summary>
		public string GetDirectoryPath( ProductPathSymbolicName productPathSymbolicName )
		{
			string dirPath = string.Empty;
			if ( productPathSymbolicName == ProductPathSymbolicName.INSTALLDIR )
			{
				dirPath = new InstallDirOrBinariesDir().GetInstallDirOrBinariesDir();
			}
			else if ( productPathSymbolicName == ProductPathSymbolicName.INSTALLDIRINPROGRAMFILESX86 )
			{
				dirPath = new InstallDirOrBinariesDir().GetInstallDir_InProgramFilesX86();
			}
			else if ( productPathSymbolicName == ProductPathSymbolicName.DATADIR )
			{
				// The data root sits under the machine-wide application data folder, first in a
				// company folder and then in a product folder.
				dirPath = System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData ), BrandingNS.Branding.CompanyName, BrandingNS.Branding.ProductName_WithoutCompany ) + System.IO.Path.DirectorySeparatorChar;
			}
			else if ( productPathSymbolicName.ToString().Contains( "_" ) )
			{
				string productPathSymbolicNameAsString = productPathSymbolicName.ToString();
				if ( productPathSymbolicNameAsString.Contains( "DOT" ) )
				{
					throw new System.ArgumentException( "ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof( productPathSymbolicName ) );
				}
				int indexOfFirstUnderscore = productPathSymbolicNameAsString.IndexOf( "_", System.StringComparison.OrdinalIgnoreCase );
				string parentDirectorySymbolicName = productPathSymbolicNameAsString.Substring( 0, indexOfFirstUnderscore );
				productPathSymbolicNameAsString = productPathSymbolicNameAsString.Substring( indexOfFirstUnderscore + 1 );
				ProductPathSymbolicName productPathSymbolicName_parent;
				if ( System.Enum.TryParse( parentDirectorySymbolicName, out productPathSymbolicName_parent ) )
				{
					dirPath = new UnderscoredPathToPath().ConvertUnderscoredPathToPath( this.GetDirectoryPath( productPathSymbolicName_parent ), productPathSymbolicNameAsString );
				}
			}
			return dirPath;
		}
		/// <summary>
		/// Splits at the last underscore. The prefix names the containing directory, which
		/// GetDirectoryPath resolves, and the last segment is the file name with every DOT turned
		/// into a period. For example, DATADIR_Cache_i16DOTbin gives the Cache directory combined
		/// with i16.bin. An empty string comes back if there is no underscore or the prefix is not
		/// a member name.
		/// </summary>
		public string GetFilePath( ProductPathSymbolicName productPathSymbolicName )
		{
			string filePath = string.Empty;
			string productPathSymbolicNameAsString = productPathSymbolicName.ToString();
			if ( !productPathSymbolicNameAsString.Contains( "DOT" ) )
			{
				throw new System.ArgumentException( "ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof( productPathSymbolicName ) );
			}
			int indexOfLastUnderscore = productPathSymbolicNameAsString.LastIndexOf( "_", System.StringComparison.OrdinalIgnoreCase );
			if ( indexOfLastUnderscore >= 0 )
			{
				string parent = productPathSymbolicNameAsString.Substring( 0, indexOfLastUnderscore );
				productPathSymbolicNameAsString = productPathSymbolicNameAsString.Substring( indexOfLastUnderscore + 1 );
				ProductPathSymbolicName productPathSymbolicName_parent;
				if ( System.Enum.TryParse( parent, out productPathSymbolicName_parent ) )
				{
					string parentDirPath = this.GetDirectoryPath( productPathSymbolicName_parent );
					string fileName = productPathSymbolicNameAsString.Replace( "DOT", "." );
					filePath = System.IO.Path.Combine( parentDirPath, fileName );
				}
			}
			return filePath;
		}
		/// <summary>
		/// Does the same last-segment conversion as GetFilePath but resolves no folder, so
		/// DATADIR_proxyDOTtxt gives proxy.txt.
		/// </summary>
		public string GetFileName( ProductPathSymbolicName productPathSymbolicName )
		{
			string fileName = string.Empty;
			string productPathSymbolicNameAsString = productPathSymbolicName.ToString();
			if ( ! productPathSymbolicNameAsString.Contains( "DOT" ) )
			{
				throw new System.ArgumentException( "ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof( productPathSymbolicName ) );
			}
			int indexOfLastUnderscore = productPathSymbolicNameAsString.LastIndexOf( "_", System.StringComparison.OrdinalIgnoreCase );
			if ( indexOfLastUnderscore >= 0 )
			{
				productPathSymbolicNameAsString = productPathSymbolicNameAsString.Substring( indexOfLastUnderscore + 1 );
				fileName = productPathSymbolicNameAsString.Replace( "DOT", "." );
			}
			return fileName;
		}
		/// <summary>
		/// Returns the last underscore segment; for example, DATADIR_DebugLogs gives DebugLogs.
		/// Roots have no underscore, so their full path is resolved, the trailing separator is
		/// trimmed and the last component is taken, which for DATADIR is the product folder name.
		/// </summary>
		public string GetDirectoryName( ProductPathSymbolicName productPathSymbolicName )
		{
			string directoryName = string.Empty;
			string productPathSymbolicNameAsString = productPathSymbolicName.ToString();
			if ( productPathSymbolicNameAsString.Contains( "DOT" ) )
			{
				throw new System.ArgumentException( "ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof( productPathSymbolicName ) );
			}
			int indexOfLastUnderscore = productPathSymbolicNameAsString.LastIndexOf( "_", System.StringComparison.OrdinalIgnoreCase );
			if ( indexOfLastUnderscore >= 0 )
			{
				directoryName = productPathSymbolicNameAsString.Substring( indexOfLastUnderscore + 1 );
			}
			else
			{
				directoryName = System.IO.Path.GetFileName( this.GetDirectoryPath( productPathSymbolicName ).TrimEnd(System.IO.Path.DirectorySeparatorChar) );
			}
			return directoryName;
		}
	}
	public class ProductFileName
	{
		public const string LoggersettingsXml = "loggersettings.xml";
		public const string InstallerHandlerExe = "InstallerHandler.exe";
		public const string ProductdebugXml = "productdebug.xml";
		public const string ProductOverrideIni = "ProductOverride.ini";
	}
	public class ExoticDirectories
	{
		public string GetDataDir_Parent_Dir()
		{
			return System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData ), BrandingNS.Branding.CompanyName ) + System.IO.Path.DirectorySeparatorChar;
		}
		/// <summary>
		/// The separator is trimmed before .bak is appended, so the backup is a sibling of the data
		/// folder rather than a folder inside it.
		/// </summary>
		public string GetDataDir_Backup_Dir()
		{
			return new ProductPaths().GetDirectoryPath( ProductPathSymbolicName.DATADIR ).TrimEnd( System.IO.Path.DirectorySeparatorChar ) + ".bak";
		}
		/// <summary>
		/// Trailing separators are removed first because Directory.GetParent on a path ending in a
		/// separator returns that same directory, not its parent. INSTALLDIR may resolve to the
		/// module folder, so this parent follows whichever folder InstallDirOrBinariesDir chose.
		/// </summary>
		public string GetInstallDir_Parent_Dir()
		{
			return System.IO.Directory
				.GetParent( DirectoryPathEndSeparator.TrimEnd(new ProductPaths().GetDirectoryPath( ProductPathSymbolicName.INSTALLDIR )))
				.FullName + System.IO.Path.DirectorySeparatorChar;
		}
		public string GetDataDir_Parent_Update_ProductName_Dir()
		{
			return System.IO.Path.Combine( this.GetDataDir_Parent_Dir(), "Update", BrandingNS.Branding.ProductName_WithoutCompany ) + System.IO.Path.DirectorySeparatorChar;
		}
	}
	public class ExoticFiles
	{
		/// <summary>
		/// The file sits beside the install folder, not inside it. Its name is the two-letter short
		/// name prefixed to ProductOverride.ini, giving poeProductOverride.ini.
		/// </summary>
		public string GetProductOverrideIniFilePath()
		{
			return System.IO.Path.Combine( new ExoticDirectories().GetInstallDir_Parent_Dir(), BrandingNS.Branding.ProductName_TwoLetterShort + BrandingNS.ProductFileName.ProductOverrideIni);
		}
	}
	public class DirectoryPathEndSeparator
	{
		/// <summary>
		/// Removes every trailing separator of both kinds, so a mixed ending such as a slash after
		/// a backslash is stripped completely.
		/// </summary>
		public static string TrimEnd( string directoryPath )
		{
			return directoryPath.TrimEnd( System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar );
		}
	}
}
