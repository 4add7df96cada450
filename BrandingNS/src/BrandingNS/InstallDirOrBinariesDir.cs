/*
 * Decides where the install folder is. ShouldPreferInstallDir checks the current process name;
 * when it matches, the fixed folder under Program Files (x86) is used, and otherwise the folder of
 * the loaded module is used. The process name is read once and kept in a static field for later
 * calls.
 */
using System.IO;

namespace BrandingNS
{
	internal class InstallDirOrBinariesDir
	{
		public string GetInstallDirOrBinariesDir()
		{
			if ( this.ShouldPreferInstallDir() )
			{
				return this.GetInstallDir_InProgramFilesX86();
			}
			else
			{
				return this.GetBinariesDir();
			}
		}
		public string GetInstallDir_InProgramFilesX86()
		{
			return
			Path.Combine
				( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ProgramFilesX86 )
				, BrandingNS.Branding.CompanyName
				, BrandingNS.Branding.ProductName_WithoutCompany
				)
			+ System.IO.Path.DirectorySeparatorChar;
		}
		/// <summary>
		/// The comparisons ignore case. Process names carry no extension, so the installer
		/// handler's file name is compared with .exe removed.
		/// </summary>
		public bool ShouldPreferInstallDir()
		{
			return
				CurrentProcessName_Cached.Get().Equals( "rundll32", System.StringComparison.OrdinalIgnoreCase ) ||
				CurrentProcessName_Cached.Get().Equals( "powershell", System.StringComparison.OrdinalIgnoreCase ) ||
				CurrentProcessName_Cached.Get().Equals( Path.GetFileNameWithoutExtension( BrandingNS.ProductFileName.InstallerHandlerExe ), System.StringComparison.OrdinalIgnoreCase );
		}
		public string GetBinariesDir()
		{
			return new Logging.Shared.DirectoryOfThisModule().GetDirectoryOfThisModule();
		}
	}
	internal class CurrentProcessName_Cached
	{
		private static string currentProcessName;
		/// <summary>
		/// A null field means the name has not been read yet. The Process object is disposed as
		/// soon as its name is copied.
		/// </summary>
		internal static string Get()
		{
			if ( currentProcessName == null )
			{
				using ( var process = System.Diagnostics.Process.GetCurrentProcess() )
				{
					currentProcessName = process.ProcessName;
				}
			}
			return currentProcessName;
		}
	}
}
