/*
 * Extension method that is true when the string contains at least one of the listed substrings,
 * using case-sensitive ordinal Contains; an empty list gives false.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal static class StringContainsMultiple
    {
        public static bool ContainsMultiple(this string leftHandSide, List<string> rightHandSide)
        {
            foreach (string rightHandSide_OneElement in rightHandSide)
            {
                if (leftHandSide.Contains(rightHandSide_OneElement))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
