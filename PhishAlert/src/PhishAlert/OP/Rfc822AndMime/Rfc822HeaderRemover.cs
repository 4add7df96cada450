namespace PhishAlert.OP.Rfc822AndMime
{
    using System;
    using System.Reflection;
    using Logging.Api;

    internal class Rfc822HeaderRemover
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Removes the first occurrence of the named header, including its folded continuation
        /// lines, from raw CRLF text; the text is returned unchanged if the header is not found or
        /// an error occurs.
        /// </summary>
        public string RemoveHeader(string text, string headerFieldName)
        {
            // RFC 822
            // header-field = field-name ":" [ field-body ] CRLF / obs-header-field
            // obs-header-field = obs-field-name ":" [ field-body ] CRLF
            // field-name = 1*<any CHAR, excluding CTLs, SPACE, and ":">
            // field-body = field-body-contents
            // field-body-contents = <the ABNF defined in RFC 822 with the exception that any References to FWS are replaced with LWSP>
            // A field-body may be composed of any US-ASCII characters, except CR or LF. (While CR and/or LF might be present in the actual text, they are removed by the action of unfolding the field. [? but only when CRLF+whitespace]
            //
            // Examples:
            //    X-Priority: 1 (Highest)
            // Received: from B45336Ad3d1 by p145with; Fri, 01 Jan 2016 16:33:54 +0200
            string result = text;
            try
            {
                string entire_header = string.Empty;

                // The leading CRLF means the header is matched only at the start of a line and
                // never as the first line of the text; the name match is case-sensitive.
                string token = "\r\n" + headerFieldName + ":";
                int index = text.IndexOf(token, StringComparison.Ordinal);
                if (index >= 0)
                {
                    int indexNext = text.IndexOf("\r\n", index + token.Length, StringComparison.Ordinal);
                    if (indexNext >= 0)
                    {
                        // The header line ends in CRLF, so the character after it decides whether
                        // the header is folded.
                        if (text.Length > indexNext + "\r\n".Length)
                        {
                            char charFollowingCRLF = text[indexNext + "\r\n".Length];
                            if (charFollowingCRLF == ' ' || charFollowingCRLF == '\t')
                            {
                                // because CRLF is followed by <whitespace>, the header is folded and continues on the next line

                                // get another CRLF
                                indexNext = text.IndexOf("\r\n", indexNext + "\r\n".Length, StringComparison.Ordinal);
                                // Skips every continuation line, meaning a CRLF followed by space
                                // or tab, until a line that starts with anything else.
                                while (indexNext >= 0)
                                {
                                    if (text.Length > indexNext + "\r\n".Length)
                                    {
                                        charFollowingCRLF = text[indexNext + "\r\n".Length];
                                        if (charFollowingCRLF == ' ' || charFollowingCRLF == '\t')
                                        {
                                            indexNext = text.IndexOf("\r\n", indexNext + "\r\n".Length, StringComparison.Ordinal);

                                            continue;
                                        }
                                        else
                                        {
                                            // The removed span starts at the CRLF before the name
                                            // and stops before the final CRLF, so the lines on
                                            // either side stay separated by one CRLF.
                                            entire_header = text.Substring(index, indexNext - index);
                                        }
                                    }
                                    else if (text.Length == indexNext + "\r\n".Length)
                                    {
                                        entire_header = text.Substring(index, indexNext - index);
                                    }

                                    break;
                                }

                                // No further CRLF was found, so the header runs to the end of the
                                // text.
                                if (indexNext == -1)
                                {
                                    entire_header = text.Substring(index);
                                }
                            }
                            else
                            {
                                // ok.
                                entire_header = text.Substring(index, indexNext - index);
                            }
                        }
                        else if (text.Length == indexNext + "\r\n".Length)
                        {
                            entire_header = text.Substring(index, indexNext - index);
                        }
                    }
                    else if (indexNext == -1)
                    {
                        entire_header = text.Substring(index);
                    }
                }

                if (!string.IsNullOrEmpty(entire_header))
                {
                    // Only the span that was found goes; an identical copy elsewhere, such as in an
                    // embedded message, stays.
                    result = result.Remove(index, entire_header.Length);

                    Logger.Debug("Removed '" + entire_header + "'.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return result;
        }
    }
}
