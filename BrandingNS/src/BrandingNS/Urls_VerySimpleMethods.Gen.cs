/*
 * Picks the product base address for an instance. An entry in the extra table wins; otherwise the
 * address is built from the lowercased instance letters, so EU gives an eu host label. A null
 * instance falls back to the US entry.
 */
namespace BrandingNS
{
	public class Urls_VerySimpleMethods
	{
		public string GetProductBaseUri( KsatInstanceTwoChars? maybeKsatInstance )
		{
			string BaseUri = string.Empty;
			if ( maybeKsatInstance.HasValue )
			{
				foreach ( var customBaseUri in Urls.KsatInstance_ToBaseUri_Extra )
				{
					if ( customBaseUri.Key == maybeKsatInstance.ToString() )
					{
						BaseUri = customBaseUri.Value;
					}
				}
				if ( string.IsNullOrEmpty( BaseUri ) )
				{
					var maybeKsatInstance_stringValue = maybeKsatInstance.Value.ToString().ToLower();
					BaseUri = "https://" + maybeKsatInstance_stringValue + ".vendor.example/api/v1/phishalert/";
				}
			}
			if ( string.IsNullOrEmpty( BaseUri ) )
			{
				// This indexer needs a US key in the extra table, and the generated table holds
				// one.
				BaseUri = Urls.KsatInstance_ToBaseUri_Extra[ KsatInstanceTwoChars.US.ToString() ];
			}
			return BaseUri;
		}
	}
}
