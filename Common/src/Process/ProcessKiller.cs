namespace Common.Process
{
    public class ProcessKiller
    {
        /// <summary>
        /// cmd.exe treats these characters as quotes, operators, escapes, variable expansion or
        /// line breaks. A name containing any of them would change the command line built below.
        /// </summary>
        private static readonly char[] UnsafeImageNameCharacters = { '"', '&', '|', '<', '>', '^', '%', '!', '(', ')', '\r', '\n' };

        /// <summary>
        /// I couldn't find out how to kill a process-tree in C# code, so this method starts Taskkill.exe. If you can do this in C#
        /// in a simpler and more relyable way, please replace the following lines of code.
        /// </summary>
        /// <param name="imageName">Name of the processe's EXE-file without path</param>
        public void KillProcessTree_UsingTaskkillexe(string imageName)
        {
            // A null name, or one with such characters, is ignored and nothing is started.
            if (imageName == null || imageName.IndexOfAny(UnsafeImageNameCharacters) >= 0)
            {
                return;
            }

            // /f forces termination and /t also ends child processes. The name is quoted so that a
            // name with spaces stays one argument.
            string taskCommandLine = "cmd.exe /c taskkill /IM \"" + imageName + "\" /f /t";

            CommandLineProcessStarter starter = new CommandLineProcessStarter();

            starter.RunCommandLineStartingWithCmdexe(taskCommandLine);
        }

        /// <summary>
        /// I couldn't find out how to kill a process-tree in C# code, so this method starts Taskkill.exe. If you can do this in C#
        /// in a simpler and more relyable way, please replace the following lines of code.
        /// </summary>
        /// <param name="pid">PID of the process to kill</param>
        public void KillProcessTree_UsingTaskkillexe(int pid)
        {
            string taskCommandLine = string.Format("cmd.exe /c taskkill /PID {0} /f /t", pid);

            CommandLineProcessStarter starter = new CommandLineProcessStarter();

            starter.RunCommandLineStartingWithCmdexe(taskCommandLine);
        }

        /// <summary>
        /// Terminates the specified process and all of its threads.
        /// 
        /// Note that terminating a process does not cause its child processes to be terminated.
        /// </summary>
        /// <param name="pid">PID of the process to kill</param>
        public void KillProcess_UsingTaskkillexe(uint pid)
        {
            // Without /t only this process ends and its children keep running.
            string taskCommandLine = string.Format("cmd.exe /c taskkill /PID {0} /f", pid);

            CommandLineProcessStarter starter = new CommandLineProcessStarter();

            starter.RunCommandLineStartingWithCmdexe(taskCommandLine);
        }
    }
}
