using System.Windows.Forms;
using Internationalization;

namespace PhishAlert
{
    /// <summary>
    /// Thanks the user after a report, with the organisation's message and a picture.
    /// </summary>
    public class CongratulationsDialog : PhishAlertDialog
    {
        /// <summary>
        /// Public, so the caller sets the picture before showing the dialog.
        /// </summary>
        public readonly PictureBox mainPictureBox;

        private readonly Label promptLabel;

        public CongratulationsDialog()
            : base(new I18n().Get(StringID.CongratulationsDialog_Title))
        {
            var i18n = new I18n();

            // Picture and message share the first row, and the break after the message puts OK on
            // a row of its own.
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, Padding = new Padding(12) };
            mainPictureBox = new PictureBox { Width = 32, Height = 32, SizeMode = PictureBoxSizeMode.Zoom };
            // The message wraps at 360 pixels and grows down.
            promptLabel = new Label { MaximumSize = new System.Drawing.Size(360, 0), AutoSize = true };
            var okButton = new Button { Text = i18n.Get(StringID.OK), DialogResult = DialogResult.OK, AutoSize = true };
            layout.Controls.AddRange(new Control[] { mainPictureBox, promptLabel });
            layout.SetFlowBreak(promptLabel, true);
            layout.Controls.Add(okButton);

            Controls.Add(layout);
            AcceptButton = okButton;
            // OK is both accept and cancel button, so Enter, Esc and OK all close with OK.
            CancelButton = okButton;
        }

        public string PromptMessage
        {
            get { return promptLabel.Text; }
            set { promptLabel.Text = value; }
        }
    }
}
