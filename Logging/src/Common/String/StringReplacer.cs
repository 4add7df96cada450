/*
 * Replaces the text between two markers while keeping the markers, using the same ordinal search
 * as ExtractorFromString, e.g. a[b]c with [, ] and X gives a[X]c. A missing start leaves the text
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace Common.String
{
    internal class StringReplacer
    {
        public string ReplaceStringBetween(string text, string start, string end, string to, bool allowEndToNotExistInText = true)
        {
            var result = text;

            var beginIndex = text.IndexOf(start, StringComparison.Ordinal);

            if (beginIndex >= 0)
            {
                var endIndex = text.IndexOf(end, beginIndex + start.Length, StringComparison.Ordinal);

                if (endIndex >= 0)
                {
                    result = ReplaceAt(text, beginIndex + start.Length, endIndex - (beginIndex + start.Length), to);
                }
                else if (endIndex == -1 && allowEndToNotExistInText)
                {
                    result = ReplaceAt(text, beginIndex + start.Length, to);
                }
            }

            return result;
        }

        public string ReplaceAt(string text, int index, int length, string to)
        {
            // The removal length is clamped to the characters left after index, so a length that
            // runs too long replaces through to the end.
            return text.Remove(index, Math.Min(length, text.Length - index)).Insert(index, to);
        }

        public string ReplaceAt(string text, int index, string to)
        {
            // Replaces everything from index to the end of the text.
            return text.Remove(index).Insert(index, to);
        }
    }
}
