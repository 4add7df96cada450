/*
 * Replaces the text between two ordinal markers, or from a given index, while leaving the markers
 * themselves in place.
 */
using System;

namespace Common.String
{
    public class StringReplacer
    {
        public string ReplaceStringBetween(string text, string start, string end, string to, bool allowEndToNotExistInText = true)
        {
            string result = text;
            int pos1 = text.IndexOf(start, StringComparison.Ordinal);
            if (pos1 >= 0)
            {
                int pos2 = text.IndexOf(end, pos1 + start.Length, StringComparison.Ordinal);
                if (pos2 >= 0)
                {
                    // E.g. "a[b]c" with "[", "]" and "X" gives "a[X]c". A missing start marker
                    // leaves the text unchanged.
                    result = this.ReplaceAt(text, pos1 + start.Length, pos2 - (pos1 + start.Length), to);
                }
                else if (pos2 == -1 && allowEndToNotExistInText)
                {
                    // Without an end marker, everything after start is replaced: "a[bc" gives
                    // "a[X".
                    result = this.ReplaceAt(text, pos1 + start.Length, to);
                }
            }

            return result;
        }

        public string ReplaceAt(string text, int index, int length, string to)
        {
            // The length is clamped at the end of the text, so an overlong length replaces through
            // the end.
            return text.Remove(index, Math.Min(length, text.Length - index)).Insert(index, to);
        }

        public string ReplaceAt(string text, int index, string to)
        {
            return text.Remove(index).Insert(index, to);
        }
    }
}
