/*
 * Provides ordinal, culture-independent substring helpers. They locate separators with IndexOf or
 * LastIndexOf and return empty strings or empty tuples when a separator is missing, instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.String
{
    internal class ExtractorFromString
    {
        /// <summary>
        /// Returns the text between the first start and the next end after it, e.g. a[b]c with [
        /// and ] gives b. With no end it returns the rest after start, or empty when
        /// allowEndToNotExistInText is false.
        /// </summary>
        public string GetStringBetween(string text, string start, string end, bool allowEndToNotExistInText = true)
        {
            var result = string.Empty;

            var beginIndex = text.IndexOf(start, StringComparison.Ordinal);

            if (beginIndex >= 0)
            {
                // Searching from just past start keeps an end marker equal to start, such as a
                // quote, from matching the start itself.
                var endIndex = text.IndexOf(end, beginIndex + start.Length, StringComparison.Ordinal);

                if (endIndex >= 0)
                {
                    result = text.Substring(beginIndex + start.Length, endIndex - (beginIndex + start.Length));
                }
                else if (endIndex == -1 && allowEndToNotExistInText)
                {
                    result = text.Substring(beginIndex + start.Length);
                }
            }

            return result;
        }

        public string GetStringAfter(string text, string separator)
        {
            var result = string.Empty;

            var index = text.IndexOf(separator, StringComparison.Ordinal);

            if (index >= 0)
            {
                result = text.Substring(index + separator.Length);
            }

            return result;
        }

        /// <summary>
        /// Keeps the separator at the front of the rest, e.g. k=v with = gives k and =v. A missing
        /// separator gives the whole text and empty if allowed, else two empties.
        /// </summary>
        public Tuple<string, string> SplitFirst_RestBeginsWithSeparator(string text, string separator,
            bool allowSeparatorToNotExistInText = false)
        {
            var indexOfFirstSeparator = text.IndexOf(separator, StringComparison.Ordinal);
            if (indexOfFirstSeparator >= 0)
            {
                var first = text.Substring(0, indexOfFirstSeparator);
                var rest = text.Substring(indexOfFirstSeparator);
                return new Tuple<string, string>(first, rest);
            }

            if (allowSeparatorToNotExistInText)
            {
                return new Tuple<string, string>(text, string.Empty);
            }

            return new Tuple<string, string>(string.Empty, string.Empty);
        }

        /// <summary>
        /// Works like the method above but drops the separator, e.g. k=v=w with = gives k and v=w.
        /// </summary>
        public Tuple<string, string> SplitFirst_RestStartsAfterSeparator(string text, string separator)
        {
            var indexOfFirstSeparator = text.IndexOf(separator, StringComparison.Ordinal);
            if (indexOfFirstSeparator >= 0)
            {
                var first = text.Substring(0, indexOfFirstSeparator);
                var rest = text.Substring(indexOfFirstSeparator + separator.Length);
                return new Tuple<string, string>(first, rest);
            }

            return new Tuple<string, string>(string.Empty, string.Empty);
        }

        /// <summary>
        /// Splits at the last separator, e.g. a.b.c with a period gives a.b and c.
        /// </summary>
        public Tuple<string, string> SplitRest_LastStartsAfterSeparator(string text, string separator)
        {
            var indexOfLastSeparator = text.LastIndexOf(separator, StringComparison.Ordinal);
            if (indexOfLastSeparator >= 0)
            {
                var rest = text.Substring(0, indexOfLastSeparator);
                var last = text.Substring(indexOfLastSeparator + separator.Length);

                return new Tuple<string, string>(rest, last);
            }

            return new Tuple<string, string>(string.Empty, string.Empty);
        }

        /// <summary>
        /// Null stays null, and a count above the length returns the whole text, e.g. abc with 5
        /// gives abc.
        /// </summary>
        public string GetBeginning_Nothrow(string text, int countOfChars)
        {
            return text?.Substring(0, countOfChars < text.Length ? countOfChars : text.Length);
        }


        /// <summary>
        /// Null or a count above the length returns the text unchanged; otherwise it returns the
        /// last characters, e.g. hello with 3 gives llo.
        /// </summary>
        public string GetEnd_Nothrow(string text, int countOfChars)
        {
            if (text == null || countOfChars > text.Length)
            {
                return text;
            }

            return text.Substring(text.Length - countOfChars, countOfChars);
        }

        /// <summary>
        /// ReadLine splits on CR LF, LF or CR and adds no empty entry for a final line break, so
        /// empty text gives an empty list.
        /// </summary>
        public List<string> GetLines(string text)
        {
            var lines = new List<string>();

            using (var reader = new StringReader(text))
            {
                while (true)
                {
                    var line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    lines.Add(line);
                }
            }

            return lines;
        }
    }
}
