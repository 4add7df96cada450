using BrandingNS;
using Newtonsoft.Json;

namespace Configuration.Structs
{
    /// <summary>
    /// The organisation's settings that pab_initialize answers, with the member names of its JSON.
    /// Members the answer lacks keep these defaults, which are also the settings before the first
    /// answer.
    /// </summary>
    public class PabInitializeJsonStruct
    {
        /// <summary>
        /// The brand's button and group texts stand until an answer names others, so the button is
        /// never blank.
        /// </summary>
        public string report_button_text = Branding.DefaultReportButtonText;
        public string report_group_text = Branding.DefaultReportGroupText;
        /// <summary>
        /// Icons and mail addresses stay empty until an answer fills them.
        /// </summary>
        public string icon16 = string.Empty;
        public string icon32 = string.Empty;
        public string email_format = string.Empty;
        public string email_forward_phishing = string.Empty;
        public string email_forward_spam = string.Empty;
        public string email_forward_unknown = string.Empty;
        public string email_forward_microsoft_addin = string.Empty;
        /// <summary>
        /// The flags are false until an answer sets them.
        /// </summary>
        public bool send_to_microsoft_addin;
        public bool save_to_sent_items;
        public bool include_headers_in_email_body;
        public bool exclude_email_body_in_report;
        public bool enable_tnid_validation;
        public bool show_message_report_pst;
        public bool show_message_report_non_pst;
        public string message_report_pst = string.Empty;
        public string message_report_non_pst = string.Empty;
        public string message_report_non_phishing = string.Empty;
        /// <summary>
        /// The nested members start filled, so reading down to any text before the first answer
        /// meets no null.
        /// </summary>
        public PABLocalizedTermsStruct PABLocalizedTerms = new PABLocalizedTermsStruct();
        public GamificationTermsStruct gamification_terms = new GamificationTermsStruct();

        /// <summary>
        /// Newtonsoft sets public fields by their JSON names, ignores JSON members it has no field
        /// for, and throws on malformed text. A null or empty input gives null, not defaults. A
        /// member sent as JSON null becomes null here, and the dialogs read these paths without
        /// checks.
        /// </summary>
        public static PabInitializeJsonStruct FromJsonAsString(string jsonAsString)
        {
            return JsonConvert.DeserializeObject<PabInitializeJsonStruct>(jsonAsString);
        }

        /// <summary>
        /// The nesting follows the JSON path PABLocalizedTerms.PABv2.ConfirmationDialog; renaming a
        /// member breaks the mapping.
        /// </summary>
        public class PABLocalizedTermsStruct
        {
            public PABv2Struct PABv2 = new PABv2Struct();
        }

        public class PABv2Struct
        {
            public FooterNotificationsStruct FooterNotifications = new FooterNotificationsStruct();
            public ConfirmationDialogStruct ConfirmationDialog = new ConfirmationDialogStruct();
        }

        /// <summary>
        /// The texts of the dialog that asks before a mail is reported.
        /// </summary>
        public class ConfirmationDialogStruct
        {
            /// <summary>
            /// English texts shown when the answer carries no dialog texts.
            /// </summary>
            public string Title = "Report this email";
            public string Question = "Do you want to report this email to your security team?";
            public string Phish = "Phishing or suspicious";
            public string Spam = "Spam";
            public string Unknown = "I am not sure";
            public string CommentPlaceholder = "Add a comment (optional)";
            public string Report = "Report";
            public string Cancel = "Cancel";
        }

        public class FooterNotificationsStruct
        {
            /// <summary>
            /// Empty until the answer gives the footer texts.
            /// </summary>
            public string Complete = string.Empty;
            public string NoReceivers = string.Empty;
        }

        public class GamificationTermsStruct
        {
            public UserCommentsTextsStruct user_comments_texts = new UserCommentsTextsStruct();
        }

        public class UserCommentsTextsStruct
        {
            public EmailBodyTextsStruct email_body_texts = new EmailBodyTextsStruct();
        }

        public class EmailBodyTextsStruct
        {
            /// <summary>
            /// The labels of the report mail body, empty until an answer gives them.
            /// </summary>
            public string topline_comment = string.Empty;
            public string reporter_label = string.Empty;
            public string disposition_label = string.Empty;
            public string comment_label = string.Empty;
        }
    }
}
