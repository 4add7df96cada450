using System.Drawing;
using System.Windows.Forms;
using Configuration.Structs;
using PhishAlert.OP;
using PhishAlert.UIComponent;

namespace PhishAlert
{
    /// <summary>
    /// Asks before a mail is reported: shows its subject and sender, lets the user say what it is
    /// and add a comment. Closes with Yes when the user reports it, No otherwise.
    /// </summary>
    public class ConfirmationDialog : PhishAlertDialog
    {
        /// <summary>
        /// One width for all rows, so long texts wrap at the same edge.
        /// </summary>
        private const int DialogWidth = 420;

        private readonly RadioButton phishRadioButton;
        private readonly RadioButton spamRadioButton;
        private readonly RadioButton unknownRadioButton;
        private readonly PlaceHolderTextBox commentTextBox;

        /// <summary>
        /// The texts come from PABLocalizedTerms.PABv2.ConfirmationDialog, and no part of that path
        /// may be null. Before the first answer the defaults fill it.
        /// </summary>
        public ConfirmationDialog(PabInitializeJsonStruct pabInitializeJsonStruct, string subject, string from)
            : base(pabInitializeJsonStruct.PABLocalizedTerms.PABv2.ConfirmationDialog.Title)
        {
            var texts = pabInitializeJsonStruct.PABLocalizedTerms.PABv2.ConfirmationDialog;

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12), WrapContents = false };
            // The bold font derives from the dialog's own font, so size and face match the rest.
            var questionLabel = new Label { Text = texts.Question, Width = DialogWidth, Font = new Font(Font, FontStyle.Bold) };
            // Subject on the first line, sender on the second.
            var itemLabel = new Label { Text = subject + "\r\n" + from, Width = DialogWidth };
            layout.Controls.Add(questionLabel);
            layout.Controls.Add(itemLabel);

            // Phishing starts checked, so one of the three is always checked and Report alone
            // reports phishing. Radio buttons in one panel exclude each other.
            phishRadioButton = new RadioButton { Text = texts.Phish, Width = DialogWidth, Checked = true };
            spamRadioButton = new RadioButton { Text = texts.Spam, Width = DialogWidth };
            unknownRadioButton = new RadioButton { Text = texts.Unknown, Width = DialogWidth };
            layout.Controls.AddRange(new Control[] { phishRadioButton, spamRadioButton, unknownRadioButton });

            commentTextBox = new PlaceHolderTextBox { PlaceholderText = texts.CommentPlaceholder, Multiline = true, Width = DialogWidth, Height = 60, ScrollBars = ScrollBars.Vertical };
            layout.Controls.Add(commentTextBox);

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Width = DialogWidth, AutoSize = true };
            // Cancel closes with No and Report with Yes. Esc presses Cancel and Enter presses
            // Report.
            var cancelButton = new Button { Text = texts.Cancel, DialogResult = DialogResult.No, AutoSize = true };
            var reportButton = new Button { Text = texts.Report, DialogResult = DialogResult.Yes, AutoSize = true };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(reportButton);
            layout.Controls.Add(buttons);

            Controls.Add(layout);
            AcceptButton = reportButton;
            CancelButton = cancelButton;

            // Long subjects and questions wrap, so the labels grow to the height of their text.
            Load += (sender, e) =>
            {
                // Runs on Load, once per showing, after the labels have their texts and widths.
                questionLabel.Height = new WinformsControl_TextActualHeight_Computer().GetActualHeight(questionLabel);
                itemLabel.Height = new WinformsControl_TextActualHeight_Computer().GetActualHeight(itemLabel);
            };
        }

        /// <summary>
        /// The same choice goes to both report paths.
        /// </summary>
        public EmailClassificationAndComment GetResult()
        {
            // The checks go in the order phish, spam, then unknown, which is taken when neither of
            // the first two is checked.
            var classification = phishRadioButton.Checked ? EmailClassificationRadioButtonType.Phish_Suspicious
                : spamRadioButton.Checked ? EmailClassificationRadioButtonType.Spam
                : EmailClassificationRadioButtonType.Unknown;

            return new EmailClassificationAndComment
            {
                EmailClassificationRadioButtonType_ForOurHttpsServer = classification,
                EmailClassificationRadioButtonType_ForM365 = classification,
                Comment = commentTextBox.Text,
            };
        }
    }
}
