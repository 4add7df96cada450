using System;
using System.Collections.Generic;
using System.IO;
using BrandingNS;
using Logging.Backend;

namespace Logging.Api
{
    /// <summary>
    /// Hands every class a logger that writes into one file per process name in the folder of
    /// LogBackendStore. Loggers of the same file share one ToFileLogger, so the held-back lines of
    /// all classes are written together after a warning.
    /// </summary>
    public static class LoggerFactory
    {
        private static readonly object ThreadSafeLock = new object();

        private static readonly Dictionary<string, ILogger> LoggersByFilePath = new Dictionary<string, ILogger>(StringComparer.OrdinalIgnoreCase);

        public static ILogger GetLogger(Type type)
        {
            var filePath = Path.Combine(new LogBackendStore().GetDirectory(), CurrentProcessName_Cached.Get() + ".log");

            lock (ThreadSafeLock)
            {
                ILogger logger;
                if (!LoggersByFilePath.TryGetValue(filePath, out logger))
                {
                    logger = new ToFileLogger(filePath);
                    LoggersByFilePath.Add(filePath, logger);
                }

                return logger;
            }
        }
    }
}
