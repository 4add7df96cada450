using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Logging.Backend
{
    /// <summary>
    /// Appends text to a file that several processes of the product write at the same time. A
    /// named mutex per file keeps their appends and the rotation apart. Past maxBytes the file is
    /// renamed to "&lt;file&gt;.old" (replacing the previous one) and a new file is begun. A line
    /// that can't be written is dropped rather than thrown at the program that logs it.
    /// </summary>
    internal class SafeTextFileAppenderWithRotation
    {
        private readonly string filePath;

        private readonly long maxBytes;

        private readonly bool createDirectoryIfMissing;

        private readonly string mutexName;

        public SafeTextFileAppenderWithRotation(string filePath, long maxBytes, bool createDirectoryIfMissing)
        {
            this.filePath = filePath;
            this.maxBytes = maxBytes;
            this.createDirectoryIfMissing = createDirectoryIfMissing;

            // A mutex name may not hold a backslash after its prefix, and paths differ only in case on Windows.
            mutexName = "Global\\" + filePath.ToLowerInvariant().Replace('\\', '_').Replace('/', '_').Replace(':', '_');
        }

        public void AppendAllText(string text)
        {
            using (var mutex = new Mutex(false, mutexName))
            {
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // The process that held it ended while writing; the file is still usable.
                }

                try
                {
                    if (createDirectoryIfMissing)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    }

                    RotateIfTooLarge();

                    var bytes = Encoding.UTF8.GetBytes(text);
                    using (var fileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    {
                        fileStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // A user who may not write the log folder still runs the program; the line is
                    // lost, as there is nowhere to tell of it.
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        private void RotateIfTooLarge()
        {
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists || fileInfo.Length < maxBytes)
            {
                return;
            }

            var oldFilePath = filePath + ".old";
            File.Delete(oldFilePath);
            File.Move(filePath, oldFilePath);
        }
    }
}
