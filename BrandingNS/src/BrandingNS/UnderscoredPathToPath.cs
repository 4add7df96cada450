/*
 * Appends each underscore-separated segment of remaining to directory as a nested folder, then
 * adds a trailing separator.
 */
using System.IO;

namespace BrandingNS
{
	internal class UnderscoredPathToPath
	{
		public string ConvertUnderscoredPathToPath( string directory, string remaining )
		{
			string dirPath = directory;
			foreach ( var remainingSplit in remaining.Split( '_' ) )
			{
				dirPath = Path.Combine( dirPath, remainingSplit );
			}
			return dirPath + Path.DirectorySeparatorChar;
		}
	}
}
