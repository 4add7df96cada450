/*
 * Runs the batch script held in the Delete resource through cmd.exe, using the shared command-line
 * process starter.
 */
using System.Diagnostics.CodeAnalysis;
using Troubleshooter.Properties;

namespace Troubleshooter.Product
{
    [ExcludeFromCodeCoverage]
    internal class LogDeleter
    {
        public void Delete()
        {
            new Common.Process.CommandLineProcessStarter().RunBatchFileContentWithCmdexe(Resources.Delete);
        }
    }
}
