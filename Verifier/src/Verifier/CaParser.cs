/*
 * Turns a text listing of root certificates into RootCertificate records. The input is cut into
 * trimmed, non-blank lines, and a four-state loop reads them in groups of four: a name and expiry
 * line, a serial line, a SHA-1 line, then a SHA-256 line. A record is added only after its SHA-256
 * line, so an incomplete group at the end is dropped. The helpers fill the current record in
 * place, and a bad line leaves its fields unset without stopping the parse.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Verifier
{
    class CaParser
    {
        private enum ParsingState
        {
            WaitNameAndValidationLine = 0,
            WaitSerialLine = 1,
            WaitSha1Line = 2,
            WaitSha256Line = 3
        }

        public static List<DigitalSignatureVerifier.RootCertificate> ParseString(string caString)
        {
            // Null or empty input gives null, not an empty list, so callers must handle both.
            if (string.IsNullOrEmpty(caString))
            {
                return null;
            }

            List<DigitalSignatureVerifier.RootCertificate> roots = new List<DigitalSignatureVerifier.RootCertificate>();

            List<string> lines = new List<string>();

            using (StringReader reader = new StringReader(caString))
            {
                string line = reader.ReadLine();

                while (line != null)
                {
                    // Blank lines are left out here so that they never move the state machine
                    // forward.
                    if (!string.IsNullOrEmpty(line) && !string.IsNullOrWhiteSpace(line))
                    {
                        lines.Add(line.Trim());
                    }

                    line = reader.ReadLine();
                }
            }

            ParsingState parsingState = ParsingState.WaitNameAndValidationLine;
            DigitalSignatureVerifier.RootCertificate certificateCurrent = new DigitalSignatureVerifier.RootCertificate();

            foreach (string line in lines)
            {
                switch (parsingState)
                {
                    case ParsingState.WaitNameAndValidationLine:
                        FillNameAndValidationFromString(certificateCurrent, line);
                        parsingState = ParsingState.WaitSerialLine;

                        break;

                    // The serial line only moves the state on; its text is never read.
                    case ParsingState.WaitSerialLine:
                        parsingState = ParsingState.WaitSha1Line;

                        break;

                    case ParsingState.WaitSha1Line:
                        FillShaFromString(certificateCurrent, line, isSha1: true);
                        parsingState = ParsingState.WaitSha256Line;

                        break;

                    case ParsingState.WaitSha256Line:
                        FillShaFromString(certificateCurrent, line, isSha1: false);

                        parsingState = ParsingState.WaitNameAndValidationLine;

                        roots.Add(certificateCurrent);
                        certificateCurrent = new DigitalSignatureVerifier.RootCertificate();

                        break;
                }
            }

            return roots;
        }

        private static void FillShaFromString(DigitalSignatureVerifier.RootCertificate certificate, string line, bool isSha1)
        {
            // With no colon the thumbprint stays unset, but the caller still moves to the next
            // state.
            int colonIndex = line.IndexOf(':');
            if (colonIndex == -1)
            {
                return;
            }

            // Everything after the first colon is kept, with inner colons removed: "SHA1:
            // AB:CD:EF" becomes "ABCDEF".
            string sha = line.Substring(colonIndex + 1).Trim().Replace(":", string.Empty);

            if (isSha1)
            {
                certificate.Sha1Thumbprint = sha;
            }
            else
            {
                certificate.Sha256Thumbprint = sha;
            }
        }

        private static void FillNameAndValidationFromString(DigitalSignatureVerifier.RootCertificate certificate, string line)
        {
            string[] parts = line.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 2)
            {
                return;
            }

            certificate.Name = parts[0].Trim();

            // The date is taken only when the text splits into exactly two parts, so a value that
            // holds its own colon, such as a time, leaves ExpirationDate unset.
            string[] dateParts = parts[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            if (dateParts.Length == 2)
            {
                DateTime date;
                // A failed parse leaves ExpirationDate at its existing value.
                if (DateTime.TryParse(dateParts[1].Trim(), out date))
                {
                    certificate.ExpirationDate = date;
                }
            }
        }
    }
}
