/*
 * Tells whether the current process runs with an elevated administrator token, by checking the
 * current Windows identity for the Administrators role and logging the answer at debug level.
 */
using System.Reflection;
using System.Security.Principal;
using Logging.Api;

namespace Common.User
{
    public class ElevatedAdministratorDetection
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// With UAC an administrator's token holds the Administrators group only once elevated.
        /// </summary>
        public bool IsElevatedAdministrator()
        {
            bool result;

            // WindowsIdentity holds a token handle, so it is disposed as soon as the role check is
            // done.
            using (var identity = WindowsIdentity.GetCurrent())
            {
                result = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }

            Logger.Debug($"<< {result}");
            return result;
        }
    }
}
