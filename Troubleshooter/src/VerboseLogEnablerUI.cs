/*
 * Prints progress text around VerboseLogEnabler's Enable and Disable calls, then waits for a key
 * press. Enabling also tells the user which program to run after reproducing the issue.
 * doNotRestart is passed through unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using BrandingNS;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class VerboseLogEnablerUI
    {
        public void Enable_WrittenToStdout(int daysToKeepVerboseLogEnabled, bool doNotRestart)
        {
            // The text always states 72 hours whatever daysToKeepVerboseLogEnabled is.
            Console.Write("Enabling verbose logs for the next 72 hours.");

            var verboseLogEnabler = new VerboseLogEnabler();
            // This may stop and restart the product processes before " Done." is printed, so the
            // console can pause here.
            verboseLogEnabler.Enable(daysToKeepVerboseLogEnabled, doNotRestart);

            Console.WriteLine(" Done.\r\n");

            Console.WriteLine("Next steps: reproduce the issue, then run '" + new ProductPaths().GetFileName(ProductPathSymbolicName.INSTALLDIR_poecDOTexe) + "'." + "\r\n");

            Console.Write("Press any key to continue...");
            // Blocks until a key is pressed, so it needs an interactive console.
            Console.ReadKey();
        }

        public void Disable_WrittenToStdout()
        {
            Console.Write("Disabling verbose logs.");

            var verboseLogEnabler = new VerboseLogEnabler();
            // This sets the Information level, restarting processes only if the config change
            // requires it.
            verboseLogEnabler.Disable();

            Console.WriteLine(" Done.\r\n");

            Console.Write("Press any key to continue...");
            Console.ReadKey();
        }
    }
}
