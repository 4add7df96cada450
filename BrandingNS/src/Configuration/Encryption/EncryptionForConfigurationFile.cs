/*
 * Wraps strings for configuration files. Text is UTF-8 encoded to Base64, reshuffled by OnePass
 * and enclosed in triple pipes, and decryption reverses these steps. For example, AB becomes QUI=,
 * then UI1Q, and is stored as |||UI1Q|||.
 */
namespace Configuration.Encryption
{
	internal class EncryptionForConfigurationFile
	{
		public string EncryptString( string text )
		{
			var encryptedThing = text;
			// Text that already carries the framing is returned unchanged, so encrypting twice
			// still leaves a single layer.
			if ( ! text.StartsWith( "|||" ) )
			{
				var base64 = System.Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( text ) );
				var onePass = new OnePass();
				encryptedThing = "|||" + onePass.Encrypt( base64 ) + "|||";
			}
			return encryptedThing;
		}
		public string EncryptForLogging( string text )
		{
			return EncryptString( text );
		}
		public string DecryptString( string input )
		{
			var decryptedThing = input;
			// Input without pipes at both ends passes through unchanged.
			if ( input.StartsWith( "|||" ) && input.EndsWith( "|||" ) )
			{
				var onePass = new OnePass();
				var base64 = onePass.Decrypt
					( input.TrimStart( '|' ).TrimEnd( '|' ) );
				decryptedThing = System.Text.Encoding.UTF8.GetString
					( System.Convert.FromBase64String( base64 ) );
			}
			return decryptedThing;
		}
	}
}
