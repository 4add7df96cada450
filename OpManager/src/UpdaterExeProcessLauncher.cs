/*
 * Starts the product executable from the install directory with the argument Updater, through
 * cmd.exe /c.
 */
using BrandingNS;
using Common.Process;

namespace OpManager
{
    internal class UpdaterExeProcessLauncher
    {
        public void RunUpdaterProcess()
        {
            var productPaths = new ProductPaths();

            // Double quotes keep an install path that contains spaces as one argument.
            var commandLine = "cmd.exe /c \"" + productPaths.GetFilePath(ProductPathSymbolicName.INSTALLDIR_poecDOTexe) + "\" Updater";

            var commandLineProcessStarter = new CommandLineProcessStarter();
            commandLineProcessStarter.StartCommandLineStartingWithCmdexe(commandLine);
        }

    }
}
