/*
 * Registers or unregisters the add-in DLL by running the registrator executable from the install
 * directory through cmd.exe with admin privileges. Its log goes to a file in the Windows temp
 * directory. Install reports success only when the process exit status is 0; Uninstall does not
 * look at the result.
 */
using System.Reflection;
using Logging.Api;

namespace InstallerHelper.OP
{
    internal class Adxregistratorexe
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool Install()
        {
            bool isOk = false;

            string installDirPath = new BrandingNS.ProductPaths().GetDirectoryPath(BrandingNS.ProductPathSymbolicName.INSTALLDIR);

            string windirTempDirectoryPath = new Logging.Backend.WindirTempDirectory_Computer().GetWindirTempDirectoryPath();

            // installDirPath is joined to the executable name with no separator, so it must end
            // with a backslash. The extra quotes around the whole command keep cmd /c from
            // stripping the inner quoted paths.
            string commandLine = "cmd.exe /c \"\"" + installDirPath + "adxregistrator.exe\" /install=\"PhishAlert.dll\" /privileges=admin /ReturnExitCode=true /GenerateLogFile=true /LogFileLocation=\"" + windirTempDirectoryPath + "\\poe_adx_register.log\"\"";
            isOk = new Common.Process.CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine).ExitStatus == 0;

            Logger.Debug($"<< {isOk}");
            return isOk;
        }

        public void Uninstall()
        {
            string installDirPath = new BrandingNS.ProductPaths().GetDirectoryPath(BrandingNS.ProductPathSymbolicName.INSTALLDIR);
            string windirTempDirectoryPath = new Logging.Backend.WindirTempDirectory_Computer().GetWindirTempDirectoryPath();
            string commandLine = "cmd.exe /c \"\"" + installDirPath + "adxregistrator.exe\" /uninstall=\"PhishAlert.dll\" /privileges=admin /ReturnExitCode=true /GenerateLogFile=true /LogFileLocation=\"" + windirTempDirectoryPath + "\\poe_adx_unregister.log\"\"";
            new Common.Process.CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine);
        }
    }
}
