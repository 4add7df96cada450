using System.Drawing;
using System.Windows.Forms;
using Internationalization;

namespace PhishAlert
{
    /// <summary>
    /// Tells the user that a report could not be made, and why.
    /// </summary>
    public class ErrorDialog : PhishAlertDialog
    {
        public ErrorDialog(string title, string text)
            : base(title)
        {

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
            // The text wraps at 400 pixels and grows down.
            var textLabel = new Label { Text = text, MaximumSize = new Size(400, 0), AutoSize = true };
            // In a top-down flow panel, a right anchor aligns the button with the right edge of
            // the widest control, here the text.
            var okButton = new Button { Text = new I18n().Get(StringID.OK), DialogResult = DialogResult.OK, AutoSize = true, Anchor = AnchorStyles.Right };
            layout.Controls.Add(textLabel);
            layout.Controls.Add(okButton);

            Controls.Add(layout);
            // Enter and Esc both close with OK.
            AcceptButton = okButton;
            CancelButton = okButton;
        }
    }
}
