/*
 * Converts UTC DateTime values to and from one fixed second-precision text form ending in a
 * literal 'Z'. Invariant culture is used both ways so the text does not depend on the machine's
 * locale.
 */
using System;
using System.Globalization;

namespace Common.DateTime
{
    public class Rfc3339Iso8601DateTimeConversion
    {
        /// <summary>
        /// Fractional seconds are dropped on output, and input text that contains them or a numeric
        /// offset fails to parse.
        /// </summary>
        public const string Format = @"yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'";

        public string ToString(System.DateTime utcDateTime)
        {
            // Local and Unspecified values are rejected, not converted.
            if (utcDateTime.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Given value should be UTC.", nameof(utcDateTime));
            }

            return utcDateTime.ToString(Format, DateTimeFormatInfo.InvariantInfo);
        }

        public bool TryParse(string value, out System.DateTime resultAsUtcDateTime)
        {
            var isSuccess = false;
            // On failure the out value is MinValue and the method returns false; null, empty and
            // whitespace input fail here without attempting a parse.
            resultAsUtcDateTime = System.DateTime.MinValue;

            System.DateTime result;
            if (!string.IsNullOrWhiteSpace(value) &&
                System.DateTime.TryParseExact(value, Format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal, out result))
            {
                // SpecifyKind marks the result as Utc whatever kind parsing produced, so it can be
                // passed straight back to ToString.
                resultAsUtcDateTime = System.DateTime.SpecifyKind(result, DateTimeKind.Utc);
                isSuccess = true;
            }

            return isSuccess;
        }
    }
}
