using System;
using System.IO;

using Logging.Api;

namespace Common.Process
{
    public class ProcessExistsComputer
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Check process running on the computer with the specified file-name.
        /// </summary>
        /// <param name="process_FileName">File-name of the process' EXE-file, e.g. "outlook.exe"</param>
        /// <returns>Bool</returns>
        public bool ExistsProcess(string process_FileName)
        {
            bool ret = false;

            // GetProcessesByName expects the name without extension, so "outlook.exe" becomes
            // "outlook". Matching is on the name only, not the path. Any exception makes the
            // result false.
            try
            {
                //here we're going to get a list of all running processes on  
                //the computer  

                if (System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(process_FileName)).Length > 0)
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return ret;
        }
    }
}
