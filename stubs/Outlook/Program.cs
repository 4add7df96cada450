// Stand-in for Outlook as the add-in's host: it loads one mail into an in-memory Inbox, creates
// PhishAlert.AddinModule and starts it as Add-in Express does in Outlook, clicks the Phish Alert
// button, quits, and prints what became of the mail.
//
//   mono OutlookHost.exe <mail.eml> [explorer|inspector|context] [--data <folder>]
//        [--answer report|cancel] [--classification phish|spam|unknown] [--comment <text>]
//
// Without --answer the user answers the add-in's dialogs; with it the host does (DialogAnswerer).

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MimeKit;
using PhishAlert;

namespace OutlookHost
{
    internal static class Program
    {
        // The Phish Alert buttons' ids, from the add-in's designer (AddinModule.Designer.cs).
        private static readonly Dictionary<string, string> ButtonIds = new Dictionary<string, string>
        {
            ["explorer"] = "adxRibbonButton_3b85e347baf34f0b9482efb883cee5b6",
            ["inspector"] = "adxRibbonButton_6d619707088c4e3991ca9601bc074e46",
            ["context"] = "adxRibbonButton_6bac8f1d530c43198baa08b410575d37",
        };

        private const string UserName = "Customer User";
        private const string UserAddress = "user@customer.example";

        [STAThread]
        private static int Main(string[] args)
        {
            var positional = new List<string>();
            var options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--", StringComparison.Ordinal) && i + 1 < args.Length)
                {
                    options[args[i].Substring(2)] = args[++i];
                }
                else
                {
                    positional.Add(args[i]);
                }
            }
            string mode = positional.Count > 1 ? positional[1] : "explorer";
            options.TryGetValue("answer", out string answer);
            if (positional.Count == 0 || positional.Count > 2 || !ButtonIds.ContainsKey(mode) || (answer != null && answer != "report" && answer != "cancel"))
            {
                Console.Error.WriteLine("Usage: OutlookHost.exe <mail.eml> [explorer|inspector|context] [--data <folder>] [--answer report|cancel] [--classification phish|spam|unknown] [--comment <text>]");
                return 2;
            }

            InteropBridge.PlayComRelease();
            string dataDirectory = options.TryGetValue("data", out string data) ? data : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutlookHost.data");
            var session = InteropBridge.New<OutlookNameSpace>(dataDirectory, UserName, UserAddress);
            // The mail arrives in the Inbox as a copy, so deleting it leaves the given file alone.
            string inboxFile = Path.Combine(session.InboxPath, Path.GetFileName(positional[0]));
            File.Copy(positional[0], inboxFile, true);
            OutlookItem mail = OutlookItem.Load(session, session.Inbox, inboxFile);
            session.Inbox.Add(mail);
            var explorer = InteropBridge.New<OutlookExplorer>(session.Inbox);
            explorer.Select(mail);
            OutlookInspector inspector = mode == "inspector" ? InteropBridge.New<OutlookInspector>(mail) : null;
            var application = InteropBridge.New<OutlookApplication>(explorer, inspector);
            var outboxBefore = new HashSet<string>(Directory.GetFiles(session.OutboxPath));
            Console.WriteLine("Outlook: the Inbox holds '" + mail.Subject + "' from " + mail.SenderName + " (" + (mode == "inspector" ? "open in an inspector" : "selected in the explorer") + ").");

            // Outlook creates the add-in's module, and Add-in Express then starts it in the host.
            var module = new AddinModule();
            module.ConnectToHost(application);
            WaitForSettings();
            module.RaiseExplorerSelectionChange(explorer);

            var answerer = new DialogAnswerer(answer, options.TryGetValue("classification", out string classification) ? classification : "phish", options.TryGetValue("comment", out string comment) ? comment : string.Empty);
            answerer.Start();
            // In Outlook the context menu's context is the selection; a ribbon's is its window.
            object context = mode == "inspector" ? (object)inspector : mode == "context" ? explorer.Selection : explorer;
            string[] captions = module.GetRibbonButtonCaptions(ButtonIds[mode]);
            Console.WriteLine("Outlook: the user clicks the Phish Alert button '" + captions[0] + "'" + (mode == "context" ? " in the context menu" : " in the group '" + captions[1] + "'") + " (" + mode + ").");
            if (!module.ClickRibbonButton(ButtonIds[mode], context))
            {
                Console.WriteLine("Outlook: the button is disabled; nothing happened.");
            }
            answerer.Stop();

            module.DisconnectFromHost();
            Console.WriteLine("Outlook: quit.");
            PrintOutcome(session, inboxFile, outboxBefore);
            return 0;
        }

        /// <summary>
        /// The add-in reads its cached settings while it starts; its initialization thread only
        /// refreshes the cache a minute later. So a short wait for the settings is enough.
        /// </summary>
        private static void WaitForSettings()
        {
            var stopwatch = Stopwatch.StartNew();
            while (PhishAlertSettingCache.Instance.PhishAlertSetting == null && stopwatch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(100);
            }
            if (PhishAlertSettingCache.Instance.PhishAlertSetting == null)
            {
                Console.WriteLine("Outlook: the add-in has not loaded its settings (is the product installed?).");
            }
        }

        private static void PrintOutcome(OutlookNameSpace session, string inboxFile, HashSet<string> outboxBefore)
        {
            foreach (string file in Directory.GetFiles(session.OutboxPath).Where(f => !outboxBefore.Contains(f)).OrderBy(f => f))
            {
                MimeMessage sent = MimeMessage.Load(file);
                Console.WriteLine("Outbox: " + file);
                Console.WriteLine("  To: " + string.Join("; ", sent.To.Mailboxes.Select(m => m.Address)));
                Console.WriteLine("  Bcc: " + string.Join("; ", sent.Bcc.Mailboxes.Select(m => m.Address)));
                Console.WriteLine("  Subject: " + sent.Subject);
                Console.WriteLine("  Attachments: " + string.Join(", ", sent.Attachments.Select(a => a.ContentDisposition?.FileName ?? a.ContentType.Name)));
            }
            if (Directory.GetFiles(session.OutboxPath).All(outboxBefore.Contains))
            {
                Console.WriteLine("Outbox: nothing sent.");
            }
            string deletedFile = Path.Combine(session.DeletedItemsPath, Path.GetFileName(inboxFile));
            Console.WriteLine(File.Exists(inboxFile)
                ? "Inbox: the mail is still in the Inbox (" + inboxFile + ")."
                : "Deleted Items: the mail was moved there (" + deletedFile + ").");
        }
    }
}
