using System;
using BrandingNS;

namespace Configuration.KsatInstance
{
    /// <summary>
    /// A licence key of 34 characters ends in the two letters of the instance (US, EU, ...) whose
    /// servers serve it.
    /// </summary>
    public class LicenseKeyOrTokenWithOptionalKsatInstance
    {
        private const int LengthWithKsatInstance = 34;

        private readonly string licenseKeyOrToken;

        public LicenseKeyOrTokenWithOptionalKsatInstance(string licenseKeyOrToken)
        {
            this.licenseKeyOrToken = licenseKeyOrToken;
        }

        public bool ContainsKsatInstance()
        {
            return GetKsatInstance().HasValue;
        }

        /// <returns>Null when the key names no instance.</returns>
        public KsatInstanceTwoChars? GetKsatInstance()
        {
            if (licenseKeyOrToken == null || licenseKeyOrToken.Length != LengthWithKsatInstance)
            {
                return null;
            }

            var twoChars = licenseKeyOrToken.Substring(LengthWithKsatInstance - 2);

            // Enum.TryParse also takes numbers, which name no instance.
            if (!char.IsLetter(twoChars[0]) || !char.IsLetter(twoChars[1]) || !Enum.TryParse(twoChars, false, out KsatInstanceTwoChars ksatInstance))
            {
                return null;
            }

            return ksatInstance;
        }
    }
}
