/*
 * Cuts pieces out of strings around marker substrings, each found by ordinal (exact,
 * culture-independent) search. When a marker is missing, the methods return empty strings or pairs
 * of empty strings instead of throwing. GetLines splits text into its lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.String
{
    public class ExtractorFromString
    {
        public string GetStringBetween(string text, string start, string end, bool allowEndToNotExistInText = true)
        {
            string result = string.Empty;
            // E.g. text "a[b]c" with start "[" and end "]": pos1 is 1, end is searched from 2 and
            // found at 3, giving "b". The end marker is only looked for after the start marker.
            int pos1 = text.IndexOf(start, StringComparison.Ordinal);
            if (pos1 >= 0)
            {
                int pos2 = text.IndexOf(end, pos1 + start.Length, StringComparison.Ordinal);
                if (pos2 >= 0)
                {
                    result = text.Substring(pos1 + start.Length, pos2 - (pos1 + start.Length));
                }
                else if (pos2 == -1 && allowEndToNotExistInText)
                {
                    // With the end marker missing and allowEndToNotExistInText set, everything
                    // after start is returned, e.g. "a[bc" gives "bc"; otherwise the result stays
                    // empty.
                    result = text.Substring(pos1 + start.Length);
                }
            }

            return result;
        }

        public string GetStringAfter(string text, string separator)
        {
            string result = string.Empty;
            // Splits at the first occurrence: "k=v=w" with "=" gives "v=w".
            int pos = text.IndexOf(separator, StringComparison.Ordinal);
            if (pos >= 0)
            {
                result = text.Substring(pos + separator.Length);
            }
            return result;
        }

        public Tuple<string, string> SplitFirst_RestBeginsWithSeparator(string text, string separator, bool allowSeparatorToNotExistInText = false)
        {
            int pos = text.IndexOf(separator, StringComparison.Ordinal);
            if (pos >= 0)
            {
                string firstResult = text.Substring(0, pos);
                // The rest keeps the separator: "key=val" with "=" gives ("key", "=val").
                string restResult = text.Substring(pos);
                return new Tuple<string, string>(firstResult, restResult);
            }
            else
            {
                // A missing separator gives (text, "") when allowed, otherwise ("", "").
                if (allowSeparatorToNotExistInText)
                {
                    return new Tuple<string, string>(text, string.Empty);
                }
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        public Tuple<string, string> SplitFirst_RestStartsAfterSeparator(string text, string separator)
        {
            int pos = text.IndexOf(separator, StringComparison.Ordinal);
            if (pos >= 0)
            {
                string firstResult = text.Substring(0, pos);
                // The separator is dropped: "key=val" gives ("key", "val"). A missing separator
                // gives ("", "").
                string restResult = text.Substring(pos + separator.Length);
                return new Tuple<string, string>(firstResult, restResult);
            }
            return new Tuple<string, string>(string.Empty, string.Empty);
        }

        public Tuple<string, string> SplitRest_LastStartsAfterSeparator(string text, string separator)
        {
            // Splits at the last occurrence: "a.b.c" with "." gives ("a.b", "c").
            int pos = text.LastIndexOf(separator, StringComparison.Ordinal);
            if (pos >= 0)
            {
                string firstResult = text.Substring(0, pos);
                string restResult = text.Substring(pos + separator.Length);
                return new Tuple<string, string>(firstResult, restResult);
            }
            return new Tuple<string, string>(string.Empty, string.Empty);
        }

        /// <summary>
        /// Null gives null, and a count past the end is clamped, e.g. ("abc", 5) gives "abc".
        /// </summary>
        public string GetBeginning_Nothrow(string text, int countOfChars) 
            => text?.Substring(0, countOfChars < text.Length ?  countOfChars : text.Length );

        public string GetEnd_Nothrow(string text, int countOfChars)
        {
            // Null, or a count longer than the text, returns the text whole; ("abcdef", 2) gives
            // "ef".
            if (text == null || countOfChars > text.Length)
                return text;
            else
                return text?.Substring(text.Length - countOfChars, countOfChars);
        }

        public List<string> GetLines(string text)
        {
            List<string> result = new List<string>();
            // StringReader splits on \r\n, \n or \r and adds no empty last line for a trailing
            // newline; empty text gives an empty list.
            using (StringReader sr = new StringReader(text))
            {
                while (true)
                {
                    string line = sr.ReadLine();
                    if (line == null)
                        break;
                    result.Add(line);
                }
            }
            return result;
        }
    }
}
