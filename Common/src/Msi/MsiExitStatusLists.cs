using System.Collections.Generic;

namespace Common.Msi
{
    public class MsiExitStatusLists
    {
        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa368542(v=vs.85).aspx
        /// 
        /// 3010 = ERROR_SUCCESS_REBOOT_REQUIRED
        /// A restart is required to complete the install.
        /// </summary>
        public List<int> GetAdditionalSuccessExitStatuses()
        {
           // Exit codes treated as success in addition to 0. A pending restart does not mean the
           // install failed.
           return new List<int> {
                3010 // ERROR_SUCCESS_REBOOT_REQUIRED
            };
        }
    }
}
