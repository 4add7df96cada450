using System.Windows.Forms;

namespace PhishAlert
{
    /// <summary>
    /// What the add-in's dialogs share: a fixed box over Outlook's window, sized to its content,
    /// and no taskbar button of its own.
    /// </summary>
    public class PhishAlertDialog : Form
    {
        public PhishAlertDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }
    }
}
