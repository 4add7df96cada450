/*
 * Splits report recipients into To and Bcc strings. Server-supplied addresses go to Bcc when they
 * match one of the two report constants and to To otherwise, and the addresses configured for the
 * chosen classification are appended to To. Both lists are joined with semicolons; if To ends up
 * empty while Bcc is not, the Bcc addresses move to To and Bcc becomes null.
 */
using Configuration.Structs;
using SelraNor.NonAutoupdate;
using System;
using System.Collections.Generic;

namespace PhishAlert.OP
{
    class ToAndBccComputer
    {

        public const string DALNOLIX_REPORT_EMAIL_US = "phishalert@reports-us.example";
        public const string DALNOLIX_REPORT_EMAIL_EU = "phishalert@reports-eu.example";

        internal void GetToAndBcc(ReportNonSimulated_ForwardInfo forwardInfo, PabInitializeJsonStruct pabInitializeJsonStruct,
            EmailClassificationAndComment emailClassificationAndComment,
            out string emailTo, out string emailBcc)
        {
            emailTo = null;
            emailBcc = null;

            List<string> emailToListOfItems = new List<string>();
            List<string> emailBccListOfItems = new List<string>();
            // forwardInfo must be non-null. Blank entries are skipped and the rest are trimmed;
            // the match ignores case but keeps the entry's own spelling, and duplicates are not
            // removed.
            foreach (string email in forwardInfo.Emails)
            {

                if (string.IsNullOrWhiteSpace(email)) { continue; }

                string emailTrimmed = email.Trim();
                if (emailTrimmed.Equals(DALNOLIX_REPORT_EMAIL_US, StringComparison.InvariantCultureIgnoreCase) || emailTrimmed.Equals(DALNOLIX_REPORT_EMAIL_EU, StringComparison.InvariantCultureIgnoreCase))
                {
                    emailBccListOfItems.Add(emailTrimmed);
                }
                else
                {
                    emailToListOfItems.Add(emailTrimmed);
                }
            }

            // With no classification chosen, no configured addresses are added; a value outside
            // the three checked leaves emailsAdditional empty.
            if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.HasValue)
            {
                string emailsAdditional = string.Empty;

                if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value == EmailClassificationRadioButtonType.Phish_Suspicious)
                {
                    emailsAdditional = pabInitializeJsonStruct.email_forward_phishing;
                }
                else if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value == EmailClassificationRadioButtonType.Spam)
                {
                    emailsAdditional = pabInitializeJsonStruct.email_forward_spam;
                }
                else if (emailClassificationAndComment.EmailClassificationRadioButtonType_ForOurHttpsServer.Value == EmailClassificationRadioButtonType.Unknown)
                {
                    emailsAdditional = pabInitializeJsonStruct.email_forward_unknown;
                }

                if (!string.IsNullOrWhiteSpace(emailsAdditional))
                {
                    // The setting holds comma-separated addresses; blank pieces are skipped.
                    string[] items = emailsAdditional.Split(new char[] { ',' });
                    foreach (string email in items)
                    {
                        if (string.IsNullOrWhiteSpace(email)) { continue; }

                        string emailTrimmed = email.Trim();
                        emailToListOfItems.Add(emailTrimmed);
                    }
                }
            }


            // Example: entries " A ", "" and R, with R a report constant, plus Spam and
            // email_forward_spam "S1, ,S2", give To "A;S1;S2" and Bcc "R". If nothing was
            // collected, both are empty strings.
            emailTo = string.Join(";", emailToListOfItems);
            emailBcc = string.Join(";", emailBccListOfItems);

            // This is "just" In Case all emails are "placed" under emailBcc at this point.
            if (string.IsNullOrEmpty(emailTo) && !string.IsNullOrEmpty(emailBcc)) { emailTo = emailBcc; emailBcc = null; }
        }

    }
}
