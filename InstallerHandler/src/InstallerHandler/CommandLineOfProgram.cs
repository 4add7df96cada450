/*
 * Wraps a raw command line and answers substring questions about it: whether PRODUCT_UPGRADE="1"
 * is present, what LICENSEKEY= holds, whether the console should be hidden, and how to log it.
 * GetShouldHideConsole and IsSilent always return opposite values. Both consult the /qn workaround
 * class, which builds its own CommandLineOfProgram from Environment.CommandLine, not from this
 * instance's text.
 */
using Common.String;
using Logging.Api;
using Logging.OP;
using System;
using System.Linq;

namespace InstallerHandler
{
    class CommandLineOfProgram
    {
        private readonly string commandLine;
        public CommandLineOfProgram(string commandLine)
        {
            this.commandLine = commandLine;
        }


        public bool Is_ProductUpgrade()
        {
            // The match is case-sensitive and exact, so PRODUCT_UPGRADE=1 without quotes is not
            // recognised.
            return commandLine.Contains(@"PRODUCT_UPGRADE=""1""");
        }


        public string Get_LicenseKeyOrToken()
        {
            // This method must read both from Program.cs and from RemainingCommandLineForMsi_Computer.cs,
            // so we implemented it in a class CommandLineOfProgram.

            var eOfS = new ExtractorFromString();

            // Takes the text between LICENSEKEY=" and the next quote.
            string lkOrToken = eOfS.GetStringBetween(commandLine, @"LICENSEKEY=""", @"""", true);

            return lkOrToken;
        }


        public string GetCommandLineForLogging()
        {
            string commandLineForLogging = new StringForLoggingComputer().GetStringForLogging(commandLine, Get_LicenseKeyOrToken());
            return commandLineForLogging;
        }


        public bool IsSilent()
        {
            return !GetShouldHideConsole();
        }


        public bool GetShouldHideConsole()
        {
            // Hides the console only when the command line has no " /qn" (with a leading space)
            // and the workaround does not call for /qn either. For example, a non-empty LICENSEKEY
            // value alone makes this false.
            return !Contains(" /qn")
                   && !new WorkaroundForUpdaterForProductVersionLessThan_1_10_18().ShouldMsiexecCommandLine_HaveQnParameter();
        }


        public bool Contains(string value)
        {
            return commandLine.Contains(value);
        }


        public bool HasZeroArguments()
        {
            // Uses the parsed argument array, not the stored string. The first element is the
            // program itself, hence the check for a length of at most 1.
            return Environment.GetCommandLineArgs().Length <= 1;
        }
    }
}
