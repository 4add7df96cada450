/*
 * Cleans a block of transport headers before MailItemToEml appends a newly built body after it. It
 * drops the winmail.dat TNEF content-type line and the binary transfer-encoding line, then runs
 * Content-Type removal passes.
 */
using System;
using System.Net.Mime;

using Logging.Api;
using PhishAlert.OP.Rfc822AndMime;

namespace PhishAlert.OP
{
    internal class FromEml_ContentMinusRemover
    {
        public string RemoveContentMinus(string fileContent)
        {
            string retVal = fileContent;
            // string.Replace removes every exact match, including the trailing CRLF, so a line
            // with other spacing, other casing or a folded continuation stays in the text.
            retVal = retVal.Replace("Content-Type: application/ms-tnef; name=\"winmail.dat\"\r\n", string.Empty);
            retVal = retVal.Replace("Content-Transfer-Encoding: binary\r\n", string.Empty);
            retVal = ReplaceContentMinusTypeHeader(retVal);
            return retVal;
        }

        /// <summary>
        /// Runs four separate Rfc822HeaderRemover passes for Content-Type, and each pass works on
        /// the result of the one before.
        /// </summary>
        public string ReplaceContentMinusTypeHeader(string text)
        {
            string retVal = text;
            retVal = new Rfc822HeaderRemover().RemoveHeader(retVal, "Content-Type");
            retVal = new Rfc822HeaderRemover().RemoveHeader(retVal, "Content-Type");
            retVal = new Rfc822HeaderRemover().RemoveHeader(retVal, "Content-Type");
            retVal = new Rfc822HeaderRemover().RemoveHeader(retVal, "Content-Type");
            return retVal;
        }
    }
}
