namespace Configuration.Encryption
{
	internal class OnePass
	{
		public string Encrypt( string text )
		{
			if ( string.IsNullOrEmpty( text ) )
			{
				return text;
			}
			if ( text.Length < 2 )
			{
				return text;
			}
			// Move the first character to the end, remove padding characters and store their count
			char chFirst = text[0];
			string textWithoutPadding = text.TrimEnd( '=' );
			int padCount = text.Length - textWithoutPadding.Length;
			return textWithoutPadding.Substring( 1 ) + padCount.ToString() + chFirst.ToString();
		}
		public string Decrypt( string text )
		{
			if ( string.IsNullOrEmpty( text ) )
			{
				return text;
			}
			if ( text.Length < 2 )
			{
				return text;
			}
			// Move the last character to the front and restore the stored count of padding characters
			char lastChar = text[text.Length - 1];
			int padCount = int.Parse( text[ text.Length - 2 ].ToString() );
			return lastChar.ToString() + text.Remove( text.Length - 2 ) + new string( '=', padCount );
		}
	}
}
