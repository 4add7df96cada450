/*
 * Maps a radio-button classification to the string sent in JSON, turning Phish_Suspicious into
 * "Phish" and keeping Spam as "Spam".
 */
namespace PhishAlert.OP
{
    class EmailClassificationRadioButtonType_Methods
    {

        public static string ToStringForJson(EmailClassificationRadioButtonType emailClassificationRadioButtonType)
        {
            switch (emailClassificationRadioButtonType)
            {
                case EmailClassificationRadioButtonType.Spam:
                    return "Spam";
                case EmailClassificationRadioButtonType.Phish_Suspicious:
                    return "Phish";
                // Unknown and any value not named above both give "Unknown".
                default:
                    return "Unknown";
            }
        }
    }
}
