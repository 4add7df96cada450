using System.Reflection;
using System.Windows.Forms;
using Logging.Api;

namespace InstallerHelperUI
{
    /// <summary>
    /// The box that asks for the licence key during an install that was given none.
    /// </summary>
    public class LicenseKeyInputBox
    {
        /// <summary>
        /// The log names this class as the source.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One width for the wrapping prompt, the key box and the button row, so they line up.
        /// </summary>
        private const int BoxWidth = 420;

        /// <param name="promptForLogging">The prompt with the key masked; empty when the prompt
        /// holds no key.</param>
        public LicenseKeyInputBoxResult ShowDialog(string prompt, string promptForLogging, string title, string defaultLicenseKey)
        {
            // The masked prompt goes to the log when there is one, so a key shown in the prompt
            // stays out of it.
            Logger.Debug($">> '{(string.IsNullOrEmpty(promptForLogging) ? prompt : promptForLogging)}'");

            using (var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MaximizeBox = false, MinimizeBox = false, TopMost = true, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Padding = new Padding(12) };
                // A maximum height of 0 lets the label grow down as it wraps at BoxWidth.
                var promptLabel = new Label { Text = prompt, MaximumSize = new System.Drawing.Size(BoxWidth, 0), AutoSize = true };
                // A null default key shows as an empty box.
                var licenseKeyTextBox = new TextBox { Text = defaultLicenseKey ?? string.Empty, Width = BoxWidth };
                // Right to left puts the first button added, Cancel, at the right edge, and OK to
                // its left.
                var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Width = BoxWidth, AutoSize = true };
                var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
                var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
                buttons.Controls.Add(cancelButton);
                buttons.Controls.Add(okButton);
                layout.Controls.AddRange(new Control[] { promptLabel, licenseKeyTextBox, buttons });
                form.Controls.Add(layout);
                // Enter presses OK and Esc presses Cancel. Closing with the title bar also gives
                // Cancel, and then the key is empty.
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                var result = new LicenseKeyInputBoxResult { DialogResult = form.ShowDialog() };
                // Keys are often pasted with the spaces around them.
                result.LicenseKey = result.DialogResult == DialogResult.OK ? licenseKeyTextBox.Text.Trim() : string.Empty;

                Logger.Debug($"<< {result.DialogResult}");
                return result;
            }
        }
    }

    public class LicenseKeyInputBoxResult
    {
        /// <summary>
        /// Until the box closes with OK, the result is Cancel with an empty key.
        /// </summary>
        public string LicenseKey { get; set; } = string.Empty;

        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;
    }
}
