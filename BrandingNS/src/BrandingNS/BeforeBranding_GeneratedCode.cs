/*
 * Holds the raw generated values that Urls and ExtraBranding republish: the autoupdate base
 * address, the client token in its stored form, and extra base addresses keyed by instance
 * letters.
 */
namespace BrandingNS
{
	class BeforeBranding_GeneratedCode
	{
		public const string Autoupdate_BaseUri = "https://api.updates.vendor.example";
		public const string AutoupdateServer_ClientToken = "<AUTOUPDATE_CLIENT_TOKEN>";
		public static readonly System.Collections.Generic.Dictionary<string, string> KsatInstance_ToBaseUri_Extra = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "US", "https://training.vendor.example/api/v1/phishalert/" },
		};
	}
}
