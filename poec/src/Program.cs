using Logging.Shared;
using System;
using System.IO;
using System.Reflection;
using Logging.Api;
using Logging.Backend;
using BrandingNS;

namespace MainConsoleApp
{
    class Program
    {
        public static int Main(string[] args)
        {
            return new ProgramClass_ClassLoader(args).Main_AndInitializeLogging();
        }
    }
	class ProgramClass_ClassLoader
	{
		static ILogger Logger;
		readonly string[] args;

		public ProgramClass_ClassLoader(string[] args)
		{
			this.args = args;
		}

		//This needs its own calling method, as we need for all log entries to go through the configured logger. Therefore we need to let it go through the
		//Logging.Api.LoggerFactory
		public int Main_AndInitializeLogging()
		{
			// Set to 1 when loading or running the module fails.
			int exitCode = 0;
			try
			{
				// With no arguments or a failed logger setup, Logger is null, so this handler
				// throws and the outer catch writes to the error stream.
				try
				{
					string dllNameWithoutExtension = args[0];
					Logger = new LoggingInitializer().InitializeAndGetLogger(dllNameWithoutExtension); 
					// For "OpManager", this loads OpManager.dll from this module's folder and
					// calls the static, parameterless OpManager.Program.Main, which must return
					// int.
					exitCode = (int)Assembly.LoadFrom(Path.Combine(new DirectoryOfThisModule().GetDirectoryOfThisModule(), dllNameWithoutExtension + ".dll")).GetType(dllNameWithoutExtension + ".Program").GetMethod("Main").Invoke(null, null);
				}
				catch (Exception e)
				{
					exitCode = 1;
					Logger.Error("Unhandled exception. '" + Environment.CommandLine + "'", e);
				}
			}
			catch (Exception outerException)
			{
				Console.Error.WriteLine("Unhandled exception. '" + Environment.CommandLine + "'" + outerException.ToString());
			}
			return exitCode;
		}
	}

	class LoggingInitializer
	{
		public ILogger InitializeAndGetLogger(string dllNameWithoutExtension)
		{
			// Case-sensitive match; the folder is set before the logger is created.
			if (dllNameWithoutExtension == "OpManager")
			{
				new LogBackendStore().SetDirectory(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR_DebugLogs));
			}
			return LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}
	}
}
