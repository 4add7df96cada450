/*
 * Shows a modal error dialog with an OK button and a hand icon, then logs the shown text at error
 * level.
 */
using System.Reflection;
using System.Windows.Forms;
using Logging.Api;

namespace PhishAlert
{
    using ILogger = Logging.Api.ILogger;

    internal class ErrorMessageBox
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Show(string text)
        {
            MessageBox.Show(text, "QuadaVia Phish Alert Button", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // MessageBox.Show blocks until the user dismisses the dialog, so this log entry is
            // written only after that.
            Logger.Error($"<< Showed message box '{text}'.");
        }
    }
}
