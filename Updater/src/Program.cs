using System;
using System.Linq;
using System.Reflection;
using Common.AssemblyBindingRedirect;
using Common.Security;
using Configuration.Structs;
using Logging.Api;
using SelraNor.Autoupdate;

namespace Updater
{
    /// <summary>
    /// Started by OpManager as "poec.exe Updater": asks the update server whether a newer release
    /// is offered and says what came back. Downloading and installing it are not part of it.
    /// </summary>
    class Program
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <returns>0 when the server answered, 1 on an error result or an unhandled exception.</returns>
        public static int Main()
        {
            Logger.Information(">> '" + Environment.CommandLine + "'");

            var exitCode = 1;
            try
            {
                new SecurityMitigation_DoNotLoadDllFromPwd().Enable();
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyBindingRedirect.CurrentDomain_AssemblyResolve);

                exitCode = new Program().Run();
            }
            catch (Exception ex)
            {
                Logger.Error("Unhandled exception.", ex);
            }

            Logger.Information("<< '" + Environment.CommandLine + "' exit code " + exitCode);
            return exitCode;
        }

        public int Run()
        {
            var webResult = new AutoupdateServerAccess().ApiCall();

            string text;
            if (webResult.IsError)
            {
                text = $"The update check failed. {webResult.Message} {webResult.Description}".TrimEnd();
            }
            else
            {
                var availablePackages = (webResult.Data as UpdateReply)?.available_packages;
                text = availablePackages == null || availablePackages.Count == 0
                    ? "No newer release is offered."
                    : string.Join(Environment.NewLine, availablePackages.Select(p => $"Release {p.semver} of '{p.name}' is offered on the channel '{p.channel}'."));
            }

            Logger.Information(text);
            Console.WriteLine(text);

            return webResult.IsError ? 1 : 0;
        }
    }
}
