using System;
using System.Reflection;

using Logging.Api;

namespace Shared
{
    /// <summary>
    /// Stands in for message boxes on the console: each method writes the text to standard error,
    /// pauses three seconds, then logs it at the level its name suggests.
    /// </summary>
    class ConsoleQuoteMessageBoxQuote
    {
        public void Show_DoNotWait(string text)
        {
            Console.Error.WriteLine(text);

            // Blocks the calling thread for 3000 ms before logging, so the caller regains control
            // only after the pause.
            System.Threading.Thread.Sleep(3000);

            Logger.Debug($"<< '{text}'");
        }

        public void ShowWarning_DoNotWait(string text)
        {
            Console.Error.WriteLine(text);

            System.Threading.Thread.Sleep(3000);

            Logger.Warning($"<< '{text}'");
        }

        public void ShowError_DoNotWait(string text)
        {
            Console.Error.WriteLine(text);

            System.Threading.Thread.Sleep(3000);

            Logger.Error($"<< '{text}'");
        }

        /// <summary>
        /// Shows one text but logs another, so the logged line can differ from what the user saw.
        /// </summary>
        public void ShowError_DoNotWait(string textToShow, string textForLogging)
        {
            Console.Error.WriteLine(textToShow);

            System.Threading.Thread.Sleep(3000);

            Logger.Error($"<< '{textForLogging}'");
        }

        #region Logging

        /// <summary>
        /// Shared by every instance; reflection on the initializer supplies this class as the
        /// logger's type.
        /// </summary>
        static readonly ILogger Logger = LoggerFactory.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        #endregion Logging
    }
}
