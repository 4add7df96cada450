/*
 * Adds a string extension that reports whether the string equals any list entry, ignoring case
 * under the invariant culture; an empty list gives false.
 */
using System.Collections.Generic;

namespace CAWithoutDependencies
{
    static class StringEqualsCaseInsensitivelyMultiple
    {
        public static bool EqualsCaseInsensitivelyMultiple(this string leftHandSide, List<string> rightHandSide)
        {
            foreach(var rightSide in rightHandSide)
            {
                if (leftHandSide.Equals(rightSide, System.StringComparison.InvariantCultureIgnoreCase)) return true;
            }
            return false;
        }
    }
}
