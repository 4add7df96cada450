// Part of the stand-in Outlook host: prints each dialog the add-in shows and, when the host was
// told how (--answer), answers it as the user would: the confirmation dialog with the given
// classification, comment and button, every other dialog (congratulations, errors, message boxes)
// with its OK button. It polls Application.OpenForms from a WinForms timer, which ticks on the UI
// thread inside the dialogs' modal loops.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PhishAlert;

namespace OutlookHost
{
    internal class DialogAnswerer
    {
        private readonly string answer;
        private readonly string classification;
        private readonly string comment;
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 300 };

        /// <param name="answer">"report", "cancel", or null to leave the dialogs to the user.</param>
        public DialogAnswerer(string answer, string classification, string comment)
        {
            this.answer = answer;
            this.classification = classification;
            this.comment = comment;
            timer.Tick += (sender, e) => Poll();
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        private void Poll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !seen.Add(form))
                {
                    continue;
                }
                Console.WriteLine("Dialog '" + form.Text + "': " + DialogText(form));
                if (answer != null)
                {
                    Answer(form);
                }
            }
        }

        private void Answer(Form form)
        {
            if (form is ConfirmationDialog && answer == "report")
            {
                var texts = PhishAlertSettingCache.Instance.PhishAlertSetting.pabInitializeJsonStruct.PABLocalizedTerms.PABv2.ConfirmationDialog;
                string choice = classification == "spam" ? texts.Spam : classification == "unknown" ? texts.Unknown : texts.Phish;
                Controls(form).OfType<RadioButton>().First(r => r.Text == choice).Checked = true;
                Controls(form).OfType<TextBox>().First().Text = comment;
                Console.WriteLine("Host: answers '" + choice + "', comment '" + comment + "', " + ((Control)form.AcceptButton).Text + ".");
                form.AcceptButton.PerformClick();
            }
            else if (form is ConfirmationDialog)
            {
                Console.WriteLine("Host: answers " + ((Control)form.CancelButton).Text + ".");
                form.CancelButton.PerformClick();
            }
            else
            {
                // Congratulations and error dialogs have an AcceptButton; a message box has its OK button.
                var ok = (Button)form.AcceptButton ?? Controls(form).OfType<Button>().FirstOrDefault();
                Console.WriteLine("Host: answers " + (ok?.Text ?? "by closing it") + ".");
                if (ok != null)
                {
                    ok.PerformClick();
                }
                else
                {
                    form.Close();
                }
            }
        }

        private static string DialogText(Form form)
        {
            // Mono's message box draws its text itself instead of in a Label.
            FieldInfo messageField = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (messageField != null)
            {
                return (string)messageField.GetValue(form);
            }
            return string.Join(" | ", Controls(form).Where(c => c is Label || c is RadioButton || c is ButtonBase).Select(c => c.Text.Replace("\r\n", " / ")));
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in Controls(control))
                {
                    yield return child;
                }
            }
        }
    }
}
